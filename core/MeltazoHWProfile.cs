using System.Collections.Generic;
using CTSoundCore;

namespace Meltazo
{
	public enum MeltazoHWProfileStatusID { ProfileSelectedChanged, ProfileReset }

	public delegate void MeltazoHWProfileStatusChangedEventHandler(object Sender, MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow);

	public class HWProfileObject
	{
		public uint MainIndex { get; set; }
		public uint SubIndex { get; set; }
	}

	public static class MeltazoHWProfileUtil
	{
		private static readonly string[] MainNames = { "Karaoke", "Live" };

		/// <summary>
		/// The main index names the mode; a sub index past the first numbers its variant.
		/// </summary>
		public static string GetHWProfileName(uint AMainIndex, uint ASubIndex)
		{
			return ASubIndex == 0 ? MainNames[AMainIndex] : MainNames[AMainIndex] + " " + (ASubIndex + 1);
		}
	}

	/// <summary>
	/// The device's hardware profiles. The objects are made once, so CurrentHWProfile is always
	/// one of the items GetHWProfileList gives.
	/// </summary>
	public class MeltazoHWProfile
	{
		private readonly CTSoundDevice Device;
		private readonly List<HWProfileObject> Profiles = new List<HWProfileObject>();

		public event MeltazoHWProfileStatusChangedEventHandler MeltazoHWProfileStatusChanged;

		public MeltazoHWProfile(CTSoundDevice ADevice)
		{
			Device = ADevice;
			foreach (_stHWProfileInfo Info in Device.HWProfiles) Profiles.Add(new HWProfileObject { MainIndex = Info.mainIndex, SubIndex = Info.subIndex });
		}

		public List<HWProfileObject> GetHWProfileList()
		{
			return new List<HWProfileObject>(Profiles);
		}

		public HWProfileObject CurrentHWProfile
		{
			get { return Profiles[Device.CurrentHWProfile]; }
		}

		public void SelectHWProfile(HWProfileObject AProfile)
		{
			if (Device.SelectHWProfile(Profiles.IndexOf(AProfile))) RaiseStatusChanged(MeltazoHWProfileStatusID.ProfileSelectedChanged, true);
		}

		/// <summary>
		/// The device reports each setting it restores; the status change tells listeners whether
		/// to show the profile's details now.
		/// </summary>
		public void ResetCurrentHWProfile(bool AUpdateProfileDetailNow)
		{
			Device.ResetHWProfile();
			RaiseStatusChanged(MeltazoHWProfileStatusID.ProfileReset, AUpdateProfileDetailNow);
		}

		private void RaiseStatusChanged(MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow)
		{
			if (MeltazoHWProfileStatusChanged != null) MeltazoHWProfileStatusChanged(this, AID, AUpdateProfileDetailNow);
		}
	}
}
