/*
 * Shows a list of deployment references bound from Helpers3 when the control first loads, and lets
 * each row's remove button delete that row.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public partial class ccReleaseDeploymentInfo : System.Windows.Controls.UserControl
    {
        public ccReleaseDeploymentInfo()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(CcReleaseDeploymentInfo_Loaded);
        }
        private void CcReleaseDeploymentInfo_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(CcReleaseDeploymentInfo_Loaded);

            // The list is bound once, on the first load, from every deployment returned by
            // Helpers3.
            BRIVOVEX.Core.Utility.DataSetHelper.SetDataSource(FindResource("cvsDeploymentRef"), BRIVOVEX.Core.Deployment.Helpers3.GetAllDeployments().Deployment);
        }

        /// <summary>
        /// The clicked button's Tag must hold its row's DataRowView. Delete marks that row as
        /// deleted in its table, or removes it outright if the row was added and never accepted.
        /// </summary>
        private void btnRemoveDeployment_Click(object sender, RoutedEventArgs e)
        {
            ((System.Data.DataRowView)((Button)sender).Tag).Row.Delete();
        }
    }
}
