/*
 * Declares the P/Invoke entry points of the native CTAudEndPoint library, along with the result
 * codes, callback data structs and callback delegate types they use. Master volume and mute are
 * addressed by an endpoint ID string, while mic boost is addressed by the handle that
 * CTRegisterControlChangeProc writes. Every function returns CTAUDENDPOINTRESULT, and callbacks
 * get their data as a raw IntPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
	/// <summary>
	/// P/Invoke layer over the native audio endpoint library. Strings are UTF-16 and BOOL has
	/// four bytes, as the library lays them out.
	/// </summary>
	public static class MeltazoLegacy
	{
		/// <summary>
		/// The library is loaded on the first call into any of these functions; if it can't be
		/// found, that call throws DllNotFoundException.
		/// </summary>
		private const string DllName = "CTAudEndPoint";

		/// <summary>
		/// Success is 0, and every other value is a failure code.
		/// </summary>
		public enum CTAUDENDPOINTRESULT { CTAUDENDPOINTRESULT_Success, CTAUDENDPOINTRESULT_InvalidParameter, CTAUDENDPOINTRESULT_NotFound }

		public enum CTPARTSUBTYPE { CTPARTSUBTYPE_VolumeOfAudioEndpoint = 1 }

		/// <summary>
		/// Sequential layout keeps the fields in the declared order. A callback gets only an IntPtr
		/// and must marshal it into this struct itself.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct CTREGISTERVOLUMEPROC_DATA
		{
			[MarshalAs(UnmanagedType.LPWStr)] public string lpcwszAudEndpointID;
			[MarshalAs(UnmanagedType.Bool)] public bool fMuted;
			public float flMasterVolume;
			public uint uiChannels;
			public IntPtr pflChannelVolumesArray;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct CTREGISTERCONTROLCHANGEPROC_DATA
		{
			[MarshalAs(UnmanagedType.LPWStr)] public string lpcwszAudEndpointID;
			public CTPARTSUBTYPE subtypePart;
		}

		/// <summary>
		/// The two callback types differ in user data width: int here, IntPtr for control changes.
		/// </summary>
		public delegate CTAUDENDPOINTRESULT PFNCTREGISTERVOLUMEPROC(IntPtr pData, int lparamUserData);
		public delegate CTAUDENDPOINTRESULT PFNCTREGISTERCONTROLCHANGEPROC(IntPtr pData, IntPtr lparamUserData);

		/// <summary>
		/// CharSet.Unicode passes strings and the StringBuilder as UTF-16; the imports without it
		/// take no strings.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode)]
		public static extern CTAUDENDPOINTRESULT CTGetDefaultRecordingEndpointID(System.Text.StringBuilder pwszID, uint cchID);

		[DllImport(DllName, CharSet = CharSet.Unicode)]
		public static extern CTAUDENDPOINTRESULT CTRegisterVolumeProc(string pwszID, PFNCTREGISTERVOLUMEPROC pfnProc, int lparamUserData, out IntPtr phRegister);

		[DllImport(DllName)]
		public static extern CTAUDENDPOINTRESULT CTUnregisterVolumeProc(IntPtr hRegister);

		[DllImport(DllName, CharSet = CharSet.Unicode)]
		public static extern CTAUDENDPOINTRESULT CTGetMasterVolumeLevel(string pwszID, out float pflLevel);

		[DllImport(DllName, CharSet = CharSet.Unicode)]
		public static extern CTAUDENDPOINTRESULT CTSetMasterVolumeLevel(string pwszID, float flLevel);

		[DllImport(DllName, CharSet = CharSet.Unicode)]
		public static extern CTAUDENDPOINTRESULT CTGetMasterVolumeMute(string pwszID, out bool pfMuted);

		[DllImport(DllName, CharSet = CharSet.Unicode)]
		public static extern CTAUDENDPOINTRESULT CTSetMasterVolumeMute(string pwszID, bool fMuted);

		[DllImport(DllName, CharSet = CharSet.Unicode)]
		public static extern CTAUDENDPOINTRESULT CTRegisterControlChangeProc(string pwszID, PFNCTREGISTERCONTROLCHANGEPROC pfnProc, IntPtr lparamUserData, out IntPtr phRegister);

		[DllImport(DllName)]
		public static extern CTAUDENDPOINTRESULT CTUnregisterControlChangeProc(IntPtr hRegister);

		/// <summary>
		/// hRegister is the control-change registration handle, not an endpoint ID.
		/// </summary>
		[DllImport(DllName)]
		public static extern CTAUDENDPOINTRESULT CTGetMicBoostRange(IntPtr hRegister, out float pflMin, out float pflMax, out float pflStep);

		[DllImport(DllName)]
		public static extern CTAUDENDPOINTRESULT CTGetMicBoostLevel(IntPtr hRegister, out float pflLevel);

		[DllImport(DllName)]
		public static extern CTAUDENDPOINTRESULT CTSetMicBoostLevel(IntPtr hRegister, float flLevel);
	}
}
