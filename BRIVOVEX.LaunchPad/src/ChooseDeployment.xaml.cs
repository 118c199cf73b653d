/*
 * Shows the releases it is given with the first one preselected; OK stores the selected row in
 * SelectedRelease and closes the dialog with DialogResult true. With no release selected, as when
 * the list is empty, OK does nothing and the dialog stays open.
 */
using System.Linq;
using System.Windows;
using BRIVOVEX.Core.Deployment;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Picks the release to start when the user has more than one.
    /// </summary>
    public partial class ChooseDeployment : Window
    {
        public ChooseDeployment()
        {
            InitializeComponent();
            Icon = LaunchpadHelper.WindowIcon;
        }

        public dsdAvailRelease.ReleaseRow SelectedRelease { get; private set; }

        public void SetReleaseData(dsdAvailRelease releaseData)
        {
            lstRelease.ItemsSource = releaseData.Release.ToList();
            lstRelease.SelectedIndex = 0;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            SelectedRelease = lstRelease.SelectedItem as dsdAvailRelease.ReleaseRow;
            if (SelectedRelease != null)
                DialogResult = true;
        }
    }
}
