/*
 * Exercises MeltazoControl over a CTSoundDevice built with an optional set of features left out.
 * Every control comes from MakeControl, which subscribes to MeltazoControlChanged and logs each
 * (group, control) pair into Reports. Tests can then check both the value read back and the group
 * each write was reported under. The setters return nothing, so success or failure shows only
 * through the getters and the report list. A missing feature or the Invalid ID must give false
 * from the getters and leave Reports empty.
 */
using System.Collections.Generic;
using CTSoundCore;
using Xunit;

namespace Meltazo.Tests
{
	public class MeltazoControlTests
	{
		/// <summary>
		/// The list is per test instance, so each test starts with no reports.
		/// </summary>
		private readonly List<(MeltazoGroupID, MeltazoControlID)> Reports = new List<(MeltazoGroupID, MeltazoControlID)>();

		/// <summary>
		/// Called with no arguments, it builds a device with every feature; each feature ID passed
		/// in is left out of the device.
		/// </summary>
		private MeltazoControl MakeControl(params _etFeatureID[] AMissingFeatures)
		{
			MeltazoControl Ctrl = new MeltazoControl(new CTSoundDevice(AMissingFeatures));
			Ctrl.MeltazoControlChanged += (AGroupID, AID) => Reports.Add((AGroupID, AID));
			return Ctrl;
		}

		[Fact]
		public void ValueWrittenIsReadBackAndReportedInItsGroup()
		{
			MeltazoControl Ctrl = MakeControl();
			Ctrl.SetParamDouble(MeltazoControlID.Mic2SmrtVolValue, 70);
			Ctrl.SetParamBool(MeltazoControlID.Mic2ReverbEnable, true);
			Ctrl.SetParamInt(MeltazoControlID.MixerDirectMonitorMasterMicEnable, 0);

			Assert.True(Ctrl.GetParamDouble(MeltazoControlID.Mic2SmrtVolValue, out double Level));
			Assert.Equal(70, Level);
			Assert.True(Ctrl.GetParamBool(MeltazoControlID.Mic2ReverbEnable, out bool Enabled));
			Assert.True(Enabled);
			Assert.True(Ctrl.GetParamInt(MeltazoControlID.MixerDirectMonitorMasterMicEnable, out uint Enable));
			Assert.Equal(0u, Enable);
			// Reports come in write order, each under its own group: Mic2SmrtVolValue under
			// MicrophoneLineIn2, Mic2ReverbEnable under MicReverb, the monitor switch under Mixer.
			Assert.Equal(new[] { (MeltazoGroupID.MicrophoneLineIn2, MeltazoControlID.Mic2SmrtVolValue), (MeltazoGroupID.MicReverb, MeltazoControlID.Mic2ReverbEnable), (MeltazoGroupID.Mixer, MeltazoControlID.MixerDirectMonitorMasterMicEnable) }, Reports);
		}

		[Fact]
		public void RangeGivesTheStepCount()
		{
			Assert.True(MakeControl().GetParamInfoRange(MeltazoControlID.PitchShiftFactor, out double Default, out double Min, out double Max, out double Step, out uint Items));
			// The item count matches (Max - Min) / Step + 1: (12 - (-12)) / 1 + 1 = 25 positions.
			Assert.Equal((0, -12, 12, 1, 25u), (Default, Min, Max, Step, Items));
		}

		[Fact]
		public void MissingFeatureGivesFalseAndNoReport()
		{
			MeltazoControl Ctrl = MakeControl(_etFeatureID.CTFEATUREID_PitchShift, _etFeatureID.CTFEATUREID_Mic);
			Assert.False(Ctrl.HasMeltazoControlID(MeltazoControlID.PitchShiftFactor));
			// HasFeatureID takes an _etFeature, so the feature ID is cast to it.
			Assert.False(Ctrl.HasFeatureID((_etFeature)_etFeatureID.CTFEATUREID_Mic));
			Assert.False(Ctrl.GetParamDouble(MeltazoControlID.PitchShiftFactor, out _));
			Assert.False(Ctrl.GetParamInfoRange(MeltazoControlID.PitchShiftFactor, out _, out _, out _, out _, out _));
			// With the Mic feature left out, the microphone source list also gives false.
			Assert.False(Ctrl.GetMicrophoneConfigSourceList(MeltazoControlID.MicrophoneConfigEnumSource, new List<_stMicrophoneConfigSourceInfo>()));
			Ctrl.SetParamDouble(MeltazoControlID.PitchShiftFactor, 3);
			// Writes to a missing feature or to Invalid are dropped without a report, as the empty
			// Reports check confirms.
			Ctrl.SetParamDouble(MeltazoControlID.Invalid, 3);
			Assert.False(Ctrl.HasMeltazoControlID(MeltazoControlID.Invalid));
			Assert.Empty(Reports);
			// MicEQSavePreset stays available even with the Mic feature left out.
			Assert.True(Ctrl.HasMeltazoControlID(MeltazoControlID.MicEQSavePreset));
		}

		[Fact]
		public void PresetsAreListedSelectedSavedAndRemoved()
		{
			MeltazoControl Ctrl = MakeControl();
			List<string> Names = new List<string>();
			Assert.True(Ctrl.GetPresetList(MeltazoControlID.Mic2EQEnumPreset, Names));
			// A copy is needed because the second GetPresetList call refills the same list, which
			// then holds exactly three names.
			List<string> Before = new List<string>(Names);

			Ctrl.SetActivePreset(MeltazoControlID.Mic2EQActivePreset, 2);
			Ctrl.SavePreset(MeltazoControlID.Mic2EQSavePreset, "Mine");
			Ctrl.RemovePreset(MeltazoControlID.Mic2EQRemovePreset, 0);

			Ctrl.GetPresetList(MeltazoControlID.Mic2EQEnumPreset, Names);
			// Trace: "Mine" is appended at the end, and removing index 0 shifts the others down,
			// leaving Before[1], Before[2], "Mine".
			Assert.Equal(new[] { Before[1], Before[2], "Mine" }, Names);
			Assert.True(Ctrl.GetActivePreset(MeltazoControlID.Mic2EQActivePreset, out uint Active));
			// The active preset was index 2; removing index 0 moves it to index 1.
			Assert.Equal(1u, Active);
			Assert.Equal(new[] { (MeltazoGroupID.MicrophoneLineIn2, MeltazoControlID.Mic2EQActivePreset), (MeltazoGroupID.MicrophoneLineIn2, MeltazoControlID.Mic2EQSavePreset), (MeltazoGroupID.MicrophoneLineIn2, MeltazoControlID.Mic2EQRemovePreset) }, Reports);
			// The MicEQ presets are kept apart from the Mic2EQ ones, so their active index stays
			// 0.
			Assert.True(Ctrl.GetActivePreset(MeltazoControlID.MicEQActivePreset, out Active));
			Assert.Equal(0u, Active);
		}

		[Fact]
		public void MicrophoneTypeIsSetPerSource()
		{
			MeltazoControl Ctrl = MakeControl();
			List<_stMicrophoneConfigSourceInfo> Sources = new List<_stMicrophoneConfigSourceInfo>();
			Assert.True(Ctrl.GetMicrophoneConfigSourceList(MeltazoControlID.MicrophoneConfigEnumSource, Sources));
			// Sources are listed right input first, then left.
			Assert.Equal(new[] { _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_RIGHT_IN, _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN }, Sources.ConvertAll(Info => Info.source));

			uint Types = 0, Right = 0, Left = 0;
			Assert.True(Ctrl.GetMicrophoneConfigTypeBitmask(MeltazoControlID.MicrophoneConfigEnumType, _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN, ref Types));
			// The bitmask holds every type the left input accepts, here dynamic and mobile phone.
			Assert.Equal((uint)(_etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC | _etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE), Types);

			Ctrl.SetMicrophoneConfigType(MeltazoControlID.MicrophoneConfigType, _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN, (uint)_etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE);
			Assert.True(Ctrl.GetMicrophoneConfigType(MeltazoControlID.MicrophoneConfigType, _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN, ref Left));
			Assert.True(Ctrl.GetMicrophoneConfigType(MeltazoControlID.MicrophoneConfigType, _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_RIGHT_IN, ref Right));
			// Only the left input changes; the right input keeps dynamic.
			Assert.Equal(((uint)_etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE, (uint)_etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC), (Left, Right));
			// The single write is reported under MicrophoneLineIn.
			Assert.Equal(new[] { (MeltazoGroupID.MicrophoneLineIn, MeltazoControlID.MicrophoneConfigType) }, Reports);
		}

		[Fact]
		public void DirectMonitorSourcesAreListed()
		{
			List<_stDirectMonitorInputSourceInfo> Sources = new List<_stDirectMonitorInputSourceInfo>();
			Assert.True(MakeControl().GetDirectMonitorInputSourceList(MeltazoControlID.MixerEnumDirectMonitorSource, Sources));
			// The three monitor sources come in this order.
			Assert.Equal(new[] { _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_MICROPHONE, _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_MICROPHONE2, _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_STEREO_MIX }, Sources.ConvertAll(Info => Info.source));
		}
	}
}
