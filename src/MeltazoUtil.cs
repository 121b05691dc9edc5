using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// Fills the pages' controls from the MeltazoControl that the start hands over.
	/// </summary>
	public static class MeltazoUtil
	{
		public static MeltazoControl MalCtrl;

		public static void ValidateControl(MeltazoControlID AID, UIElement AElement)
		{
			AElement.Visibility = MalCtrl.HasMeltazoControlID(AID) ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// IsEnabled tells whether the value could be read; the pages list presets only then.
		/// </summary>
		public static void UpdateCheckboxValue(MeltazoControlID AID, CheckBox ACheckBox)
		{
			bool bValue;
			ACheckBox.IsEnabled = MalCtrl.GetParamBool(AID, out bValue);
			ACheckBox.IsChecked = bValue;
		}

		public static void InitializeSlider(MeltazoControlID AID, CTSlider ASlider)
		{
			double DefaultValue, Min, Max, Step;
			uint numberItem;
			if (MalCtrl.GetParamInfoRange(AID, out DefaultValue, out Min, out Max, out Step, out numberItem))
			{
				ASlider.MinValue = Min;
				ASlider.MaxValue = Max;
				ASlider.MainSlider.LargeChange = Step;
				ASlider.MainSlider.SmallChange = Step;
				ASlider.MainSlider.TickFrequency = Step;
			}
		}

		public static bool InitializeVoiceFXPresetComboBox(ComboBox AComboBox, MeltazoControlID AID) { return InitializePresetComboBox(AComboBox, AID); }
		public static bool InitializeMicEQPresetComboBox(ComboBox AComboBox, MeltazoControlID AID) { return InitializePresetComboBox(AComboBox, AID); }
		public static bool InitializeMicReverbPresetComboBox(ComboBox AComboBox, MeltazoControlID AID) { return InitializePresetComboBox(AComboBox, AID); }

		/// <summary>
		/// One item a preset, its Tag the preset's index as int; the box is left as it was when
		/// the list can't be read.
		/// </summary>
		private static bool InitializePresetComboBox(ComboBox AComboBox, MeltazoControlID AID)
		{
			List<string> Names = new List<string>();
			if (!MalCtrl.GetPresetList(AID, Names)) return false;
			AComboBox.Items.Clear();
			for (int i = 0; i < Names.Count; i++) AddComboBoxItem(AComboBox, Names[i], i);
			return true;
		}

		public static void GetCurrentVoiceFXPreset(ComboBox AComboBox, MeltazoControlID AID) { GetCurrentPreset(AComboBox, AID); }
		public static void GetCurrentMicEQPreset(ComboBox AComboBox, MeltazoControlID AID) { GetCurrentPreset(AComboBox, AID); }
		public static void GetCurrentMicReverbPreset(ComboBox AComboBox, MeltazoControlID AID) { GetCurrentPreset(AComboBox, AID); }

		private static void GetCurrentPreset(ComboBox AComboBox, MeltazoControlID AID)
		{
			uint Active;
			if (!MalCtrl.GetActivePreset(AID, out Active)) return;
			foreach (ComboBoxItem Item in AComboBox.Items)
			{
				if ((int)Item.Tag == Active)
				{
					AComboBox.SelectedItem = Item;
					break;
				}
			}
		}

		public static void AddComboBoxItem(ComboBox AComboBox, string AText, object ATag)
		{
			AComboBox.Items.Add(new ComboBoxItem { Content = AText, Tag = ATag });
		}

		public static string GetResourceString(string AKey)
		{
			return (string)Application.Current.FindResource(AKey);
		}

		public static double GetResourceDouble(string AKey)
		{
			return (double)Application.Current.FindResource(AKey);
		}

		/// <summary>
		/// Internal test builds, made with the INTERNAL_TEST symbol, keep groups visible that the
		/// device can't serve.
		/// </summary>
		public static bool IsInternalTest()
		{
#if INTERNAL_TEST
			return true;
#else
			return false;
#endif
		}
	}
}
