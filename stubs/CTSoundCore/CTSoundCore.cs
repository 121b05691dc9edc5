// Stand-in for the CTSoundCore device SDK, not the SDK itself: a plain in-memory sound device with no
// hardware behind it. It holds features, parameters, preset lists with the active one, microphone
// sources with their types, direct-monitor sources and hardware profiles; it stores what is written,
// restores defaults on reset and reports every change by DeviceChanged.
using System;
using System.Collections.Generic;

namespace CTSoundCore
{
	public enum _etFeatureID
	{
		CTFEATUREID_Mic = 1, CTFEATUREID_MixerDirectMonitor, CTFEATUREID_MicVoiceFX, CTFEATUREID_Mic2VoiceFX,
		CTFEATUREID_MicSmartVolume, CTFEATUREID_Mic2SmartVolume, CTFEATUREID_MicEQ, CTFEATUREID_Mic2EQ,
		CTFEATUREID_MicReverb, CTFEATUREID_PitchShift
	}

	/// <summary>
	/// A feature as the device's calls take it; its values are those of _etFeatureID.
	/// </summary>
	public enum _etFeature { }

	/// <summary>
	/// What a call or a change report addresses within a feature: a value, a list, or a preset
	/// operation.
	/// </summary>
	public enum _etParameterID
	{
		CTPARAMID_Enable, CTPARAMID_Value, CTPARAMID_Mic2Enable, CTPARAMID_Mic2Value,
		CTPARAMID_PresetList, CTPARAMID_ActivePreset, CTPARAMID_SavePreset, CTPARAMID_RemovePreset,
		CTPARAMID_SourceList, CTPARAMID_TypeList, CTPARAMID_MicrophoneType, CTPARAMID_VIPSource
	}

	public enum _etMicrophoneConfigSource { CTMICROPONECONFIGSOURCE_RIGHT_IN, CTMICROPONECONFIGSOURCE_LEFT_IN }

	[Flags]
	public enum _etMicrophoneConfigType { CTMICROPONECONFIGTYPE_DYNAMIC = 1, CTMICROPONECONFIGTYPE_MOBILE_PHONE = 2 }

	public struct _stMicrophoneConfigSourceInfo { public _etMicrophoneConfigSource source; }

	public enum _etDirectMonitorInputSource { CTDIRECTMONITORINPUTSOURCE_MICROPHONE, CTDIRECTMONITORINPUTSOURCE_MICROPHONE2, CTDIRECTMONITORINPUTSOURCE_STEREO_MIX }

	public struct _stDirectMonitorInputSourceInfo { public _etDirectMonitorInputSource source; }

	public struct _stHWProfileInfo { public uint mainIndex, subIndex; }

	public delegate void CTDeviceChangedHandler(_etFeature AFeature, _etParameterID AParam);

	public class CTSoundDevice
	{
		private class Parameter { public double Value, Default, Min, Max, Step; }
		private class PresetList { public List<string> Names; public uint Active; }
		private class MicrophoneSource { public uint Types, Type, Default; }

		private const _etFeature Mic = (_etFeature)_etFeatureID.CTFEATUREID_Mic;
		private const _etFeature DirectMonitor = (_etFeature)_etFeatureID.CTFEATUREID_MixerDirectMonitor;

		private readonly HashSet<(_etFeature, _etParameterID)> Supported = new HashSet<(_etFeature, _etParameterID)>();
		private readonly Dictionary<(_etFeature, _etParameterID), Parameter> Parameters = new Dictionary<(_etFeature, _etParameterID), Parameter>();
		private readonly Dictionary<_etFeature, PresetList> Presets = new Dictionary<_etFeature, PresetList>();
		private readonly Dictionary<_etMicrophoneConfigSource, MicrophoneSource> MicSources = new Dictionary<_etMicrophoneConfigSource, MicrophoneSource>();
		private readonly List<_etDirectMonitorInputSource> MonitorSources = new List<_etDirectMonitorInputSource>();

		public event CTDeviceChangedHandler DeviceChanged;
		public List<_stHWProfileInfo> HWProfiles { get; } = new List<_stHWProfileInfo>();
		public int CurrentHWProfile { get; private set; }

		/// <summary>
		/// A device with everything the karaoke page shows, less the features named.
		/// </summary>
		public CTSoundDevice(params _etFeatureID[] AMissingFeatures)
		{
			AddParameter(_etFeatureID.CTFEATUREID_MixerDirectMonitor, _etParameterID.CTPARAMID_Enable, 1, 0, 1, 1);
			AddParameter(_etFeatureID.CTFEATUREID_MixerDirectMonitor, _etParameterID.CTPARAMID_Value, 50, 0, 100, 1);
			AddParameter(_etFeatureID.CTFEATUREID_MixerDirectMonitor, _etParameterID.CTPARAMID_Mic2Value, 50, 0, 100, 1);
			Supported.Add((DirectMonitor, _etParameterID.CTPARAMID_SourceList));
			MonitorSources.AddRange(new[] { _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_MICROPHONE, _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_MICROPHONE2, _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_STEREO_MIX });

			AddMicFeatures(_etFeatureID.CTFEATUREID_MicVoiceFX, _etFeatureID.CTFEATUREID_MicEQ, _etFeatureID.CTFEATUREID_MicSmartVolume);
			AddMicFeatures(_etFeatureID.CTFEATUREID_Mic2VoiceFX, _etFeatureID.CTFEATUREID_Mic2EQ, _etFeatureID.CTFEATUREID_Mic2SmartVolume);
			AddParameter(_etFeatureID.CTFEATUREID_MicReverb, _etParameterID.CTPARAMID_Enable, 0, 0, 1, 1);
			AddParameter(_etFeatureID.CTFEATUREID_MicReverb, _etParameterID.CTPARAMID_Mic2Enable, 0, 0, 1, 1);
			AddPresets(_etFeatureID.CTFEATUREID_MicReverb, "Room", "Hall", "Stadium");
			AddParameter(_etFeatureID.CTFEATUREID_PitchShift, _etParameterID.CTPARAMID_Value, 0, -12, 12, 1);

			AddParameter(_etFeatureID.CTFEATUREID_Mic, _etParameterID.CTPARAMID_VIPSource, 0, 0, 1, 1);
			foreach (_etParameterID Param in new[] { _etParameterID.CTPARAMID_SourceList, _etParameterID.CTPARAMID_TypeList, _etParameterID.CTPARAMID_MicrophoneType })
				Supported.Add((Mic, Param));
			uint BothTypes = (uint)(_etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC | _etMicrophoneConfigType.CTMICROPONECONFIGTYPE_MOBILE_PHONE);
			foreach (_etMicrophoneConfigSource Source in new[] { _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_RIGHT_IN, _etMicrophoneConfigSource.CTMICROPONECONFIGSOURCE_LEFT_IN })
				MicSources[Source] = new MicrophoneSource { Types = BothTypes, Type = (uint)_etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC, Default = (uint)_etMicrophoneConfigType.CTMICROPONECONFIGTYPE_DYNAMIC };

			HWProfiles.Add(new _stHWProfileInfo { mainIndex = 0, subIndex = 0 });
			HWProfiles.Add(new _stHWProfileInfo { mainIndex = 0, subIndex = 1 });
			HWProfiles.Add(new _stHWProfileInfo { mainIndex = 1, subIndex = 0 });

			foreach (_etFeatureID Missing in AMissingFeatures) Supported.RemoveWhere(Key => Key.Item1 == (_etFeature)Missing);
		}

		private void AddMicFeatures(_etFeatureID AVoiceFX, _etFeatureID AEQ, _etFeatureID ASmartVolume)
		{
			AddParameter(AVoiceFX, _etParameterID.CTPARAMID_Enable, 0, 0, 1, 1);
			AddPresets(AVoiceFX, "Robot", "Chipmunk", "Deep");
			AddParameter(AEQ, _etParameterID.CTPARAMID_Enable, 0, 0, 1, 1);
			AddPresets(AEQ, "Flat", "Warm", "Bright");
			AddParameter(ASmartVolume, _etParameterID.CTPARAMID_Enable, 0, 0, 1, 1);
			AddParameter(ASmartVolume, _etParameterID.CTPARAMID_Value, 50, 0, 100, 1);
		}

		private void AddParameter(_etFeatureID AFeature, _etParameterID AParam, double ADefault, double AMin, double AMax, double AStep)
		{
			Parameters[((_etFeature)AFeature, AParam)] = new Parameter { Value = ADefault, Default = ADefault, Min = AMin, Max = AMax, Step = AStep };
			Supported.Add(((_etFeature)AFeature, AParam));
		}

		private void AddPresets(_etFeatureID AFeature, params string[] ANames)
		{
			Presets[(_etFeature)AFeature] = new PresetList { Names = new List<string>(ANames) };
			foreach (_etParameterID Param in new[] { _etParameterID.CTPARAMID_PresetList, _etParameterID.CTPARAMID_ActivePreset, _etParameterID.CTPARAMID_SavePreset, _etParameterID.CTPARAMID_RemovePreset })
				Supported.Add(((_etFeature)AFeature, Param));
		}

		private void Report(_etFeature AFeature, _etParameterID AParam)
		{
			if (DeviceChanged != null) DeviceChanged(AFeature, AParam);
		}

		public bool HasFeature(_etFeature AFeature)
		{
			foreach ((_etFeature, _etParameterID) Key in Supported) if (Key.Item1 == AFeature) return true;
			return false;
		}

		public bool HasParameter(_etFeature AFeature, _etParameterID AParam)
		{
			return Supported.Contains((AFeature, AParam));
		}

		private Parameter FindParameter(_etFeature AFeature, _etParameterID AParam)
		{
			Parameter Param;
			return HasParameter(AFeature, AParam) && Parameters.TryGetValue((AFeature, AParam), out Param) ? Param : null;
		}

		public bool GetParameterInfo(_etFeature AFeature, _etParameterID AParam, out double ADefault, out double AMin, out double AMax, out double AStep)
		{
			Parameter Param = FindParameter(AFeature, AParam);
			ADefault = AMin = AMax = AStep = 0;
			if (Param == null) return false;
			ADefault = Param.Default; AMin = Param.Min; AMax = Param.Max; AStep = Param.Step;
			return true;
		}

		public bool GetParameter(_etFeature AFeature, _etParameterID AParam, out double AValue)
		{
			Parameter Param = FindParameter(AFeature, AParam);
			AValue = Param == null ? 0 : Param.Value;
			return Param != null;
		}

		/// <summary>
		/// The value is clamped to the parameter's range; a change is reported.
		/// </summary>
		public bool SetParameter(_etFeature AFeature, _etParameterID AParam, double AValue)
		{
			Parameter Param = FindParameter(AFeature, AParam);
			if (Param == null) return false;
			double NewValue = Math.Max(Param.Min, Math.Min(Param.Max, AValue));
			if (NewValue != Param.Value)
			{
				Param.Value = NewValue;
				Report(AFeature, AParam);
			}
			return true;
		}

		private PresetList FindPresets(_etFeature AFeature)
		{
			return HasParameter(AFeature, _etParameterID.CTPARAMID_PresetList) ? Presets[AFeature] : null;
		}

		public bool GetPresets(_etFeature AFeature, List<string> ANames)
		{
			PresetList List = FindPresets(AFeature);
			if (List == null) return false;
			ANames.Clear();
			ANames.AddRange(List.Names);
			return true;
		}

		public bool GetActivePreset(_etFeature AFeature, out uint AIndex)
		{
			PresetList List = FindPresets(AFeature);
			AIndex = List == null ? 0 : List.Active;
			return List != null;
		}

		public bool SetActivePreset(_etFeature AFeature, uint AIndex)
		{
			PresetList List = FindPresets(AFeature);
			if (List == null || AIndex >= List.Names.Count) return false;
			if (List.Active != AIndex)
			{
				List.Active = AIndex;
				Report(AFeature, _etParameterID.CTPARAMID_ActivePreset);
			}
			return true;
		}

		public bool SavePreset(_etFeature AFeature, string AName)
		{
			PresetList List = FindPresets(AFeature);
			if (List == null || string.IsNullOrEmpty(AName)) return false;
			List.Names.Add(AName);
			Report(AFeature, _etParameterID.CTPARAMID_SavePreset);
			return true;
		}

		/// <summary>
		/// Removing the active preset makes the first one active; the active index follows a
		/// preset that moves up.
		/// </summary>
		public bool RemovePreset(_etFeature AFeature, uint AIndex)
		{
			PresetList List = FindPresets(AFeature);
			if (List == null || AIndex >= List.Names.Count) return false;
			List.Names.RemoveAt((int)AIndex);
			if (List.Active == AIndex) List.Active = 0;
			else if (List.Active > AIndex) List.Active--;
			Report(AFeature, _etParameterID.CTPARAMID_RemovePreset);
			return true;
		}

		public bool GetMicrophoneSources(List<_stMicrophoneConfigSourceInfo> ASources)
		{
			if (!HasParameter(Mic, _etParameterID.CTPARAMID_SourceList)) return false;
			ASources.Clear();
			foreach (_etMicrophoneConfigSource Source in MicSources.Keys) ASources.Add(new _stMicrophoneConfigSourceInfo { source = Source });
			return true;
		}

		private MicrophoneSource FindMicSource(_etParameterID AParam, _etMicrophoneConfigSource ASource)
		{
			MicrophoneSource Source;
			return HasParameter(Mic, AParam) && MicSources.TryGetValue(ASource, out Source) ? Source : null;
		}

		public bool GetMicrophoneTypes(_etMicrophoneConfigSource ASource, out uint ABitmask)
		{
			MicrophoneSource Source = FindMicSource(_etParameterID.CTPARAMID_TypeList, ASource);
			ABitmask = Source == null ? 0 : Source.Types;
			return Source != null;
		}

		public bool GetMicrophoneType(_etMicrophoneConfigSource ASource, out uint AType)
		{
			MicrophoneSource Source = FindMicSource(_etParameterID.CTPARAMID_MicrophoneType, ASource);
			AType = Source == null ? 0 : Source.Type;
			return Source != null;
		}

		/// <summary>
		/// Only one type the source supports is taken.
		/// </summary>
		public bool SetMicrophoneType(_etMicrophoneConfigSource ASource, uint AType)
		{
			MicrophoneSource Source = FindMicSource(_etParameterID.CTPARAMID_MicrophoneType, ASource);
			if (Source == null || AType == 0 || (AType & (AType - 1)) != 0 || (Source.Types & AType) == 0) return false;
			if (Source.Type != AType)
			{
				Source.Type = AType;
				Report(Mic, _etParameterID.CTPARAMID_MicrophoneType);
			}
			return true;
		}

		public bool GetDirectMonitorSources(List<_stDirectMonitorInputSourceInfo> ASources)
		{
			if (!HasParameter(DirectMonitor, _etParameterID.CTPARAMID_SourceList)) return false;
			ASources.Clear();
			foreach (_etDirectMonitorInputSource Source in MonitorSources) ASources.Add(new _stDirectMonitorInputSourceInfo { source = Source });
			return true;
		}

		public bool SelectHWProfile(int AIndex)
		{
			if (AIndex < 0 || AIndex >= HWProfiles.Count) return false;
			CurrentHWProfile = AIndex;
			return true;
		}

		/// <summary>
		/// Restores every setting of the current profile to its default, reporting each one that
		/// changes.
		/// </summary>
		public void ResetHWProfile()
		{
			foreach (KeyValuePair<(_etFeature, _etParameterID), Parameter> Item in Parameters)
				SetParameter(Item.Key.Item1, Item.Key.Item2, Item.Value.Default);
			foreach (_etFeature Feature in Presets.Keys) SetActivePreset(Feature, 0);
			foreach (KeyValuePair<_etMicrophoneConfigSource, MicrophoneSource> Item in MicSources)
				SetMicrophoneType(Item.Key, Item.Value.Default);
		}
	}
}
