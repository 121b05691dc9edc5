/*
 * Translates each MeltazoControlID into a device feature and parameter, and translates the
 * device's change reports back into IDs. Two static tables, built once in the static constructor
 * and shared by every instance, hold both directions. Each instance wraps one CTSoundDevice,
 * subscribes to its DeviceChanged in the constructor and raises MeltazoControlChanged with the
 * ID's group for each reported pair it knows. The typed getters and setters all go through
 * GetParamDouble and SetParamDouble, while the preset calls use only the ID's feature.
 */
using System.Collections.Generic;
using CTSoundCore;
using static CTSoundCore._etFeatureID;
using static CTSoundCore._etParameterID;

namespace Meltazo
{
	/// <summary>
	/// The device-control layer: each MeltazoControlID stands for one parameter of one device
	/// feature and belongs to one group; calls are routed to the device, and every change the
	/// device reports comes back through MeltazoControlChanged with its group and ID.
	/// </summary>
	public class MeltazoControl
	{
		/// <summary>
		/// The device address of one ID, plus the group its change notifications carry.
		/// </summary>
		private struct ControlInfo
		{
			public MeltazoGroupID Group;
			public _etFeature Feature;
			public _etParameterID Param;
		}

		/// <summary>
		/// Forward table, ID to address. It is written only by Map during static construction.
		/// </summary>
		private static readonly Dictionary<MeltazoControlID, ControlInfo> ControlMap = new Dictionary<MeltazoControlID, ControlInfo>();
		/// <summary>
		/// Reverse table, address to ID. No pair is mapped twice in the static constructor, so each
		/// reported pair resolves to exactly one ID. If a later Map reused a pair, it would replace
		/// the earlier ID here, and only the later one would be notified.
		/// </summary>
		private static readonly Dictionary<(_etFeature, _etParameterID), MeltazoControlID> ReportMap = new Dictionary<(_etFeature, _etParameterID), MeltazoControlID>();

		private readonly CTSoundDevice Device;

		/// <summary>
		/// Raised on whatever thread the device raises DeviceChanged, so UI handlers must marshal
		/// to their own thread.
		/// </summary>
		public event MeltazoControlChangedNotify MeltazoControlChanged;

		static MeltazoControl()
		{
			Map(MeltazoControlID.MixerDirectMonitorMasterMicEnable, MeltazoGroupID.Mixer, CTFEATUREID_MixerDirectMonitor, CTPARAMID_Enable);
			Map(MeltazoControlID.MixerDirectMonitorMic1Level, MeltazoGroupID.Mixer, CTFEATUREID_MixerDirectMonitor, CTPARAMID_Value);
			Map(MeltazoControlID.MixerDirectMonitorMic2Level, MeltazoGroupID.Mixer, CTFEATUREID_MixerDirectMonitor, CTPARAMID_Mic2Value);
			Map(MeltazoControlID.MixerEnumDirectMonitorSource, MeltazoGroupID.Mixer, CTFEATUREID_MixerDirectMonitor, CTPARAMID_SourceList);
			MapPresets(MeltazoControlID.MicVoiceFXEnable, MeltazoControlID.MicVoiceFXEnumPreset, MeltazoControlID.MicVoiceFXActivePreset, MeltazoControlID.MicVoiceFXSavePreset, MeltazoControlID.MicVoiceFXRemovePreset, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_MicVoiceFX);
			MapPresets(MeltazoControlID.Mic2VoiceFXEnable, MeltazoControlID.Mic2VoiceFXEnumPreset, MeltazoControlID.Mic2VoiceFXActivePreset, MeltazoControlID.Mic2VoiceFXSavePreset, MeltazoControlID.Mic2VoiceFXRemovePreset, MeltazoGroupID.MicrophoneLineIn2, CTFEATUREID_Mic2VoiceFX);
			Map(MeltazoControlID.MicSmrtVolEnable, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_MicSmartVolume, CTPARAMID_Enable);
			Map(MeltazoControlID.MicSmrtVolValue, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_MicSmartVolume, CTPARAMID_Value);
			Map(MeltazoControlID.Mic2SmrtVolEnable, MeltazoGroupID.MicrophoneLineIn2, CTFEATUREID_Mic2SmartVolume, CTPARAMID_Enable);
			Map(MeltazoControlID.Mic2SmrtVolValue, MeltazoGroupID.MicrophoneLineIn2, CTFEATUREID_Mic2SmartVolume, CTPARAMID_Value);
			MapPresets(MeltazoControlID.MicEQEnable, MeltazoControlID.MicEQEnumPreset, MeltazoControlID.MicEQActivePreset, MeltazoControlID.MicEQSavePreset, MeltazoControlID.MicEQRemovePreset, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_MicEQ);
			MapPresets(MeltazoControlID.Mic2EQEnable, MeltazoControlID.Mic2EQEnumPreset, MeltazoControlID.Mic2EQActivePreset, MeltazoControlID.Mic2EQSavePreset, MeltazoControlID.Mic2EQRemovePreset, MeltazoGroupID.MicrophoneLineIn2, CTFEATUREID_Mic2EQ);
			// Both mics share the reverb presets; each has its own enable.
			MapPresets(MeltazoControlID.MicReverbEnable, MeltazoControlID.MicReverbEnumPreset, MeltazoControlID.MicReverbActivePreset, MeltazoControlID.MicReverbSavePreset, MeltazoControlID.MicReverbRemovePreset, MeltazoGroupID.MicReverb, CTFEATUREID_MicReverb);
			// Reports of this parameter come back with the group MicReverb, not MicrophoneLineIn2.
			Map(MeltazoControlID.Mic2ReverbEnable, MeltazoGroupID.MicReverb, CTFEATUREID_MicReverb, CTPARAMID_Mic2Enable);
			Map(MeltazoControlID.MicrophoneConfigEnumSource, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_Mic, CTPARAMID_SourceList);
			Map(MeltazoControlID.MicrophoneConfigEnumType, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_Mic, CTPARAMID_TypeList);
			Map(MeltazoControlID.MicrophoneConfigType, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_Mic, CTPARAMID_MicrophoneType);
			Map(MeltazoControlID.MicVIPSourceSelect, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_Mic, CTPARAMID_VIPSource);
			Map(MeltazoControlID.PitchShiftFactor, MeltazoGroupID.MicrophoneLineIn, CTFEATUREID_PitchShift, CTPARAMID_Value);
		}

		private static void Map(MeltazoControlID AID, MeltazoGroupID AGroupID, _etFeatureID AFeature, _etParameterID AParam)
		{
			// The cast keeps the numeric value, so _etFeature values match _etFeatureID values.
			ControlMap[AID] = new ControlInfo { Group = AGroupID, Feature = (_etFeature)AFeature, Param = AParam };
			ReportMap[((_etFeature)AFeature, AParam)] = AID;
		}

		private static void MapPresets(MeltazoControlID AEnable, MeltazoControlID AEnum, MeltazoControlID AActive, MeltazoControlID ASave, MeltazoControlID ARemove, MeltazoGroupID AGroupID, _etFeatureID AFeature)
		{
			// Every preset family uses the same five parameter IDs, so only the feature tells the
			// families apart.
			Map(AEnable, AGroupID, AFeature, CTPARAMID_Enable);
			Map(AEnum, AGroupID, AFeature, CTPARAMID_PresetList);
			Map(AActive, AGroupID, AFeature, CTPARAMID_ActivePreset);
			Map(ASave, AGroupID, AFeature, CTPARAMID_SavePreset);
			Map(ARemove, AGroupID, AFeature, CTPARAMID_RemovePreset);
		}

		public MeltazoControl(CTSoundDevice ADevice)
		{
			Device = ADevice;
			// From here on, device changes reach OnDeviceChanged for the life of the device.
			Device.DeviceChanged += OnDeviceChanged;
		}

		private void OnDeviceChanged(_etFeature AFeature, _etParameterID AParam)
		{
			MeltazoControlID ID;
			// A report for a pair with no ID is dropped, as is every report while no one listens.
			if (MeltazoControlChanged != null && ReportMap.TryGetValue((AFeature, AParam), out ID)) MeltazoControlChanged(ControlMap[ID].Group, ID);
		}

		/// <summary>
		/// An unmapped ID gives feature 0, which no device has, so every call on it fails.
		/// </summary>
		private static ControlInfo Info(MeltazoControlID AID)
		{
			ControlInfo Result;
			// On a miss, TryGetValue leaves Result at its default: feature 0, parameter
			// CTPARAMID_Enable, group MicrophoneLineIn.
			ControlMap.TryGetValue(AID, out Result);
			return Result;
		}

		public bool HasMeltazoControlID(MeltazoControlID AID)
		{
			return Device.HasParameter(Info(AID).Feature, Info(AID).Param);
		}

		public bool HasFeatureID(_etFeature AFeature)
		{
			return Device.HasFeature(AFeature);
		}

		/// <summary>
		/// numberItem is the count of positions from Min to Max in whole steps.
		/// </summary>
		public bool GetParamInfoRange(MeltazoControlID AID, out double DefaultValue, out double Min, out double Max, out double Step, out uint numberItem)
		{
			bool bResult = Device.GetParameterInfo(Info(AID).Feature, Info(AID).Param, out DefaultValue, out Min, out Max, out Step);
			// Example: Min 0, Max 100, Step 1 gives 101. Min -12, Max 12, Step 1 gives 25. With
			// Min 0, Max 10, Step 3, the uint cast truncates 3.33 to 3, giving 4 positions (0, 3,
			// 6, 9). A failed read or a Step of 0 gives 0.
			numberItem = (bResult && Step > 0) ? (uint)((Max - Min) / Step) + 1 : 0;
			return bResult;
		}

		public bool GetParamDouble(MeltazoControlID AID, out double AValue)
		{
			return Device.GetParameter(Info(AID).Feature, Info(AID).Param, out AValue);
		}

		public void SetParamDouble(MeltazoControlID AID, double AValue)
		{
			Device.SetParameter(Info(AID).Feature, Info(AID).Param, AValue);
		}

		public bool GetParamInt(MeltazoControlID AID, out uint AValue)
		{
			double DblValue;
			bool bResult = GetParamDouble(AID, out DblValue);
			// The uint cast drops any fraction, for example 2.7 becomes 2.
			AValue = (uint)DblValue;
			return bResult;
		}

		public void SetParamInt(MeltazoControlID AID, uint AValue)
		{
			// A uint converts to double exactly, so no value is lost on the way to the device.
			SetParamDouble(AID, AValue);
		}

		public bool GetParamBool(MeltazoControlID AID, out bool AValue)
		{
			double DblValue;
			bool bResult = GetParamDouble(AID, out DblValue);
			// Any nonzero value reads as true.
			AValue = DblValue != 0;
			return bResult;
		}

		public void SetParamBool(MeltazoControlID AID, bool AValue)
		{
			// True is written as 1 and false as 0.
			SetParamDouble(AID, AValue ? 1 : 0);
		}

		/// <summary>
		/// The preset calls take any ID of the preset family (enum, active, save or remove).
		/// </summary>
		public bool GetPresetList(MeltazoControlID AID, List<string> ANames)
		{
			// Only the feature is used, so any ID mapped to that feature, even its Enable ID,
			// addresses the same preset list.
			return Device.GetPresets(Info(AID).Feature, ANames);
		}

		public bool GetActivePreset(MeltazoControlID AID, out uint AIndex)
		{
			return Device.GetActivePreset(Info(AID).Feature, out AIndex);
		}

		public void SetActivePreset(MeltazoControlID AID, uint AIndex)
		{
			// No result is returned, so a rejected index is not reported to the caller; a change
			// arrives only through MeltazoControlChanged.
			Device.SetActivePreset(Info(AID).Feature, AIndex);
		}

		public void SavePreset(MeltazoControlID AID, string AName)
		{
			Device.SavePreset(Info(AID).Feature, AName);
		}

		public void RemovePreset(MeltazoControlID AID, uint AIndex)
		{
			Device.RemovePreset(Info(AID).Feature, AIndex);
		}

		public bool GetMicrophoneConfigSourceList(MeltazoControlID AID, List<_stMicrophoneConfigSourceInfo> ASources)
		{
			return Device.GetMicrophoneSources(ASources);
		}

		/// <summary>
		/// Each bit set in ATypes is one _etMicrophoneConfigType that the source supports.
		/// </summary>
		public bool GetMicrophoneConfigTypeBitmask(MeltazoControlID AID, _etMicrophoneConfigSource ASource, ref uint ATypes)
		{
			// The device writes the mask as an out value; ref only makes the caller assign ATypes
			// first.
			return Device.GetMicrophoneTypes(ASource, out ATypes);
		}

		public bool GetMicrophoneConfigType(MeltazoControlID AID, _etMicrophoneConfigSource ASource, ref uint AType)
		{
			return Device.GetMicrophoneType(ASource, out AType);
		}

		public void SetMicrophoneConfigType(MeltazoControlID AID, _etMicrophoneConfigSource ASource, uint AType)
		{
			Device.SetMicrophoneType(ASource, AType);
		}

		public bool GetDirectMonitorInputSourceList(MeltazoControlID AID, List<_stDirectMonitorInputSourceInfo> ASources)
		{
			return Device.GetDirectMonitorSources(ASources);
		}
	}
}
