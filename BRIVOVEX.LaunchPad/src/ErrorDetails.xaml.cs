/*
 * Window that clears any app-wide cursor override once loaded and closes from its button.
 */
using System.Windows;
using System.Windows.Input;

namespace BRIVOVEX.LaunchPad
{
	/// <summary>
	/// Interaction logic for ErrorDetails.xaml
	/// </summary>
	public partial class ErrorDetails :Window
	{
		public ErrorDetails()
		{
			InitializeComponent();
			this.Loaded+=new RoutedEventHandler(Window_Loaded);
			this.Icon = LaunchpadHelper.WindowIcon;
		}


		private void cmdClose_Click(object sender, RoutedEventArgs e){
			this.Close();
		}




		private void Window_Loaded(object sender, RoutedEventArgs e){
			// Unsubscribing means the cursor reset runs only once, even if Loaded fires again.
			this.Loaded-=new RoutedEventHandler(Window_Loaded);
			Mouse.OverrideCursor = null;
		}

	}
}
