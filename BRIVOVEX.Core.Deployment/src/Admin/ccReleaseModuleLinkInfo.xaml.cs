/*
 * Shows a list of module references bound from Helpers3 on first load, with a remove button on
 * each row that deletes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public partial class ccReleaseModuleLinkInfo : System.Windows.Controls.UserControl
    {
        public ccReleaseModuleLinkInfo()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(CcReleaseModuleLinkInfo_Loaded);
        }
        private void CcReleaseModuleLinkInfo_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(CcReleaseModuleLinkInfo_Loaded);

            // The list is bound once, on the first load, from every module returned by Helpers3.
            BRIVOVEX.Core.Utility.DataSetHelper.SetDataSource(FindResource("cvsModuleRef"), BRIVOVEX.Core.Deployment.Helpers3.GetAllModules().Module);
        }

        /// <summary>
        /// The cast expects the button's Tag to be its row's DataRowView. A row added but never
        /// accepted is removed at once, and any other row is marked deleted.
        /// </summary>
        private void btnRemoveModule_Click(object sender, RoutedEventArgs e)
        {
            ((System.Data.DataRowView)((Button)sender).Tag).Row.Delete();
        }
    }
}
