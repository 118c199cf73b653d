/*
 * Shown while the launcher checks for program updates; the constructor builds the XAML content and
 * then applies the shared launcher icon.
 */
using System.Windows;
using System.Windows.Media;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Interaction logic for CheckingForUpdates.xaml
    /// </summary>
    public partial class CheckingForUpdates : Window
    {
        public CheckingForUpdates()
        {
            InitializeComponent();

            this.Icon = (ImageSource)LaunchpadHelper.WindowIcon;
        }
    }
}
