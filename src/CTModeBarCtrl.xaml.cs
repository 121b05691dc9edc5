using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// A row of mode radio buttons, each with a tag. ModeButtonClick comes with the clicked
	/// RadioButton as its sender.
	/// </summary>
	public partial class CTModeBarCtrl : UserControl
	{
		public event RoutedEventHandler ModeButtonClick;

		public CTModeBarCtrl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The AIndex-th button is made when missing and reused when the bar is built again.
		/// </summary>
		public void AssignModeButton(int AIndex, string AName, object ATag)
		{
			while (pnlModeButtons.Children.Count <= AIndex)
			{
				RadioButton Button = new RadioButton();
				Button.Click += (sender, e) => { if (ModeButtonClick != null) ModeButtonClick(sender, e); };
				pnlModeButtons.Children.Add(Button);
			}
			RadioButton ModeButton = (RadioButton)pnlModeButtons.Children[AIndex];
			ModeButton.Content = AName;
			ModeButton.Tag = ATag;
		}

		public bool SelectModeButton(object ATag)
		{
			foreach (RadioButton ModeButton in pnlModeButtons.Children)
			{
				if (Equals(ModeButton.Tag, ATag))
				{
					ModeButton.IsChecked = true;
					return true;
				}
			}
			return false;
		}
	}
}
