/*
 * Shows a fixed product name and the FinalConst.VER version string in the about window's labels
 * once the window has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELTENO
{
	/// <summary>
	/// Interaction logic for AboutWindow.xaml
	/// </summary>
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			this.InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			lbProduct.Content = "BRALAVEL ";
			lbVersion.Content = FinalConst.VER;
		}
	}
}
