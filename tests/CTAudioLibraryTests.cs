/*
 * Checks the audio endpoint library's volume and mic boost API from the caller's side. Each test
 * registers a delegate, drives changes through the setters, and then checks how often the delegate
 * ran and what it was given. Each callback turns the native data pointer into the managed struct
 * and copies the channel array while the callback is still running. Handles filled by the register
 * calls are used for the later info, value and unregister calls. Delegates are kept alive to the
 * end of each test so the library never calls a collected delegate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace Meltazo.Tests
{
	/// <summary>
	/// Runs over the endpoint library's stand-in, built beside the tests; the callbacks read their
	/// data as KaraokePage does.
	/// </summary>
	public class CTAudioLibraryTests
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every test starts with a
		/// fresh library object.
		/// </summary>
		private readonly CTAudioLibrary AudioLibrary = new CTAudioLibrary();

		[Fact]
		public void VolumeCallbackGetsEachWriteUntilUnregistered()
		{
			List<(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA, float[])> Calls = new List<(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA, float[])>();
			MeltazoLegacy.PFNCTREGISTERVOLUMEPROC Callback = (IntPtr AData, int AUserData) =>
			{
				MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA Data = (MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(AData, typeof(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA));
				float[] Channels = new float[Data.uiChannels];
				// uiChannels gives the element count, and the copy keeps the values after the
				// callback returns; with two channels this yields the [40, 40] checked below.
				Marshal.Copy(Data.pflChannelVolumesArray, Channels, 0, (int)Data.uiChannels);
				Calls.Add((Data, Channels));
				return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
			};
			string EndpointID = AudioLibrary.RecordingEndpointID;
			IntPtr Handle = IntPtr.Zero;
			// The handle is passed by ref and filled on success; it is the key for unregistering
			// later.
			Assert.True(AudioLibrary.RegisterMasterVolumeCallback(EndpointID, Callback, ref Handle));

			AudioLibrary.SetMasterVolumeLevel(EndpointID, 40);
			AudioLibrary.SetMasterVolumeMute(EndpointID, true);

			// Each of the two writes fires the callback once.
			Assert.Equal(2, Calls.Count);
			Assert.Equal(EndpointID, Calls[1].Item1.lpcwszAudEndpointID);
			// Calls[1] comes from the mute write, yet it still carries the level 40 set by the
			// earlier write.
			Assert.Equal((40f, true), (Calls[1].Item1.flMasterVolume, Calls[1].Item1.fMuted));
			Assert.Equal(new[] { 40f, 40f }, Calls[1].Item2);
			Assert.Equal((40f, true), (AudioLibrary.GetMasterVolumeLevel(EndpointID), AudioLibrary.GetMasterVolumeMute(EndpointID)));

			Assert.True(AudioLibrary.UnregisterMasterVolumeCallback(Handle));
			AudioLibrary.SetMasterVolumeMute(EndpointID, false);
			Assert.Equal(2, Calls.Count);
			// After a successful unregister the same handle is unknown, so a second unregister
			// gives false.
			Assert.False(AudioLibrary.UnregisterMasterVolumeCallback(Handle));
			// Without this the delegate could be collected while native code still holds the
			// function pointer made from it.
			GC.KeepAlive(Callback);
		}

		[Fact]
		public void MicBoostHasARangeAndReportsItsChanges()
		{
			List<(string, MeltazoLegacy.CTPARTSUBTYPE)> Calls = new List<(string, MeltazoLegacy.CTPARTSUBTYPE)>();
			MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC Callback = (IntPtr AData, IntPtr AUserData) =>
			{
				MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA Data = (MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(AData, typeof(MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA));
				Calls.Add((Data.lpcwszAudEndpointID, Data.subtypePart));
				return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
			};
			IntPtr Handle = IntPtr.Zero;
			Assert.True(AudioLibrary.RegisterMicBoostCallback(AudioLibrary.RecordingEndpointID, Callback, ref Handle));
			float Min = 0, Max = 0, Step = 0;
			Assert.True(AudioLibrary.GetMicBoostInfo(Handle, ref Min, ref Max, ref Step));
			Assert.True(Max > Min && Step > 0);

			AudioLibrary.SetMicBoostValue(Handle, Max);
			Assert.Equal(Max, AudioLibrary.GetMicBoostValue(Handle));
			Assert.Equal(new[] { (AudioLibrary.RecordingEndpointID, MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_VolumeOfAudioEndpoint) }, Calls);
			Assert.True(AudioLibrary.UnregisterMicBoostCallback(Handle));
			GC.KeepAlive(Callback);
		}

		[Fact]
		public void UnknownEndpointOrHandleFails()
		{
			IntPtr Handle = IntPtr.Zero;
			Assert.False(AudioLibrary.RegisterMasterVolumeCallback("{0.0.0.00000000}.{00000000-0000-0000-0000-000000000000}", (AData, AUserData) => MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success, ref Handle));
			Assert.False(AudioLibrary.UnregisterMicBoostCallback((IntPtr)5));
			float Min = 0, Max = 0, Step = 0;
			Assert.False(AudioLibrary.GetMicBoostInfo(IntPtr.Zero, ref Min, ref Max, ref Step));
		}
	}
}
