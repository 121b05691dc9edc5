/*
 * Backs a karaoke settings page: it shows and edits microphone volume, boost, monitoring,
 * microphone type, smart volume, voice effects, EQ, reverb, pitch shift and hardware profile
 * selection. Setup runs in two passes. The Initialize methods query MalCtrl, AudioLibrary and
 * HWProfileMgr for what the hardware supports and collapse the grids it lacks. The Update methods
 * then read current values, only for grids left visible, so control visibility doubles as the
 * capability record. Hardware changes arrive through UpdateFeature and through native volume and
 * boost callbacks marshalled onto the dispatcher. User edits flow back out through event handlers,
 * and the bUpdateUI flag keeps programmatic control updates from being written back to the device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using CTSoundCore;

namespace Meltazo
{
	public partial class KaraokePage : MeltazoPage
	{
		/// <summary>
		/// Parameter store for mixer, effect and microphone controls; every control except volume,
		/// boost and profiles is read from and written to it by MeltazoControlID.
		/// </summary>
		private MeltazoControl MalCtrl;
		private CTAudioLibrary AudioLibrary;
		private MeltazoHWProfile HWProfileMgr;
        /// <summary>
        /// Both callback delegates are created once in the constructor and kept in fields, so the
        /// same instances are passed on every registration and stay reachable while the native side
        /// holds them.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERVOLUMEPROC MicMasterVolumeCallbackProc;
        private MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC MicControlChangeCallbackProc;
		/// <summary>
		/// Invoked at the end of UpdateFeature with the changed control ID; in this code it is
		/// assigned only through the ref argument handed to MicEQDialog.ShowDialogWith.
		/// </summary>
		private MeltazoControlValueChangedNotify OnMeltazoControlValueChanged;

		/// <summary>
		/// True while the page itself is setting control values; ValueChanged and SelectionChanged
		/// handlers return early when it is set, so refreshing a slider or combo box does not echo
		/// the value back to the hardware.
		/// </summary>
		private bool bUpdateUI = false;
		/// <summary>
		/// True until the page has been initialized; while set, UpdateFeature ignores
		/// notifications, because the next Loaded event rebuilds everything anyway.
		/// </summary>
		private bool bFirstLaunch = true;
		/// <summary>
		/// Records a recording source change that arrived with AUpdateNow false, so
		/// KaraokePg_Loaded can apply it later.
		/// </summary>
		private bool RecordingDevicesModified = false;
		/// <summary>
		/// Endpoint the master volume and boost callbacks are bound to. Callbacks for any other
		/// endpoint are ignored, and InitializeMicVolume rebinds only when the library reports a
		/// different ID.
		/// </summary>
		private string CurrentRecordingEndptID = "{0.0.0.00000000}.{00000000-0000-0000-0000-000000000000}";
		/// <summary>
		/// A non-zero handle means a callback is registered; each handle is reset to zero only
		/// after the library confirms unregistration.
		/// </summary>
		private IntPtr MicMasterVolumeHandle = IntPtr.Zero;
		private IntPtr MicBoostChangeHandle = IntPtr.Zero;

		/// <summary>
		/// Parameterless target used to post a boost refresh onto the dispatcher from the
		/// control-change callback.
		/// </summary>
		private delegate void MicBoostControlChangeCallbackFunction();

		public KaraokePage(MeltazoControl ACtrl, CTAudioLibrary AudioLib, MeltazoHWProfile AHWProfileMgr)
		{
			InitializeComponent();

			MalCtrl = ACtrl;
			AudioLibrary = AudioLib;
			HWProfileMgr = AHWProfileMgr;
			if (HWProfileMgr != null)
			{
				// Profile selection changes come back through this event so the mode bar
				// highlights the active profile.
				HWProfileMgr.MeltazoHWProfileStatusChanged += new MeltazoHWProfileStatusChangedEventHandler(OnMeltazoHWProfileStatusChanged);
			}

            MicMasterVolumeCallbackProc = new MeltazoLegacy.PFNCTREGISTERVOLUMEPROC(OnMicMasterVolumeCallback);
			MicControlChangeCallbackProc = new MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC(OnMicControlChangeCallback);
			// Pitch shift edits are pushed straight to MalCtrl via OnPitchShiftValueChanged.
			ctrlPitchShift.PitchShiftValueChanged += new PitchShiftValueChangedNotify(OnPitchShiftValueChanged);
		}

		/// <summary>
		/// With AUpdateNow the page rebuilds immediately; otherwise it goes back to the
		/// first-launch state, so the next Loaded event does the full rebuild and UpdateFeature
		/// ignores changes until then.
		/// </summary>
		public override void ResetPage(bool AUpdateNow)
		{
			if (AUpdateNow)
			{
				bFirstLaunch = false;
				InitializePage();
			}
			else bFirstLaunch = true;
		}

		public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
		{
			// Notifications for other feature groups have nothing on this page to refresh.
			if (AGroupID != MeltazoGroupID.MicrophoneLineIn &&
				AGroupID != MeltazoGroupID.MicrophoneLineIn2 &&
				AGroupID != MeltazoGroupID.MicReverb &&
				AGroupID != MeltazoGroupID.Mixer) return;

			if (bFirstLaunch)
			{
				Util.PrintDebug("KaraokePage: Do not need to update");
				return;
			}
			// Raised around the whole dispatch so every slider, checkbox and combo box change
			// below skips its write-back handler.
			bUpdateUI = true;

			switch (AID)
			{
				case MeltazoControlID.MixerDirectMonitorMasterMicEnable:
					UpdateMicMonitoringEnable(AID);
					break;
				case MeltazoControlID.MixerDirectMonitorMic1Level:
				case MeltazoControlID.MixerDirectMonitorMic2Level:
					UpdateMicMonitoringLevel(AID);
					break;
				case MeltazoControlID.MicVoiceFXEnable:
				case MeltazoControlID.MicVoiceFXActivePreset:
				case MeltazoControlID.Mic2VoiceFXEnable:
				case MeltazoControlID.Mic2VoiceFXActivePreset:
					UpdateMicVoiceFXID(AID);
					break;
				// Enumerate, save and remove all change the preset list, so each is handled by
				// rebuilding the list through the EnumPreset ID, which also reselects the active
				// preset.
				case MeltazoControlID.MicVoiceFXEnumPreset:
				case MeltazoControlID.MicVoiceFXSavePreset:
				case MeltazoControlID.MicVoiceFXRemovePreset:
					UpdateMicVoiceFXID(MeltazoControlID.MicVoiceFXEnumPreset);
					break;
				case MeltazoControlID.Mic2VoiceFXEnumPreset:
				case MeltazoControlID.Mic2VoiceFXSavePreset:
				case MeltazoControlID.Mic2VoiceFXRemovePreset:
					UpdateMicVoiceFXID(MeltazoControlID.Mic2VoiceFXEnumPreset);
					break;
				case MeltazoControlID.MicSmrtVolEnable:
				case MeltazoControlID.MicSmrtVolValue:
				case MeltazoControlID.Mic2SmrtVolEnable:
				case MeltazoControlID.Mic2SmrtVolValue:
					UpdateMicSmartVolumeID(AID);
					break;
				case MeltazoControlID.MicEQEnable:
				case MeltazoControlID.MicEQActivePreset:
				case MeltazoControlID.Mic2EQEnable:
				case MeltazoControlID.Mic2EQActivePreset:
					UpdateMicEQID(AID);
					break;
				case MeltazoControlID.MicEQEnumPreset:
				case MeltazoControlID.MicEQSavePreset:
				case MeltazoControlID.MicEQRemovePreset:
					UpdateMicEQID(MeltazoControlID.MicEQEnumPreset);
					break;
				case MeltazoControlID.Mic2EQEnumPreset:
				case MeltazoControlID.Mic2EQSavePreset:
				case MeltazoControlID.Mic2EQRemovePreset:
					UpdateMicEQID(MeltazoControlID.Mic2EQEnumPreset);
					break;
				case MeltazoControlID.MicReverbEnable:
				case MeltazoControlID.MicReverbActivePreset:
				case MeltazoControlID.Mic2ReverbEnable:
					UpdateMicReverbID(AID);
					break;
				case MeltazoControlID.MicReverbEnumPreset:
				case MeltazoControlID.MicReverbSavePreset:
				case MeltazoControlID.MicReverbRemovePreset:
					UpdateMicReverbID(MeltazoControlID.MicReverbEnumPreset);
					break;
				// A change in the available sources or types rebuilds the microphone type combo
				// boxes rather than just reselecting.
				case MeltazoControlID.MicrophoneConfigEnumSource:
				case MeltazoControlID.MicrophoneConfigEnumType:
					InitializeMicrophoneConfig();
					break;
				case MeltazoControlID.MicrophoneConfigType:
					UpdateMicrophoneConfig();
					break;
				case MeltazoControlID.MicVIPSourceSelect:
					// A source change while the page is not being updated now is only flagged; it
					// is applied on the next Loaded, or immediately when AUpdateNow is true.
					if (!AUpdateNow) RecordingDevicesModified = true;
					else
					{
						UpdateRecordingDevices();
						RecordingDevicesModified = false;
					}
					break;
				case MeltazoControlID.PitchShiftFactor:
					UpdatePitchShift();
					break;
			}
			// Listeners are notified after the page refresh, with the original ID even when a
			// preset ID was folded into its Enum ID.
			if (OnMeltazoControlValueChanged != null) OnMeltazoControlValueChanged(AID);
			bUpdateUI = false;
		}

		private void KaraokePg_Loaded(object sender, RoutedEventArgs e)
		{
			// The first Loaded after construction or ResetPage(false) does the full build; later
			// loads only apply a deferred recording device change.
			if (bFirstLaunch)
			{
				bFirstLaunch = false;
				InitializePage();
			}
			else
			{
				if (RecordingDevicesModified) UpdateFeature(MeltazoGroupID.MicrophoneLineIn, MeltazoControlID.MicVIPSourceSelect, true);
			}
		}

		/// <summary>
		/// Both native callbacks are dropped here, and a handle whose unregistration fails is kept,
		/// so a later call retries it.
		/// </summary>
		public override void UnloadPage()
		{
			UnregisterMasterVolumeCallback();
			UnregisterMicBoostCallback();
		}

		private void UnregisterMasterVolumeCallback()
		{
			if (MicMasterVolumeHandle != IntPtr.Zero)
			{
				if (AudioLibrary.UnregisterMasterVolumeCallback(MicMasterVolumeHandle)) MicMasterVolumeHandle = IntPtr.Zero;
			}
		}

		private void UnregisterMicBoostCallback()
		{
			if (MicBoostChangeHandle != IntPtr.Zero)
			{
				if (AudioLibrary.UnregisterMicBoostCallback(MicBoostChangeHandle)) MicBoostChangeHandle = IntPtr.Zero;
			}
		}

		private void OnMeltazoHWProfileStatusChanged(object Sender, MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow)
		{
			switch (AID)
			{
				// Only a change of the selected profile affects this page; other status IDs are
				// ignored.
				case MeltazoHWProfileStatusID.ProfileSelectedChanged: UpdateKaraokeMode(); break;
			}
		}

        /// <summary>
        /// Native master volume callback. It decodes the data block and, when the event is for the
        /// bound endpoint, posts the values to the dispatcher for a UI update. It reports success
        /// in every case.
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT OnMicMasterVolumeCallback(IntPtr CTRegisterVolumeProcData, int lparamUserData)
		{
            MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA MasterVolumeData = (MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(CTRegisterVolumeProcData, typeof(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA));

            // Volume events for other endpoints are dropped, so only the selected recording device
            // drives the slider.
            if (MasterVolumeData.lpcwszAudEndpointID == CurrentRecordingEndptID)
            {
                // The per-channel volumes behind the native pointer are copied into a managed
                // array here, during the callback, so the later dispatcher call never dereferences
                // that pointer.
                float[] AflChannelVolumesArray = new float[MasterVolumeData.uiChannels];
                Marshal.Copy(MasterVolumeData.pflChannelVolumesArray, AflChannelVolumesArray, 0, (int)MasterVolumeData.uiChannels);
                // BeginInvoke queues the UI update on the page's dispatcher without blocking the
                // callback, since WPF controls may only be touched on their own thread.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AudioLibAVolumeCallbackHandle(HandleAudLibMasterVolumeCallback), MasterVolumeData, AflChannelVolumesArray);
            }
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
		}

        private void HandleAudLibMasterVolumeCallback(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData, float[] AflChannelVolumesArray)
		{
			// The previous flag value is saved and restored instead of cleared, so a volume event
			// handled while another update is in progress does not end that update's suppression
			// early.
			bool bUpdateStatus = bUpdateUI;
			bUpdateUI = true;

			Util.PrintDebug("Received Karaoke Master Volume");
			sldrKMicVolumeVol1.Value = AData.flMasterVolume;
			btnKMicVolumeMute1.IsChecked = AData.fMuted;

			bUpdateUI = bUpdateStatus;
		}

        /// <summary>
        /// Control-change callback for the bound endpoint. It posts a boost refresh only for the
        /// part subtype VolumeOfAudioEndpoint and reports success for every event.
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT OnMicControlChangeCallback(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
		{
            MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA MasterVolumeControlData = (MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(pCTRegisterControlChangeProcData, typeof(MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA));

            if (MasterVolumeControlData.lpcwszAudEndpointID == CurrentRecordingEndptID)
			{
                if (MasterVolumeControlData.subtypePart == MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_VolumeOfAudioEndpoint)
					this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new MicBoostControlChangeCallbackFunction(HandleMicBoostControlChangeCallback));
			}
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
		}

		/// <summary>
		/// Runs on the dispatcher, rereading the boost value with write-back suppressed.
		/// </summary>
		private void HandleMicBoostControlChangeCallback()
		{
			bUpdateUI = true;
			UpdateMicBoost();
			bUpdateUI = false;
		}

		/// <summary>
		/// Initialization must precede the update pass, because each Update method checks the
		/// visibility its Initialize counterpart set.
		/// </summary>
		private void InitializePage()
		{
			InitializeControls();
			UpdateControls();
		}

		private void InitializeControls()
		{
			// Initialization can set slider ranges and combo items, which raise change events that
			// must not reach the hardware.
			bUpdateUI = true;
			InitializeKaraokeMode();
			InitializeMicrophoneConfig();
			InitializeMicVolume();
			InitializeMicMonitoring();
			InitializeMicEQ();
			InitializeMicSmartVolume();
			InitializeMicVoiceFX();
			InitializePitchShift();
			InitializeMicReverb();
			InitializeVocalRemoval();
			InitializeMicBoost();
			bUpdateUI = false;
		}

		private void UpdateControls()
		{
			bUpdateUI = true;
			UpdateKaraokeMode();
			UpdateMicrophoneConfig();
			UpdateMicVolume();
			UpdateMicMonitoring();
			UpdateMicEQ();
			UpdateMicSmartVolume();
			UpdateMicVoiceFX();
			UpdatePitchShift();
			UpdateMicReverb();
			UpdateVocalRemoval();
			UpdateMicBoost();
			bUpdateUI = false;
		}

		/// <summary>
		/// Snapshots the bound endpoint ID, lets InitializeMicVolume rebind to the library's
		/// current recording endpoint, and refreshes volume and boost only when that ID actually
		/// changed.
		/// </summary>
		private void UpdateRecordingDevices()
		{
			string CurrentEndptID = CurrentRecordingEndptID;
			InitializeMicVolume();

			if (CurrentEndptID != CurrentRecordingEndptID)
			{
				UpdateMicVolume();
				InitializeMicBoost();
				UpdateMicBoost();
			}
		}

		private void InitializeMicVolume()
		{
			// Rebinding happens only on an ID change. If registration fails, the new ID is still
			// stored, so later calls do not retry until the library reports yet another endpoint.
			if (CurrentRecordingEndptID != AudioLibrary.RecordingEndpointID)
			{
				// The old endpoint's callback is released before the stored ID is replaced.
				UnregisterMasterVolumeCallback();
				CurrentRecordingEndptID = AudioLibrary.RecordingEndpointID;
				// An empty endpoint ID skips registration and takes the failure branch. On failure
				// the volume grid is hidden unless MeltazoUtil.IsInternalTest() returns true.
				if (CurrentRecordingEndptID != "" && AudioLibrary.RegisterMasterVolumeCallback(CurrentRecordingEndptID, MicMasterVolumeCallbackProc, ref MicMasterVolumeHandle))
				{
					gridKMicVolume.Visibility = Visibility.Visible;
					gridKMicVolume2.Visibility = Visibility.Collapsed;
				}
				else if (!MeltazoUtil.IsInternalTest()) gridKMicVolume.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Pulls level and mute directly from the library, because the callback only reports
		/// changes.
		/// </summary>
		private void UpdateMicVolume()
		{
			if (gridKMicVolume.Visibility == Visibility.Visible)
			{
				sldrKMicVolumeVol1.Value = AudioLibrary.GetMasterVolumeLevel(CurrentRecordingEndptID);
				btnKMicVolumeMute1.IsChecked = AudioLibrary.GetMasterVolumeMute(CurrentRecordingEndptID);
			}
		}

		/// <summary>
		/// Any previous boost registration is always released first, then the boost callback is
		/// registered on the current endpoint. Success fills MicBoostChangeHandle by ref and sets
		/// up the slider range and value.
		/// </summary>
		private void InitializeMicBoost()
		{
			UnregisterMicBoostCallback();
			if (AudioLibrary.RegisterMicBoostCallback(CurrentRecordingEndptID, MicControlChangeCallbackProc, ref MicBoostChangeHandle))
			{
				gridKMicBoost.Visibility = Visibility.Visible;
				InitializeMicBoostInfo();
				UpdateMicBoost();
			}
			else if (!MeltazoUtil.IsInternalTest())
			{
				gridKMicBoost.Visibility = Visibility.Collapsed;
			}
		}

		private void InitializeMicBoostInfo()
		{
			if (MicBoostChangeHandle != IntPtr.Zero)
			{
				float Min, Max, Step;
				Min = Max = Step = 0.0f;
				// The handle must already be registered; the library supplies range and step
				// through ref parameters, and on failure the slider keeps its existing range.
				if (AudioLibrary.GetMicBoostInfo(MicBoostChangeHandle, ref Min, ref Max, ref Step))
				{
					sldrKMicBoost.MinValue = Min;
					sldrKMicBoost.MaxValue = Max;
					// One step is used for both keyboard changes and tick spacing, so the slider
					// moves in whole hardware steps. For example, Min 0, Max 30 and Step 10 give
					// ticks at 0, 10, 20 and 30.
					sldrKMicBoost.MainSlider.LargeChange = Step;
					sldrKMicBoost.MainSlider.SmallChange = Step;
					sldrKMicBoost.MainSlider.TickFrequency = Step;
				}
			}
		}

		private void UpdateMicBoost()
		{
			// Without a registered handle there is nothing to read, and the slider is left as it
			// is.
			if (MicBoostChangeHandle != IntPtr.Zero)
			{
				sldrKMicBoost.Value = AudioLibrary.GetMicBoostValue(MicBoostChangeHandle);
			}
		}

		/// <summary>
		/// Hides the mode selector when there is no profile manager or the profile list is empty.
		/// </summary>
		private void InitializeKaraokeMode()
		{
			if (HWProfileMgr != null)
			{
				List<HWProfileObject> ProfileList = HWProfileMgr.GetHWProfileList();
				if (ProfileList.Count > 0)
				{
					gridKModeSelect.Visibility = Visibility.Visible;
					for (int i = 0; i < ProfileList.Count; i++)
					{
						HWProfileObject HWProfileItem = ProfileList[i];
						// Button i gets the upper-cased name of profile i, and the profile object
						// itself is attached so the click handler can select it.
						ctrlModeBar.AssignModeButton(i, MeltazoHWProfileUtil.GetHWProfileName(HWProfileItem.MainIndex, HWProfileItem.SubIndex).ToUpper(), HWProfileItem);
					}
				}
				else gridKModeSelect.Visibility = Visibility.Collapsed;
			}
			else gridKModeSelect.Visibility = Visibility.Collapsed;
		}

		private void UpdateKaraokeMode()
		{
			if (HWProfileMgr != null)
			{
				HWProfileObject currProfileItem = HWProfileMgr.CurrentHWProfile;
				// Selection is matched by profile object; a miss leaves the bar unchanged and only
				// logs a debug message.
				if (!ctrlModeBar.SelectModeButton(currProfileItem)) Util.PrintDebug("Active profile can not be found");
			}
		}

		/// <summary>
		/// Rebuilds the two microphone type selectors from the sources and type bitmasks MalCtrl
		/// reports. Slot 1 is the RIGHT_IN source and slot 2 is LEFT_IN; other sources are skipped.
		/// </summary>
		private void InitializeMicrophoneConfig()
		{
			bool bSrc1 = false, bSrc2 = false;
			if (MalCtrl != null && MalCtrl.HasFeatureID((CTSoundCore._etFeature)CTSoundCore._etFeatureID.CTFEATUREID_Mic))
			{
				// Clearing first lets this method run again on source or type changes without
				// duplicating items.
				cboxKMicSelect1.Items.Clear();
				cboxKMicSelect2.Items.Clear();
				List<_stMicrophoneConfigSourceInfo> DevInfo = new List<_stMicrophoneConfigSourceInfo>();

				if (MalCtrl.GetMicrophoneConfigSourceList(MeltazoControlID.MicrophoneConfigEnumSource, DevInfo))
				{
					for (int i = 0; i < DevInfo.Count; i++)
					{
						ComboBox cb; Label l;

						uint DevType = 0;
						_etMicrophoneConfigSource MicSource = DevInfo[i].source;
						if (MicSource == _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_RIGHT_IN)
						{
							cb = cboxKMicSelect1;
							l = lblKMicSelect1;
							bSrc1 = true;
						}
						else if (MicSource == _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN)
						{
							gridKMicSelect2.Visibility = Visibility.Visible;
							cb = cboxKMicSelect2;
							l = lblKMicSelect2;
							bSrc2 = true;
						}
						else continue;

						// Each supported type in the bitmask adds one item tagged with its uint
						// type value, which SelectMicrophoneConfigType and
						// cboxKMicSelect_SelectionChanged later read back. A bitmask with both the
						// DYNAMIC and MOBILE_PHONE bits yields two items.
						if (MalCtrl.GetMicrophoneConfigTypeBitmask(MeltazoControlID.MicrophoneConfigEnumType, MicSource, ref DevType))
						{
							if ((DevType & (int)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC) == (int)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC)
								MeltazoUtil.AddComboBoxItem(cb, MeltazoUtil.GetResourceString("resStrVocal"), (uint)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC);
							if ((DevType & (int)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE) == (int)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE)
								MeltazoUtil.AddComboBoxItem(cb, MeltazoUtil.GetResourceString("resStrInstrument"), (uint)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE);
						}
						// A combo box appears only when there is a real choice. With one item or
						// none the static label is shown instead, and UpdateMicrophoneConfig fills
						// it with text.
						if (cb.Items.Count > 1)
						{
							cb.Visibility = Visibility.Visible;
							l.Visibility = Visibility.Collapsed;
						}
						else
						{
							cb.Visibility = Visibility.Collapsed;
							l.Visibility = Visibility.Visible;
						}
					}
					// These final assignments settle both slot grids from the flags and override
					// the Visible set inside the loop.
					gridKMicSelect1.Visibility = (bSrc1) ? Visibility.Visible : Visibility.Collapsed;
					gridKMicSelect2.Visibility = (bSrc2) ? Visibility.Visible : Visibility.Collapsed;
				}
			}
			// When the Mic feature is absent or the source query fails, both flags stay false and
			// the whole section is hidden.
			gridKMicSelect.Visibility = (bSrc1 || bSrc2) ? Visibility.Visible : Visibility.Collapsed;
		}

		private void UpdateMicrophoneConfig()
		{
			// The combo-or-label choice made during initialization decides here whether to
			// reselect an item or write label text.
			if (gridKMicSelect1.Visibility == Visibility.Visible)
			{
				if (cboxKMicSelect1.Visibility == Visibility.Visible)
				{
					SelectMicrophoneConfigType(MeltazoControlID.MicrophoneConfigType, CTSoundCore._etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_RIGHT_IN, cboxKMicSelect1);
				}
				else lblKMicSelect1.Content = GetMicrophoneConfigText(MeltazoControlID.MicrophoneConfigType, CTSoundCore._etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_RIGHT_IN);
			}
			if (gridKMicSelect2.Visibility == Visibility.Visible)
			{
				if (cboxKMicSelect2.Visibility == Visibility.Visible)
				{
					SelectMicrophoneConfigType(MeltazoControlID.MicrophoneConfigType, CTSoundCore._etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN, cboxKMicSelect2);
				}
				else lblKMicSelect2.Content = GetMicrophoneConfigText(MeltazoControlID.MicrophoneConfigType, CTSoundCore._etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN);
			}
		}

		/// <summary>
		/// Selects the item whose uint Tag equals the current type. If the read fails or no tag
		/// matches, the current selection is left unchanged.
		/// </summary>
		private void SelectMicrophoneConfigType(MeltazoControlID AID, CTSoundCore._etMicrophoneConfigSource ASrcID, ComboBox AComboBox)
		{
			uint MicType = 0;
			if (MalCtrl.GetMicrophoneConfigType(AID, ASrcID, ref MicType))
			{
				for (int i = 0; i < AComboBox.Items.Count; i++)
				{
					if ((uint)(AComboBox.Items[i] as ComboBoxItem).Tag == MicType)
					{
						AComboBox.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the type read fails or the type is neither DYNAMIC nor
		/// MOBILE_PHONE.
		/// </summary>
		private string GetMicrophoneConfigText(MeltazoControlID AID, CTSoundCore._etMicrophoneConfigSource ASrcID)
		{
			uint MicType = 0;
			if (MalCtrl.GetMicrophoneConfigType(AID, ASrcID, ref MicType))
			{
				if (MicType == (uint)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC)
					return MeltazoUtil.GetResourceString("resStrVocal");
				else if (MicType == (uint)CTSoundCore._etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE)
					return MeltazoUtil.GetResourceString("resStrInstrument");
				else return "";
			}
			else return "";
		}

		/// <summary>
		/// Scans the direct-monitor input sources. MICROPHONE enables slot 1, MICROPHONE2 enables
		/// slot 2, and STEREO_MIX enables the listen option and also slot 1's slider.
		/// </summary>
		private void InitializeMicMonitoring()
		{
			bool bDirectMonitor1 = false, bDirectMonitor2 = false, bRelaxDualOut = false;
			if (MalCtrl != null && MalCtrl.HasFeatureID((CTSoundCore._etFeature)CTSoundCore._etFeatureID.CTFEATUREID_MixerDirectMonitor))
			{
				List<_stDirectMonitorInputSourceInfo> DevInfo = new List<_stDirectMonitorInputSourceInfo>();
				if (MalCtrl.GetDirectMonitorInputSourceList(MeltazoControlID.MixerEnumDirectMonitorSource, DevInfo))
				{
					for (int i = 0; i < DevInfo.Count; i++)
					{
						if (DevInfo[i].source == _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_MICROPHONE) bDirectMonitor1 = true;
						else if (DevInfo[i].source == _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_MICROPHONE2) bDirectMonitor2 = true;
						else if (DevInfo[i].source == _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_STEREO_MIX) bRelaxDualOut = true;
					}
				}
			}
			// The listen grid depends only on the stereo mix source.
			gridKMicListen.Visibility = (bRelaxDualOut) ? Visibility.Visible : Visibility.Collapsed;

			if (bDirectMonitor1 || bRelaxDualOut)
			{
				gridKMicMonitor1.Visibility = Visibility.Visible;
				// Slider range comes from the control's own parameter info. The per-slot mute
				// buttons are collapsed, and muting is driven through the master enable instead.
				MeltazoUtil.InitializeSlider(MeltazoControlID.MixerDirectMonitorMic1Level, sldrKMicMonitorVol1);
				btnKMicMonitorMute1.Visibility = Visibility.Collapsed;
			}
			else gridKMicMonitor1.Visibility = Visibility.Collapsed;

			if (bDirectMonitor2)
			{
				gridKMicMonitor2.Visibility = Visibility.Visible;
				MeltazoUtil.InitializeSlider(MeltazoControlID.MixerDirectMonitorMic2Level, sldrKMicMonitorVol2);
				btnKMicMonitorMute2.Visibility = Visibility.Collapsed;
			}
			else gridKMicMonitor2.Visibility = Visibility.Collapsed;

			// The outer monitor grid needs a true microphone source, so stereo mix by itself does
			// not make it visible.
			gridKMicMonitor.Visibility = (bDirectMonitor1 || bDirectMonitor2) ? Visibility.Visible : Visibility.Collapsed;
		}

		private void UpdateMicMonitoring()
		{
			if (gridKMicMonitor1.Visibility == Visibility.Visible)
			{
				UpdateMicMonitoringEnable(MeltazoControlID.MixerDirectMonitorMasterMicEnable);
				UpdateMicMonitoringLevel(MeltazoControlID.MixerDirectMonitorMic1Level);
			}
			if (gridKMicMonitor2.Visibility == Visibility.Visible)
			{
				UpdateMicMonitoringLevel(MeltazoControlID.MixerDirectMonitorMic2Level);
			}
		}

		/// <summary>
		/// Always reads the master enable, whatever AID is passed.
		/// </summary>
		private void UpdateMicMonitoringEnable(MeltazoControlID AID)
		{
			uint IntValue;
			if (MalCtrl.GetParamInt(MeltazoControlID.MixerDirectMonitorMasterMicEnable, out IntValue))
			{
				// The enable value is inverted for display: 0 (monitoring off) checks both the
				// monitor mute and the listen vocal buttons.
				btnKMicMonitorMute1.IsChecked = (IntValue == 0);
				btnKMicMonitorMute1.IsEnabled = true;
				btnKMicListenVocal.IsChecked = (IntValue == 0);
				btnKMicListenVocal.IsEnabled = true;
			}
			else
			{
				// When the value cannot be read, both buttons are unchecked and disabled so they
				// cannot send a stale state.
				btnKMicMonitorMute1.IsChecked = false;
				btnKMicMonitorMute1.IsEnabled = false;
				btnKMicListenVocal.IsChecked = false;
				btnKMicListenVocal.IsEnabled = false;
			}
		}

		/// <summary>
		/// Only the two level IDs map to sliders; any other ID returns without change, and a failed
		/// read zeros the slider.
		/// </summary>
		private void UpdateMicMonitoringLevel(MeltazoControlID AID)
		{
			CTSlider s;
			if (AID == MeltazoControlID.MixerDirectMonitorMic1Level) s = sldrKMicMonitorVol1;
            else if (AID == MeltazoControlID.MixerDirectMonitorMic2Level) s = sldrKMicMonitorVol2;
			else return;
			double DblValue;
			if (MalCtrl.GetParamDouble(AID, out DblValue)) s.Value = DblValue;
			else s.Value = 0;
		}

		private void InitializeMicSmartVolume()
		{
			// The visibility ValidateControl leaves on each grid decides whether that slider gets
			// its range set up; the section grid is shown if either mic qualifies.
			MeltazoUtil.ValidateControl(MeltazoControlID.MicSmrtVolEnable, gridKMicSmrtVol1);
			if (gridKMicSmrtVol1.Visibility == Visibility.Visible)
			{
				MeltazoUtil.InitializeSlider(MeltazoControlID.MicSmrtVolValue, sldrKMicSmrtVol1);
			}
			MeltazoUtil.ValidateControl(MeltazoControlID.Mic2SmrtVolEnable, gridKMicSmrtVol2);
			if (gridKMicSmrtVol2.Visibility == Visibility.Visible)
			{
				MeltazoUtil.InitializeSlider(MeltazoControlID.Mic2SmrtVolValue, sldrKMicSmrtVol2);
			}
			gridKMicSmrtVol.Visibility = (gridKMicSmrtVol1.Visibility == Visibility.Visible || gridKMicSmrtVol2.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
		}

		private void UpdateMicSmartVolume()
		{
			UpdateMicSmartVolumeMic1();
			UpdateMicSmartVolumeMic2();
		}

		private void UpdateMicSmartVolumeMic1()
		{
			if (gridKMicSmrtVol1.Visibility == Visibility.Visible)
			{
				UpdateMicSmartVolumeID(MeltazoControlID.MicSmrtVolEnable);
				UpdateMicSmartVolumeID(MeltazoControlID.MicSmrtVolValue);
			}
		}

		private void UpdateMicSmartVolumeMic2()
		{
			if (gridKMicSmrtVol2.Visibility == Visibility.Visible)
			{
				UpdateMicSmartVolumeID(MeltazoControlID.Mic2SmrtVolEnable);
				UpdateMicSmartVolumeID(MeltazoControlID.Mic2SmrtVolValue);
			}
		}

		/// <summary>
		/// Checkboxes go through MeltazoUtil; on a failed read a slider value is left untouched,
		/// unlike the monitoring levels, which fall back to 0.
		/// </summary>
		private void UpdateMicSmartVolumeID(MeltazoControlID AID)
		{
			double DblValue;
			switch (AID)
			{
				case MeltazoControlID.MicSmrtVolEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicSmrtVol1); break;
				case MeltazoControlID.MicSmrtVolValue: if (MalCtrl.GetParamDouble(AID, out DblValue)) sldrKMicSmrtVol1.Value = DblValue; break;
				case MeltazoControlID.Mic2SmrtVolEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicSmrtVol2); break;
				case MeltazoControlID.Mic2SmrtVolValue: if (MalCtrl.GetParamDouble(AID, out DblValue)) sldrKMicSmrtVol2.Value = DblValue; break;
			}
		}

		/// <summary>
		/// Shows the section if either mic's effect grid survives validation; a mic's save-preset
		/// button appears only when MalCtrl exposes the matching save control.
		/// </summary>
		private void InitializeMicVoiceFX()
		{
			bool bLocalEnable = false;
			MeltazoUtil.ValidateControl(MeltazoControlID.MicVoiceFXEnable, gridKMicVoiceFX1);
			if (gridKMicVoiceFX1.Visibility == Visibility.Visible)
			{
				bLocalEnable = true;
				btnKMicVoiceFX1.Visibility = MalCtrl.HasMeltazoControlID(MeltazoControlID.MicVoiceFXSavePreset) ? Visibility.Visible : Visibility.Collapsed;
			}
			MeltazoUtil.ValidateControl(MeltazoControlID.Mic2VoiceFXEnable, gridKMicVoiceFX2);
			if (gridKMicVoiceFX2.Visibility == Visibility.Visible)
			{
				bLocalEnable = true;
				btnKMicVoiceFX2.Visibility = MalCtrl.HasMeltazoControlID(MeltazoControlID.Mic2VoiceFXSavePreset) ? Visibility.Visible : Visibility.Collapsed;
			}

			gridKMicVoiceFX.Visibility = bLocalEnable ? Visibility.Visible : Visibility.Collapsed;
		}

		private void UpdateMicVoiceFX()
		{
			UpdateMicVoiceFX1();
			UpdateMicVoiceFX2();
		}

		private void UpdateMicVoiceFX1()
		{
			if (gridKMicVoiceFX1.Visibility == Visibility.Visible)
			{
				UpdateMicVoiceFXID(MeltazoControlID.MicVoiceFXEnable);
				// The preset list is rebuilt only when the enable checkbox is enabled after the
				// refresh above.
				if (ckboxKMicVoiceFX1.IsEnabled) UpdateMicVoiceFXID(MeltazoControlID.MicVoiceFXEnumPreset);
			}
		}

		private void UpdateMicVoiceFX2()
		{
			if (gridKMicVoiceFX2.Visibility == Visibility.Visible)
			{
				UpdateMicVoiceFXID(MeltazoControlID.Mic2VoiceFXEnable);
				if (ckboxKMicVoiceFX2.IsEnabled) UpdateMicVoiceFXID(MeltazoControlID.Mic2VoiceFXEnumPreset);
			}
		}

		private void UpdateMicVoiceFXID(MeltazoControlID AID)
		{
			switch (AID)
			{
				case MeltazoControlID.MicVoiceFXEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicVoiceFX1); break;
				case MeltazoControlID.Mic2VoiceFXEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicVoiceFX2); break;
				// Rebuilds the preset combo and reselects the active preset only if the rebuild
				// reports success.
				case MeltazoControlID.MicVoiceFXEnumPreset:
					if (MeltazoUtil.InitializeVoiceFXPresetComboBox(cboxKMicVoiceFX1, AID))
					    MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX1, MeltazoControlID.MicVoiceFXActivePreset);
					break;
				case MeltazoControlID.Mic2VoiceFXEnumPreset:
					if (MeltazoUtil.InitializeVoiceFXPresetComboBox(cboxKMicVoiceFX2, AID))
					    MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX2, MeltazoControlID.Mic2VoiceFXActivePreset);
					break;
				case MeltazoControlID.MicVoiceFXActivePreset: MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX1, AID); break;
				case MeltazoControlID.Mic2VoiceFXActivePreset: MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX2, AID); break;
			}
		}

		/// <summary>
		/// The EQ section is shown when either mic's EQ grid passes validation.
		/// </summary>
		private void InitializeMicEQ()
		{
			MeltazoUtil.ValidateControl(MeltazoControlID.MicEQEnable, gridKMicEQ1);
			MeltazoUtil.ValidateControl(MeltazoControlID.Mic2EQEnable, gridKMicEQ2);

			gridKMicEQ.Visibility = (gridKMicEQ1.Visibility == Visibility.Visible || gridKMicEQ2.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
		}

		private void UpdateMicEQ()
		{
			UpdateMicEQ1();
			UpdateMicEQ2();
		}

		/// <summary>
		/// As with the voice effects, presets are refreshed only when the enable checkbox is
		/// usable.
		/// </summary>
		private void UpdateMicEQ1()
		{
			if (gridKMicEQ1.Visibility == Visibility.Visible)
			{
				UpdateMicEQID(MeltazoControlID.MicEQEnable);
				if (ckboxKMicEQ1.IsEnabled) UpdateMicEQID(MeltazoControlID.MicEQEnumPreset);
			}
		}

		private void UpdateMicEQ2()
		{
			if (gridKMicEQ2.Visibility == Visibility.Visible)
			{
				UpdateMicEQID(MeltazoControlID.Mic2EQEnable);
				if (ckboxKMicEQ2.IsEnabled) UpdateMicEQID(MeltazoControlID.Mic2EQEnumPreset);
			}
		}

		/// <summary>
		/// Same dispatch as UpdateMicVoiceFXID, routed to the EQ preset helpers and combo boxes.
		/// </summary>
		private void UpdateMicEQID(MeltazoControlID AID)
		{
			switch (AID)
			{
				case MeltazoControlID.MicEQEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicEQ1); break;
				case MeltazoControlID.Mic2EQEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicEQ2); break;
				case MeltazoControlID.MicEQEnumPreset:
					if (MeltazoUtil.InitializeMicEQPresetComboBox(cboxKMicEQ1, AID))
					    MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ1, MeltazoControlID.MicEQActivePreset);
					break;
				case MeltazoControlID.Mic2EQEnumPreset:
					if (MeltazoUtil.InitializeMicEQPresetComboBox(cboxKMicEQ2, AID))
					    MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ2, MeltazoControlID.Mic2EQActivePreset);
					break;
				case MeltazoControlID.MicEQActivePreset: MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ1, AID); break;
				case MeltazoControlID.Mic2EQActivePreset: MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ2, AID); break;
			}
		}

		/// <summary>
		/// Both mics have their own enable checkbox but share the single preset combo box
		/// cboxKMicReverb.
		/// </summary>
		private void InitializeMicReverb()
		{
			bool bEnable = false;
			MeltazoUtil.ValidateControl(MeltazoControlID.MicReverbEnable, ckboxKMicReverb1);
			bEnable = ckboxKMicReverb1.Visibility == Visibility.Visible;
			MeltazoUtil.ValidateControl(MeltazoControlID.Mic2ReverbEnable, ckboxKMicReverb2);
			bEnable = bEnable || (ckboxKMicReverb2.Visibility == Visibility.Visible);

			gridKMicReverb.Visibility = (bEnable) ? Visibility.Visible : Visibility.Collapsed;
			// The save button needs the section visible and a MicReverbSavePreset control.
			btnKMicReverb.Visibility = (bEnable && MalCtrl.HasMeltazoControlID(MeltazoControlID.MicReverbSavePreset)) ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// The shared preset combo is enabled and refreshed when at least one visible reverb
		/// checkbox is enabled after its refresh, and disabled otherwise.
		/// </summary>
		private void UpdateMicReverb()
		{
			if (gridKMicReverb.Visibility == Visibility.Visible)
			{
				bool bEnable = false;
				if (ckboxKMicReverb1.Visibility == Visibility.Visible)
				{
					UpdateMicReverbID(MeltazoControlID.MicReverbEnable);
					bEnable = ckboxKMicReverb1.IsEnabled;
				}
				if (ckboxKMicReverb2.Visibility == Visibility.Visible)
				{
					UpdateMicReverbID(MeltazoControlID.Mic2ReverbEnable);
					bEnable = bEnable || ckboxKMicReverb2.IsEnabled;
				}
				if (bEnable)
				{
					cboxKMicReverb.IsEnabled = true;
					UpdateMicReverbID(MeltazoControlID.MicReverbEnumPreset);
				}
				else cboxKMicReverb.IsEnabled = false;
			}
		}

		/// <summary>
		/// Only the mic 1 enum and active preset IDs exist for reverb, because the preset list is
		/// shared.
		/// </summary>
		private void UpdateMicReverbID(MeltazoControlID AID)
		{
			switch (AID)
			{
				case MeltazoControlID.MicReverbEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicReverb1); break;
				case MeltazoControlID.Mic2ReverbEnable: MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicReverb2); break;
				case MeltazoControlID.MicReverbEnumPreset:
					if (MeltazoUtil.InitializeMicReverbPresetComboBox(cboxKMicReverb, AID))
					    MeltazoUtil.GetCurrentMicReverbPreset(cboxKMicReverb, MeltazoControlID.MicReverbActivePreset);
					break;
				case MeltazoControlID.MicReverbActivePreset: MeltazoUtil.GetCurrentMicReverbPreset(cboxKMicReverb, AID); break;
			}
		}

		/// <summary>
		/// Range values are truncated to int for the pitch control; for example a reported range of
		/// -12.0 to 12.0 becomes -12 to 12. If range info is unavailable, the control is hidden
		/// inside a visible grid.
		/// </summary>
		private void InitializePitchShift()
		{
			MeltazoUtil.ValidateControl(MeltazoControlID.PitchShiftFactor, gridKPitchShift);
			if (gridKPitchShift.Visibility == Visibility.Visible)
			{
				double Min, Max, DefaultValue, Step;
				uint numberItem;
				if (MalCtrl.GetParamInfoRange(MeltazoControlID.PitchShiftFactor, out DefaultValue, out Min, out Max, out Step, out numberItem))
				{
					ctrlPitchShift.Visibility = Visibility.Visible;
					ctrlPitchShift.MinValue = (int)Min;
					ctrlPitchShift.MaxValue = (int)Max;
				}
				else
				{
					ctrlPitchShift.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// The double value is truncated toward zero, so 2.7 shows as 2.
		/// </summary>
		private void UpdatePitchShift()
		{
			if (gridKPitchShift.Visibility == Visibility.Visible)
			{
				if (ctrlPitchShift.Visibility == Visibility.Visible)
				{
					double dblValue;
					if (MalCtrl.GetParamDouble(MeltazoControlID.PitchShiftFactor, out dblValue)) ctrlPitchShift.CurrentValue = (int)dblValue;
				}
			}
		}

		/// <summary>
		/// Sends each integer step the pitch control reports as a double parameter.
		/// </summary>
		private void OnPitchShiftValueChanged(int ANewValue)
		{
			MalCtrl.SetParamDouble(MeltazoControlID.PitchShiftFactor, ANewValue);
		}

		/// <summary>
		/// This grid is always hidden.
		/// </summary>
		private void InitializeVocalRemoval()
		{
			gridKVocalRemoval.Visibility = Visibility.Collapsed;
		}

		private void UpdateVocalRemoval()
		{

		}

		/// <summary>
		/// The profile object attached to the button by InitializeKaraokeMode is read back from its
		/// Tag; clicks without a profile manager or without a profile tag do nothing.
		/// </summary>
		private void ctrlModeBar_ModeButtonClick(object sender, RoutedEventArgs e)
		{
			if (HWProfileMgr == null) return;

			if (sender is RadioButton)
			{
				object OBJ = (sender as RadioButton).Tag;
				if (OBJ is HWProfileObject) HWProfileMgr.SelectHWProfile(OBJ as HWProfileObject);
			}
		}

		private void btnKRestoreMode_Click(object sender, RoutedEventArgs e)
		{
			if (HWProfileMgr != null)
			{
				// The restore button is disabled for the duration of the reset call and then
				// enabled again.
				btnKRestoreMode.IsEnabled = false;
				HWProfileMgr.ResetCurrentHWProfile(false);
				btnKRestoreMode.IsEnabled = true;
			}
		}

		private void sldrKMicVolumeValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Slider moves made by the page itself are ignored; an empty endpoint ID means no
			// device is bound.
			if (bUpdateUI) return;
			if (CurrentRecordingEndptID != "") AudioLibrary.SetMasterVolumeLevel(CurrentRecordingEndptID, (float)sldrKMicVolumeVol1.Value);
		}

		private void btnKMicVolumeMuteClick(object sender, RoutedEventArgs e)
		{
			if (CurrentRecordingEndptID != "")
			{
				// Either mute button sets the bound endpoint's mute, and an indeterminate check
				// state counts as unmuted.
				if (sender == btnKMicVolumeMute1 || sender == btnKMicVolumeMute2)
					AudioLibrary.SetMasterVolumeMute(CurrentRecordingEndptID, (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked ?? false);
			}
		}

		private void sldrKMicBoost_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// The write uses whatever boost handle is currently stored.
			if (bUpdateUI) return;
			AudioLibrary.SetMicBoostValue(MicBoostChangeHandle, (float)sldrKMicBoost.Value);
		}

		private void btnKMicMonitorMuteClick(object sender, RoutedEventArgs e)
		{
			// The inverse of UpdateMicMonitoringEnable: a checked mute writes 0, unchecked writes
			// 1.
			MalCtrl.SetParamInt(MeltazoControlID.MixerDirectMonitorMasterMicEnable, ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked ?? false) ? 0u : 1u);
		}

		/// <summary>
		/// Maps the sender slider to its level ID; events from any other sender are ignored.
		/// </summary>
		private void sldrKMicMonitorVolValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (bUpdateUI) return;
			MeltazoControlID ID;
			if (sender == sldrKMicMonitorVol1) ID = MeltazoControlID.MixerDirectMonitorMic1Level;
            else if (sender == sldrKMicMonitorVol2) ID = MeltazoControlID.MixerDirectMonitorMic2Level;
			else return;
			MalCtrl.SetParamDouble(ID, (sender as CTSlider).Value);
		}

		/// <summary>
		/// Click events fire only on user interaction, so no bUpdateUI check is needed here, unlike
		/// value-change handlers.
		/// </summary>
		private void ckboxKMicSmrtVolClick(object sender, RoutedEventArgs e)
		{
			if (sender == ckboxKMicSmrtVol1) MalCtrl.SetParamBool(MeltazoControlID.MicSmrtVolEnable, ckboxKMicSmrtVol1.IsChecked ?? false);
            else if (sender == ckboxKMicSmrtVol2) MalCtrl.SetParamBool(MeltazoControlID.Mic2SmrtVolEnable, ckboxKMicSmrtVol2.IsChecked ?? false);
		}

		/// <summary>
		/// Writes the sender's smart volume level, skipped during page-driven updates.
		/// </summary>
		private void sldrKMicSmrtVolValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (bUpdateUI) return;
			if (sender == sldrKMicSmrtVol1) MalCtrl.SetParamDouble(MeltazoControlID.MicSmrtVolValue, sldrKMicSmrtVol1.Value);
            else if (sender == sldrKMicSmrtVol2) MalCtrl.SetParamDouble(MeltazoControlID.Mic2SmrtVolValue, sldrKMicSmrtVol2.Value);
		}

		/// <summary>
		/// Ignores selection changes made while lists are rebuilt or reselected by the page.
		/// </summary>
		private void cboxKMicVoiceFXSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (bUpdateUI) return;

			MeltazoControlID ID = MeltazoControlID.Invalid;
			if (sender == cboxKMicVoiceFX1) ID = MeltazoControlID.MicVoiceFXActivePreset;
            else if (sender == cboxKMicVoiceFX2) ID = MeltazoControlID.Mic2VoiceFXActivePreset;
			else return;

			ComboBox cb = sender as ComboBox;
			// The catch absorbs a null selection, such as after the item list is cleared, as well
			// as a tag that does not unbox to int; in either case nothing is written.
			try
			{
				int Tag = (int)((ComboBoxItem)cb.SelectedItem).Tag;
				MalCtrl.SetActivePreset(ID, (uint)Tag);
			}
			catch { }
		}

		/// <summary>
		/// Writes the clicked effect checkbox's state, with indeterminate treated as off.
		/// </summary>
		private void ckboxKMicVoiceFXClick(object sender, RoutedEventArgs e)
		{
			if (sender == ckboxKMicVoiceFX1) MalCtrl.SetParamBool(MeltazoControlID.MicVoiceFXEnable, ckboxKMicVoiceFX1.IsChecked ?? false);
            else if (sender == ckboxKMicVoiceFX2) MalCtrl.SetParamBool(MeltazoControlID.Mic2VoiceFXEnable, ckboxKMicVoiceFX2.IsChecked ?? false);
		}

		/// <summary>
		/// Same pattern as ckboxKMicVoiceFXClick, for the EQ enable controls.
		/// </summary>
		private void ckboxKMicEQClick(object sender, RoutedEventArgs e)
		{
			if (sender == ckboxKMicEQ1) MalCtrl.SetParamBool(MeltazoControlID.MicEQEnable, ckboxKMicEQ1.IsChecked ?? false);
            else if (sender == ckboxKMicEQ2) MalCtrl.SetParamBool(MeltazoControlID.Mic2EQEnable, ckboxKMicEQ2.IsChecked ?? false);
		}

		/// <summary>
		/// Same preset write as the voice effects handler, targeting the EQ active preset of the
		/// sender's mic.
		/// </summary>
		private void cboxKMicEQSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (bUpdateUI) return;

			MeltazoControlID ID = MeltazoControlID.Invalid;
			if (sender == cboxKMicEQ1) ID = MeltazoControlID.MicEQActivePreset;
            else if (sender == cboxKMicEQ2) ID = MeltazoControlID.Mic2EQActivePreset;
			else return;

			ComboBox cb = sender as ComboBox;
			try
			{
				int Tag = (int)((ComboBoxItem)cb.SelectedItem).Tag;
				MalCtrl.SetActivePreset(ID, (uint)Tag);
			}
			catch { }
		}

		/// <summary>
		/// Each mic's reverb checkbox writes its own enable control.
		/// </summary>
		private void ckboxKMicReverbClick(object sender, RoutedEventArgs e)
		{
			if (sender == ckboxKMicReverb1) MalCtrl.SetParamBool(MeltazoControlID.MicReverbEnable, ckboxKMicReverb1.IsChecked ?? false);
            else if (sender == ckboxKMicReverb2) MalCtrl.SetParamBool(MeltazoControlID.Mic2ReverbEnable, ckboxKMicReverb2.IsChecked ?? false);
		}

		/// <summary>
		/// The shared reverb combo always writes the mic 1 active preset ID.
		/// </summary>
		private void cboxKMicReverb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (bUpdateUI) return;

			MeltazoControlID ID = MeltazoControlID.MicReverbActivePreset;
			ComboBox cb = sender as ComboBox;
			try
			{
				int Tag = (int)((ComboBoxItem)cb.SelectedItem).Tag;
				MalCtrl.SetActivePreset(ID, (uint)Tag);
			}
			catch { }
		}

		/// <summary>
		/// Microphone type tags were stored as uint, so they are unboxed as uint here; a null
		/// selection is absorbed by the catch.
		/// </summary>
		private void cboxKMicSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (bUpdateUI) return;
			CTSoundCore._etMicrophoneConfigSource SrcID;
			if (sender == cboxKMicSelect1) SrcID = _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_RIGHT_IN;
            else if (sender == cboxKMicSelect2) SrcID = _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN;
			else return;

			ComboBox cb = sender as ComboBox;
			try
			{
				uint Tag = (uint)((ComboBoxItem)cb.SelectedItem).Tag;
				MalCtrl.SetMicrophoneConfigType(MeltazoControlID.MicrophoneConfigType, SrcID, Tag);
			}
			catch { }
		}

        /// <summary>
        /// Opens the EQ dialog for the mic whose button was clicked, centred over the page; any
        /// exception while placing or showing it is swallowed.
        /// </summary>
        private void btnKMicEQ_Click(object sender, RoutedEventArgs e)
        {
            MicrophoneID MicID;
            if (sender == btnKMicEQ1) MicID = MicrophoneID.Mic1;
            else if (sender == btnKMicEQ2) MicID = MicrophoneID.Mic2;
            else return;

            MicEQDialog dlgMicEQ = new MicEQDialog();
            try
            {
                double OffSetWidth, OffSetHeight;
                // Offsets centre the dialog in the page size taken from resources. For example, a
                // page width of 800 and a dialog width of 400 give an offset of 200.
                OffSetWidth = (MeltazoUtil.GetResourceDouble("MainPageWidth") - dlgMicEQ.Width) / 2;
                OffSetHeight = (MeltazoUtil.GetResourceDouble("MainPageHeight") - dlgMicEQ.Height) / 2;
                // PointToScreen turns the page-relative offset into the screen coordinates that
                // Left and Top expect.
                Point OffSetPoint = this.PointToScreen(new Point(OffSetWidth, OffSetHeight));

                dlgMicEQ.Owner = Application.Current.MainWindow;
                dlgMicEQ.Left = OffSetPoint.X;
                dlgMicEQ.Top = OffSetPoint.Y;
                // The notify field is passed by ref, so the dialog can attach to the control
                // change notifications this page raises.
                dlgMicEQ.ShowDialogWith(MalCtrl, MicID, ref OnMeltazoControlValueChanged);
            }
            catch { }
        }

	}
}
