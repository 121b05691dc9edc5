/*
 * Shared identifiers for the control layer: the control and group IDs that MeltazoControl maps to
 * device parameters, a mic selector, the two change-notification delegate types and a debug-print
 * helper.
 */
namespace Meltazo
{
	public enum MeltazoControlID
	{
		/// <summary>
		/// Invalid is 0 and is never mapped, so every call with it works on the default address.
		/// </summary>
		Invalid,
		MixerDirectMonitorMasterMicEnable, MixerDirectMonitorMic1Level, MixerDirectMonitorMic2Level, MixerEnumDirectMonitorSource,
		MicVoiceFXEnable, MicVoiceFXEnumPreset, MicVoiceFXActivePreset, MicVoiceFXSavePreset, MicVoiceFXRemovePreset,
		Mic2VoiceFXEnable, Mic2VoiceFXEnumPreset, Mic2VoiceFXActivePreset, Mic2VoiceFXSavePreset, Mic2VoiceFXRemovePreset,
		MicSmrtVolEnable, MicSmrtVolValue, Mic2SmrtVolEnable, Mic2SmrtVolValue,
		MicEQEnable, MicEQEnumPreset, MicEQActivePreset, MicEQSavePreset, MicEQRemovePreset,
		Mic2EQEnable, Mic2EQEnumPreset, Mic2EQActivePreset, Mic2EQSavePreset, Mic2EQRemovePreset,
		MicReverbEnable, Mic2ReverbEnable, MicReverbEnumPreset, MicReverbActivePreset, MicReverbSavePreset, MicReverbRemovePreset,
		MicrophoneConfigEnumSource, MicrophoneConfigEnumType, MicrophoneConfigType, MicVIPSourceSelect,
		PitchShiftFactor
	}

	/// <summary>
	/// MeltazoControl gives each mapped ID one of these groups and passes it along with every
	/// change.
	/// </summary>
	public enum MeltazoGroupID { MicrophoneLineIn, MicrophoneLineIn2, MicReverb, Mixer }

	public enum MicrophoneID { Mic1, Mic2 }

	/// <summary>
	/// Carries only the ID, unlike MeltazoControlChangedNotify, which adds the group.
	/// </summary>
	public delegate void MeltazoControlValueChangedNotify(MeltazoControlID AID);

	public delegate void MeltazoControlChangedNotify(MeltazoGroupID AGroupID, MeltazoControlID AID);

	public static class Util
	{
		public static void PrintDebug(string AMessage)
		{
			// Debug.WriteLine is conditional on the DEBUG symbol, so in other builds this call
			// does nothing.
			System.Diagnostics.Debug.WriteLine(AMessage);
		}
	}
}
