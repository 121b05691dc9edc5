/*
 * Wraps the native endpoint calls of MeltazoLegacy, comparing each native result with Success and
 * turning it into a bool, float or string. Master volume and mute are addressed by an endpoint ID,
 * such as the one RecordingEndpointID reads. Mic boost calls take the handle that
 * RegisterMicBoostCallback gives back, so that registration comes first and the same handle later
 * goes to UnregisterMicBoostCallback. Failed reads collapse to 0, false or an empty string.
 */
using System;
using System.Text;
using static Meltazo.MeltazoLegacy;

namespace Meltazo
{
	public delegate void AudioLibAVolumeCallbackHandle(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData, float[] AflChannelVolumesArray);

	/// <summary>
	/// The audio endpoint layer over MeltazoLegacy. Master volume is in the range 0 to 100; mic
	/// boost is addressed by the handle of its control-change registration.
	/// </summary>
	public class CTAudioLibrary
	{
		/// <summary>
		/// Any other result, such as InvalidParameter or NotFound, counts as failure in every
		/// wrapper below.
		/// </summary>
		private const CTAUDENDPOINTRESULT Success = CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;

		/// <summary>
		/// The default recording endpoint's ID, or "" when there is none.
		/// </summary>
		public string RecordingEndpointID
		{
			get
			{
				StringBuilder ID = new StringBuilder(256);
				// The capacity is passed as the buffer size in characters. Any non-success result
				// gives "", not null.
				return CTGetDefaultRecordingEndpointID(ID, (uint)ID.Capacity) == Success ? ID.ToString() : "";
			}
		}

		public bool RegisterMasterVolumeCallback(string AEndpointID, PFNCTREGISTERVOLUMEPROC ACallback, ref IntPtr AHandle)
		{
			// The user data is always 0. The handle comes back through the native out parameter
			// and is what UnregisterMasterVolumeCallback takes.
			return CTRegisterVolumeProc(AEndpointID, ACallback, 0, out AHandle) == Success;
		}

		public bool UnregisterMasterVolumeCallback(IntPtr AHandle)
		{
			return CTUnregisterVolumeProc(AHandle) == Success;
		}

		public float GetMasterVolumeLevel(string AEndpointID)
		{
			float Level;
			// A failed read returns 0, which looks the same as a real level of 0.
			return CTGetMasterVolumeLevel(AEndpointID, out Level) == Success ? Level : 0;
		}

		public void SetMasterVolumeLevel(string AEndpointID, float ALevel)
		{
			// The native result is not passed back to the caller.
			CTSetMasterVolumeLevel(AEndpointID, ALevel);
		}

		public bool GetMasterVolumeMute(string AEndpointID)
		{
			bool bMuted;
			// True only when the call succeeds and reports muted, so a failed read looks like
			// unmuted.
			return CTGetMasterVolumeMute(AEndpointID, out bMuted) == Success && bMuted;
		}

		public void SetMasterVolumeMute(string AEndpointID, bool AMuted)
		{
			CTSetMasterVolumeMute(AEndpointID, AMuted);
		}

		public bool RegisterMicBoostCallback(string AEndpointID, PFNCTREGISTERCONTROLCHANGEPROC ACallback, ref IntPtr AHandle)
		{
			// The handle written here is the key for the range, level and unregister calls that
			// follow.
			return CTRegisterControlChangeProc(AEndpointID, ACallback, IntPtr.Zero, out AHandle) == Success;
		}

		public bool UnregisterMicBoostCallback(IntPtr AHandle)
		{
			return CTUnregisterControlChangeProc(AHandle) == Success;
		}

		public bool GetMicBoostInfo(IntPtr AHandle, ref float Min, ref float Max, ref float Step)
		{
			// The native call writes Min, Max and Step as out values; ref here only makes the
			// caller assign them first.
			return CTGetMicBoostRange(AHandle, out Min, out Max, out Step) == Success;
		}

		public float GetMicBoostValue(IntPtr AHandle)
		{
			float Level;
			// As with the master level, a failed read returns 0.
			return CTGetMicBoostLevel(AHandle, out Level) == Success ? Level : 0;
		}

		public void SetMicBoostValue(IntPtr AHandle, float AValue)
		{
			CTSetMicBoostLevel(AHandle, AValue);
		}
	}
}
