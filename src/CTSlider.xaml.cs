using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// A slider whose default range, 0 to 100, is the endpoint's master volume range. ValueChanged
	/// comes with the CTSlider as its sender.
	/// </summary>
	public partial class CTSlider : UserControl
	{
		public event RoutedPropertyChangedEventHandler<double> ValueChanged;

		public CTSlider()
		{
			InitializeComponent();
		}

		public double Value
		{
			get { return MainSlider.Value; }
			set { MainSlider.Value = value; }
		}

		public double MinValue
		{
			get { return MainSlider.Minimum; }
			set { MainSlider.Minimum = value; }
		}

		public double MaxValue
		{
			get { return MainSlider.Maximum; }
			set { MainSlider.Maximum = value; }
		}

		private void MainSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (ValueChanged != null) ValueChanged(this, e);
		}
	}
}
