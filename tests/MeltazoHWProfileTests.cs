/*
 * Checks MeltazoHWProfile against a CTSoundDevice shared by the objects in each test. Selecting
 * another profile makes it current and raises a single ProfileSelectedChanged status. Resetting
 * the current profile through one MeltazoHWProfile brings a value written through a separate
 * MeltazoControl on the same device back to its default.
 */
using System.Collections.Generic;
using CTSoundCore;
using Xunit;

namespace Meltazo.Tests
{
	public class MeltazoHWProfileTests
	{
		private readonly CTSoundDevice Device = new CTSoundDevice();

		[Fact]
		public void SelectingAProfileMakesItCurrent()
		{
			MeltazoHWProfile HWProfileMgr = new MeltazoHWProfile(Device);
			List<MeltazoHWProfileStatusID> Statuses = new List<MeltazoHWProfileStatusID>();
			HWProfileMgr.MeltazoHWProfileStatusChanged += (Sender, AID, AUpdateNow) => Statuses.Add(AID);
			List<HWProfileObject> Profiles = HWProfileMgr.GetHWProfileList();
			Assert.Contains(HWProfileMgr.CurrentHWProfile, Profiles);

			// This relies on at least two profiles; with only one, Find gives null.
			HWProfileObject Other = Profiles.Find(Item => Item != HWProfileMgr.CurrentHWProfile);
			HWProfileMgr.SelectHWProfile(Other);
			Assert.Same(Other, HWProfileMgr.CurrentHWProfile);
			Assert.Equal(new[] { MeltazoHWProfileStatusID.ProfileSelectedChanged }, Statuses);
		}

		[Fact]
		public void ResetRestoresDefaultsAndReportsThem()
		{
			MeltazoControl Ctrl = new MeltazoControl(Device);
			Ctrl.SetParamDouble(MeltazoControlID.PitchShiftFactor, 5);
			List<MeltazoControlID> Reports = new List<MeltazoControlID>();
			// The handler is attached after the write, so only reports raised by the reset are
			// collected.
			Ctrl.MeltazoControlChanged += (AGroupID, AID) => Reports.Add(AID);

			new MeltazoHWProfile(Device).ResetCurrentHWProfile(false);
			// The default comes from the range info rather than a fixed number.
			Ctrl.GetParamInfoRange(MeltazoControlID.PitchShiftFactor, out double Default, out _, out _, out _, out _);
			Ctrl.GetParamDouble(MeltazoControlID.PitchShiftFactor, out double Value);
			Assert.Equal(Default, Value);
			Assert.Equal(new[] { MeltazoControlID.PitchShiftFactor }, Reports);
		}
	}
}
