using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// One mic's EQ presets: picks the active one, saves the current EQ under a new name and
	/// removes the selected preset. While open it follows the page's change notifications.
	/// </summary>
	public partial class MicEQDialog : Window
	{
		private MeltazoControl MalCtrl;
		private MeltazoControlID EnumID, ActiveID, SaveID, RemoveID;
		private bool bUpdateUI = false;

		public MicEQDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Listens on ANotify only while the dialog is shown; ANotify is the page's own field, so
		/// the listener is dropped from it again when the dialog closes.
		/// </summary>
		public void ShowDialogWith(MeltazoControl ACtrl, MicrophoneID AMicID, ref MeltazoControlValueChangedNotify ANotify)
		{
			MalCtrl = ACtrl;
			bool bMic1 = AMicID == MicrophoneID.Mic1;
			EnumID = bMic1 ? MeltazoControlID.MicEQEnumPreset : MeltazoControlID.Mic2EQEnumPreset;
			ActiveID = bMic1 ? MeltazoControlID.MicEQActivePreset : MeltazoControlID.Mic2EQActivePreset;
			SaveID = bMic1 ? MeltazoControlID.MicEQSavePreset : MeltazoControlID.Mic2EQSavePreset;
			RemoveID = bMic1 ? MeltazoControlID.MicEQRemovePreset : MeltazoControlID.Mic2EQRemovePreset;
			UpdatePresets();

			MeltazoControlValueChangedNotify Listener = new MeltazoControlValueChangedNotify(OnMeltazoControlValueChanged);
			ANotify += Listener;
			try { ShowDialog(); }
			finally { ANotify -= Listener; }
		}

		private void OnMeltazoControlValueChanged(MeltazoControlID AID)
		{
			if (AID == EnumID || AID == ActiveID || AID == SaveID || AID == RemoveID) UpdatePresets();
		}

		private void UpdatePresets()
		{
			bUpdateUI = true;
			if (MeltazoUtil.InitializeMicEQPresetComboBox(cboxPresets, EnumID)) MeltazoUtil.GetCurrentMicEQPreset(cboxPresets, ActiveID);
			bUpdateUI = false;
		}

		private void cboxPresets_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (bUpdateUI || cboxPresets.SelectedItem == null) return;
			MalCtrl.SetActivePreset(ActiveID, (uint)(int)((ComboBoxItem)cboxPresets.SelectedItem).Tag);
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if (txtPresetName.Text.Trim() == "") return;
			MalCtrl.SavePreset(SaveID, txtPresetName.Text.Trim());
			txtPresetName.Clear();
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			if (cboxPresets.SelectedItem != null) MalCtrl.RemovePreset(RemoveID, (uint)(int)((ComboBoxItem)cboxPresets.SelectedItem).Tag);
		}
	}
}
