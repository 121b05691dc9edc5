using System;
using System.Windows;
using CTSoundCore;

namespace Meltazo
{
	/// <summary>
	/// The start: makes the device and its layers, shows the karaoke page in the main window and
	/// tells it of every device change.
	/// </summary>
	public partial class App : Application
	{
		private void App_Startup(object sender, StartupEventArgs e)
		{
			CTSoundDevice Device = new CTSoundDevice();
			MeltazoControl MalCtrl = new MeltazoControl(Device);
			MeltazoUtil.MalCtrl = MalCtrl;
			KaraokePage Page = new KaraokePage(MalCtrl, new CTAudioLibrary(), new MeltazoHWProfile(Device));
			Page.Width = MeltazoUtil.GetResourceDouble("MainPageWidth");
			Page.Height = MeltazoUtil.GetResourceDouble("MainPageHeight");
			MalCtrl.MeltazoControlChanged += (AGroupID, AID) => Dispatcher.BeginInvoke(new Action(() => Page.UpdateFeature(AGroupID, AID, true)));

			MainWindow = new Window { Title = "Meltazo", Content = Page, SizeToContent = SizeToContent.WidthAndHeight };
			MainWindow.Closed += (AWindow, AArgs) => Page.UnloadPage();
			MainWindow.Show();
		}
	}
}
