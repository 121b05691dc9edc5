using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	public delegate void PitchShiftValueChangedNotify(int ANewValue);

	/// <summary>
	/// Steps the pitch one unit at a time within MinValue to MaxValue. PitchShiftValueChanged is
	/// raised for the user's steps only, not when CurrentValue is set.
	/// </summary>
	public partial class CTPitchShiftCtrl : UserControl
	{
		private int FCurrentValue;

		public event PitchShiftValueChangedNotify PitchShiftValueChanged;

		public int MinValue { get; set; }
		public int MaxValue { get; set; }

		public int CurrentValue
		{
			get { return FCurrentValue; }
			set
			{
				FCurrentValue = value;
				lblPitchValue.Content = value;
			}
		}

		public CTPitchShiftCtrl()
		{
			InitializeComponent();
		}

		private void btnPitchStep_Click(object sender, RoutedEventArgs e)
		{
			int NewValue = Math.Max(MinValue, Math.Min(MaxValue, CurrentValue + (sender == btnPitchUp ? 1 : -1)));
			if (NewValue == CurrentValue) return;
			CurrentValue = NewValue;
			if (PitchShiftValueChanged != null) PitchShiftValueChanged(NewValue);
		}
	}
}
