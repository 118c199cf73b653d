/*
 * Copies the files, properties, profiles and permissions of one loaded deployment into another
 * chosen deployment. The destination can be on the same service or on another endpoint reached
 * with its own login. LoadDeployment must run first to fill _sourceData, and loadButton_Click
 * fills the destination list. mergeButton_Click then merges in two saves: it first deletes the
 * destination's file rows and saves, then imports the source rows, marks them Added, replaces the
 * parent-level child rows and saves again. The folder browse handlers only fill their text boxes.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
using System.Windows.Data;
using System.Linq;
using System.ServiceModel;
using Telerik.Windows.Data;
using Microsoft.Win32;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for MergeDeployments.xaml
    /// </summary>
    public partial class MergeDeployments : Window
    {
        /// <summary>
        /// These starting instances are replaced by the XAML resources in the constructor.
        /// </summary>
        CollectionViewSource _cvsDeployment = new CollectionViewSource();
        CollectionViewSource _cvsDeploymentStage = new CollectionViewSource();
        CollectionViewSource _cvsDeploymentDest = new CollectionViewSource();

        /// <summary>
        /// Replaced by LoadDeployment; mergeButton_Click reads its first Deployment row for the
        /// confirmation text and copies all its child tables.
        /// </summary>
        DeploymentData3 _sourceData = new DeploymentData3();
        /// <summary>
        /// Reloaded from the service on every merge, so nothing carries over between merges.
        /// </summary>
        DeploymentData3 _destinationData = new DeploymentData3();

        public MergeDeployments()
        {
            InitializeComponent();

            _cvsDeployment = (CollectionViewSource)FindResource("cvsDeployment");
            _cvsDeploymentStage = (CollectionViewSource)FindResource("cvsDeploymentStage");
            _cvsDeploymentDest = (CollectionViewSource)FindResource("cvsDeploymentDest");

            DataSetHelper.SetDataSource(_cvsDeploymentStage, Helpers3.GetReferenceData().DeploymentStage);
        }

        public void LoadDeployment(long deploymentID)
        {
            // Load the previously saved deployment
            IDeployment3 proxy = WCF.Create<IDeployment3>();
            _sourceData = proxy.Load(Cache.SessionToken, true, deploymentID);
            DataSetHelper.SetDataSource(_cvsDeployment, _sourceData.Data.Deployment);
        }

        private void loadButton_Click(object sender, RoutedEventArgs e)
        {
            dsdAvailDeployments3 tblDest;

            // In external mode the code logs in at the typed endpoint, fetches the list and logs
            // out again; that token is used for this one call only.
            if (extCheck.IsChecked == true)
            {
                var proxySession = WCF.Create<ISession>(endpointTextBox.Text);
                var authenticationToken = proxySession.Login(loginTextBox.Text, passwordBox.Password);
                var proxy = WCF.Create<IDeployment3>(endpointTextBox.Text);
                tblDest = proxy.GetAllDeployments(authenticationToken);
                proxySession.Logout(authenticationToken);
            }
            else
            {
                IDeployment3 proxy = WCF.Create<IDeployment3>();
                tblDest = proxy.GetAllDeployments(Cache.SessionToken);
            }

            DataSetHelper.SetDataSource(_cvsDeploymentDest, tblDest.Deployment);
        }

        private void mergeButton_Click(object sender, RoutedEventArgs e)
        {
            // Get selected dest row
            DataRowView drv = (DataRowView)mergeToGrid.SelectedItem;
            // Without a selected destination row and a release date, nothing happens.
            if (drv == null || relDatePicker.SelectedValue == null) return;

            MessageBoxResult mbr = Utility.MsgBox.MsgBox.Show(this, "Are you sure you want to merge the following deployments?\r\n\n" +
                                                         "Source: " + _sourceData.Data.Deployment[0]["Name"] + "\r\n" +
                                                         "Destination: " + drv["Name"] + "\n\n" +
                                                         "Warning: Deployment Files in \"" + drv["Name"] + "\" will be permanently overwritten!",
                                                         "Merge Deployments",
                                                         MessageBoxButton.YesNoCancel,
                                                         MessageBoxImage.Question);
            // Only Yes goes on; No, Cancel or closing the dialog returns.
            if (mbr == MessageBoxResult.No || mbr == MessageBoxResult.Cancel) return;

            // Actually do the merge
            if (drv.Row is dsdAvailDeployments3.DeploymentRow)
            {
                // Holds either a fresh external login token or the cached session token; the same
                // token is used for the load and both saves.
                string token = "";

                dsdAvailDeployments3.DeploymentRow dd = (dsdAvailDeployments3.DeploymentRow)drv.Row;
                
                IDeployment3 proxy = null;
                ISession proxySession = null;

                if (extCheck.IsChecked == true)
                {
                    proxySession = WCF.Create<ISession>(endpointTextBox.Text);
                    token = proxySession.Login(loginTextBox.Text, passwordBox.Password);
                    proxy = WCF.Create<IDeployment3>(endpointTextBox.Text);

                    _destinationData = proxy.Load(token, false, dd.DeploymentID);
                }
                else
                {
                    proxy = WCF.Create<IDeployment3>();
                    token = Cache.SessionToken;

                    _destinationData = proxy.Load(token, false, dd.DeploymentID);
                }

                // Constraints are off while file rows are removed and copied in, and are switched
                // back on after the parent row is updated, which checks them again over the whole
                // set.
                _destinationData.Data.EnforceConstraints = false;
                foreach (var row in _destinationData.Data.DeploymentFile)
                {
                    row.Delete();
                }

                // This first save sends the deletions, so the destination's old files are removed
                // on the service before any copies arrive.
                proxy.Save(token, _destinationData, false);

                // for all files in t1, insert them into t2
                foreach (dsdDeployment3.DeploymentFileRow dRow in _sourceData.Data.DeploymentFile.Rows)
                {
                    // ImportRow appends a copy of the row as the table's last row, so the Count-1
                    // index picks it up; only its parent key is then pointed at the destination.
                    _destinationData.Data.DeploymentFile.ImportRow(dRow);
                    dsdDeployment3.DeploymentFileRow newRow = (dsdDeployment3.DeploymentFileRow)_destinationData.Data.DeploymentFile.Rows[_destinationData.Data.DeploymentFile.Rows.Count - 1];

                    // Parent table
                    newRow.DeploymentID = dd.DeploymentID;

                    // Permissions
                    foreach (dsdDeployment3.DeploymentFilePermissionRow perm in dRow.GetChildRows("FK_DeploymentFile_DeploymentFilePermission"))
                    {
                        // The permission rows are imported with their values unchanged, so the
                        // later GetChildRows walk finds them under the imported file rows.
                        _destinationData.Data.DeploymentFilePermission.ImportRow(perm);
                    }

                }

                // Update Parent table
                _destinationData.Data.Deployment[0].IsActive = (bool)checkActive.IsChecked;
                _destinationData.Data.Deployment[0].ReleaseDate = relDatePicker.SelectedValue.Value;
                _destinationData.Data.EnforceConstraints = true;

                // Track all changes and POW!
                _destinationData.Data.DeploymentFile.AcceptChanges();
                _destinationData.Data.DeploymentFilePermission.AcceptChanges();
                foreach (dsdDeployment3.DeploymentFileRow row in _destinationData.Data.DeploymentFile.Rows)
                {
                    foreach (dsdDeployment3.DeploymentFilePermissionRow permRow in row.GetChildRows("FK_DeploymentFile_DeploymentFilePermission"))
                    {
                        permRow.SetAdded();
                    }

                    row.SetAdded();
                }

                // ToArray takes a snapshot so the table may change while its rows are deleted; the
                // destination's own profiles, properties and permissions are all replaced by the
                // source's.
                foreach (dsdDeployment3.DeploymentProfileRow dRow in _destinationData.Data.DeploymentProfile.ToArray())
                {
                    dRow.Delete();
                }
                foreach (dsdDeployment3.DeploymentPropertyRow dRow in _destinationData.Data.DeploymentProperty.ToArray())
                {
                    dRow.Delete();
                }
                foreach (dsdDeployment3.DeploymentPermissionRow dRow in _destinationData.Data.DeploymentPermission.ToArray())
                {
                    dRow.Delete();
                }

                // Save Properties
                foreach (dsdDeployment3.DeploymentPropertyRow prop in _sourceData.Data.DeploymentProperty)
                {
                    // The new rows hang off the destination's Deployment row; only the name and
                    // value are taken from the source.
                    _destinationData.Data.DeploymentProperty.AddDeploymentPropertyRow(_destinationData.Data.Deployment[0], prop.PropertyName, prop.PropertyValue);
                }

                // Save Profiles
                foreach (dsdDeployment3.DeploymentProfileRow prop in _sourceData.Data.DeploymentProfile)
                {
                    _destinationData.Data.DeploymentProfile.AddDeploymentProfileRow(_destinationData.Data.Deployment[0], prop.ProfileID);
                }

                // Save Permissions
                foreach (dsdDeployment3.DeploymentPermissionRow perm in _sourceData.Data.DeploymentPermission)
                {
                    _destinationData.Data.DeploymentPermission.AddDeploymentPermissionRow(_destinationData.Data.Deployment[0], perm.PermissionKey);
                }

                // Submit!
                proxy.Save(token, _destinationData, true);

                // The external session is closed only after the second save has returned.
                if (extCheck.IsChecked == true) proxySession.Logout(token);

                // Close window
                MessageBoxResult mr = Utility.MsgBox.MsgBox.Show(this, "Open the merged target to update the files", "Merge Deployments", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                if (mr == MessageBoxResult.OK) this.Close();
            }
        }

        /// <summary>
        /// Wipes the typed endpoint and credentials when external mode is switched off.
        /// </summary>
        private void extCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            loginTextBox.Clear();
            passwordBox.Clear();
            endpointTextBox.Clear();
        }

        private void browseClientFilesRootButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the current text, and the text changes only when the user
            // confirms with OK.
            dialog.SelectedPath = this.ClientRootFolderTextBox.Text;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                this.ClientRootFolderTextBox.Text = dialog.SelectedPath;
        }

        private void browseServerFilesRootButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = this.ServerRootFolderTextBox.Text;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                this.ServerRootFolderTextBox.Text = dialog.SelectedPath;
        }
    }
}
