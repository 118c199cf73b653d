/*
 * Edits one deployment server spec row, bound through the cvsDeploymentServerSpec resource, and
 * fills its IIS site, application and application pool pick lists from a remote IIS server. On
 * first load it builds a three-table DataSet cache and fills it from the server named in the row.
 * It then adds the row's saved values if the server did not return them, binds the tables to the
 * three list view sources and starts a CancelTracker on the row. Refresh, site selection and the
 * two New buttons then rework that cache and the row together, while CancelPart either deletes a
 * new row or rolls the tracker back. The promote button sends the saved spec and a chosen build to
 * the IDeployment3 service, and is hidden when the cached database name contains DEV or TRUNK.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Data;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using System.ComponentModel;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public partial class ccDeploymentServerSpec : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Tracks changes to the current row from the end of the first load; CancelPart rolls back
        /// to it for rows that are not new, and ClosePart disposes it and sets it to null.
        /// </summary>
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;
        private bool _isLoaded = false;
        /// <summary>
        /// Holds the three tables behind the site, application and pool combo lists; it stays null
        /// until the first Loaded event outside design mode, and every handler that reads it relies
        /// on that load having run.
        /// </summary>
        private DataSet _iisInfo = null;  //Used to cache list of IIS server info
        private CollectionViewSource _cvsIISApplicationList = null;

        public ccDeploymentServerSpec()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(ccDeploymentServerSpec_Loaded);
        }

        void ccDeploymentServerSpec_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added to the visual tree; the flag and
            // the unsubscribe make the setup below run only once, so the cache and cancel tracker
            // are not rebuilt over the user's edits.
            if (_isLoaded) return;
            _isLoaded = true;
            Loaded -= new RoutedEventHandler(ccDeploymentServerSpec_Loaded);

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // GetCurrentRow reads the edited row from this same cvsDeploymentServerSpec
                // resource.
                DataSetHelper.SetPartView(this, FindResource("cvsDeploymentServerSpec"));
                _cvsIISApplicationList = (CollectionViewSource)FindResource("cvsIISApplicationList");
                _iisInfo = new DataSet();

                _iisInfo.Tables.Add("IISSiteInfo"); //Site Name
                _iisInfo.Tables.Add("IISAppInfo"); //Site Name, Application Name
                _iisInfo.Tables.Add("IISAppPoolInfo"); //Application Pool Name

                // These column names must match the filter strings built in this handler,
                // IISSiteName_SelectionChanged and NewIISApplication_Click, and the column order
                // matches the object arrays added as rows, site first and then application.
                _iisInfo.Tables["IISSiteInfo"].Columns.Add("IISSiteName", typeof(String));

                _iisInfo.Tables["IISAppInfo"].Columns.Add("IISSiteName", typeof(String));
                _iisInfo.Tables["IISAppInfo"].Columns.Add("IISApplicationName", typeof(String));

                _iisInfo.Tables["IISAppPoolInfo"].Columns.Add("IISApplicationPoolName", typeof(String));

                // Passing false means an unreachable server shows no error box each time the
                // control opens; the lists just stay empty or partly filled.
                LoadIISServerInfo(false);

                //Now add any active row items not in the list
                dsdDeployment3.DeploymentServerSpecRow currentRow = GetCurrentRow();

                // The saved site, application and pool are added only when the row names a server,
                // and only if absent, so a value the server no longer reports still shows in its
                // combo box; for example a saved site missing from the server's list gains one row
                // here.
                if (!currentRow.IsIISServerNameNull() && !string.IsNullOrEmpty(currentRow.IISServerName))
                {
                    if (!currentRow.IsIISSiteNameNull() && !string.IsNullOrEmpty(currentRow.IISSiteName))
                    {
                        // Single quotes are doubled so a name with an apostrophe, such as Team's
                        // Site, becomes 'Team''s Site' and the filter expression still parses.
                        if (_iisInfo.Tables["IISSiteInfo"].Select("IISSiteName = '" + currentRow.IISSiteName.Replace("'", "''") + "'").Length == 0)
                        {
                            _iisInfo.Tables["IISSiteInfo"].Rows.Add(new object[] { currentRow.IISSiteName });
                        }

                        // The check matches site and application together, because the same
                        // application path can exist under several sites.
                        if (!currentRow.IsIISApplicationNameNull() && currentRow.IISApplicationName.Length > 0 && _iisInfo.Tables["IISAppInfo"].Select("IISSiteName = '" + currentRow.IISSiteName.Replace("'", "''") + "' AND IISApplicationName = '" + currentRow.IISApplicationName.Replace("'", "''") + "'").Length == 0)
                        {
                            _iisInfo.Tables["IISAppInfo"].Rows.Add(new object[] { currentRow.IISSiteName, currentRow.IISApplicationName });
                        }
                    }

                    if (!currentRow.IsIISApplicationPoolNameNull() && !string.IsNullOrEmpty(currentRow.IISApplicationPoolName) && _iisInfo.Tables["IISAppPoolInfo"].Select("IISApplicationPoolName = '" + currentRow.IISApplicationPoolName.Replace("'", "''") + "'").Length == 0)
                    {
                        _iisInfo.Tables["IISAppPoolInfo"].Rows.Add(new object[] { currentRow.IISApplicationPoolName });
                    }
                }

                DataSetHelper.SetDataSource((CollectionViewSource)FindResource("cvsIISSiteList"), _iisInfo.Tables["IISSiteInfo"]);
                DataSetHelper.SetDataSource(_cvsIISApplicationList, _iisInfo.Tables["IISAppInfo"]);
                DataSetHelper.SetDataSource((CollectionViewSource)FindResource("cvsIISApplicationPoolList"), _iisInfo.Tables["IISAppPoolInfo"]);

                //Promotion button.
                if (BRIVOVEX.Core.Utility.Cache.DBName.ToUpper().Contains("DEV") || BRIVOVEX.Core.Utility.Cache.DBName.ToUpper().Contains("TRUNK")) btnPromote.Visibility = Visibility.Collapsed;
                else
                {
                    // Runs only when the database name, upper-cased, contains neither DEV nor
                    // TRUNK; a database named prod gives the caption "Promote Code to PROD
                    // Server".
                    btnPromote.Visibility = Visibility.Visible;
                    btnPromote.Content = "Promote Code to " + BRIVOVEX.Core.Utility.Cache.DBName.ToUpper() + " Server";
                }

                // Any earlier tracker is disposed before a new one starts, so only one tracker
                // follows the row.
                if (_cancelTracker != null) _cancelTracker.Dispose();

                _cancelTracker = new BRIVOVEX.Core.Utility.Undo.CancelTracker(GetCurrentRow());
                _cancelTracker.StartTracking();
            }
        }

        /// <summary>
        /// Returns the row that the cvsDeploymentServerSpec view source points at; the handlers
        /// here read and write the IIS fields through it.
        /// </summary>
        public dsdDeployment3.DeploymentServerSpecRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDeployment3.DeploymentServerSpecRow>(FindResource("cvsDeploymentServerSpec"));
        }

        /// <summary>
        /// Set by the caller; when true, CancelPart deletes the row instead of rolling back the
        /// tracker.
        /// </summary>
        public bool IsNewRow { get; set; }

        /// <summary>
        /// Disposes and releases the tracker, then always returns true.
        /// </summary>
        public bool ClosePart()
        {
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;

            return true;
        }

        public void CancelPart()
        {
            // A new row has no earlier state to roll back to, so deleting it undoes the whole
            // addition.
            if (IsNewRow) GetCurrentRow().Delete();
            else _cancelTracker.Rollback();
        }

        private void RefreshIISServer_Click(object sender, RoutedEventArgs e)
        {
            dsdDeployment3.DeploymentServerSpecRow currentRow = GetCurrentRow();

            // Acts only when a server is named; the site, application and pool are cleared first
            // so the row keeps no names taken from the previous server's lists.
            if (!currentRow.IsIISServerNameNull() && currentRow.IISServerName.Length > 0)
            {
                currentRow.SetIISApplicationPoolNameNull();
                currentRow.SetIISApplicationNameNull();
                currentRow.SetIISSiteNameNull();
                LoadIISServerInfo();
            }
        }

        /// <summary>
        /// Rebuilds all three cache tables from the IIS server named in the current row. The
        /// application RowFilter is cleared first so the refilled table is not hidden behind the
        /// previous site's filter. Any exception is caught, the tables keep whatever was added
        /// before it, and a message box appears only when ShowError is true.
        /// </summary>
        private void LoadIISServerInfo(bool ShowError = true)
        {
            dsdDeployment3.DeploymentServerSpecRow currentRow = GetCurrentRow();

            _iisInfo.Tables["IISAppInfo"].DefaultView.RowFilter = "";

            _iisInfo.Tables["IISAppInfo"].Clear();
            _iisInfo.Tables["IISSiteInfo"].Clear();
            _iisInfo.Tables["IISAppPoolInfo"].Clear();

            try
            {
                Microsoft.Web.Administration.ServerManager srvMgr = Microsoft.Web.Administration.ServerManager.OpenRemote(currentRow.IISServerName);

                foreach (Microsoft.Web.Administration.Site site in srvMgr.Sites)
                {
                    _iisInfo.Tables["IISSiteInfo"].Rows.Add(new object[] { site.Name });

                    foreach (Microsoft.Web.Administration.Application app in site.Applications)
                    {
                        // The root application's path "/" has length 1 and is skipped, so only
                        // sub-applications such as "/api" are listed, each paired with its site
                        // name.
                        if (app.Path.Length > 1) _iisInfo.Tables["IISAppInfo"].Rows.Add(new object[] { site.Name, app.Path });
                    }
                }

                foreach (Microsoft.Web.Administration.ApplicationPool apppools in srvMgr.ApplicationPools)
                {
                    _iisInfo.Tables["IISAppPoolInfo"].Rows.Add(new object[] { apppools.Name });
                }
            }
            catch (Exception ex)
            {
                if (ShowError) MessageBox.Show("Error connecting to IIS: " + ex.Message, "Could Not Connect To IIS", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// An empty or null site selection clears the row's application and disables the
        /// application box; otherwise the application list is filtered to the chosen site's rows.
        /// </summary>
        private void IISSiteName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dsdDeployment3.DeploymentServerSpecRow currentRow = GetCurrentRow();

            if (currentRow == null) return;

            if (((Telerik.Windows.Controls.RadComboBox)sender).SelectedValue == null || ((Telerik.Windows.Controls.RadComboBox)sender).SelectedValue.ToString().Length == 0)
            {
                currentRow.SetIISApplicationNameNull();
                cbApplicationName.IsEnabled = false;
            }
            else
            {
                cbApplicationName.IsEnabled = true;
                _iisInfo.Tables["IISAppInfo"].DefaultView.RowFilter = "IISSiteName = '" + ((Telerik.Windows.Controls.RadComboBox)sender).SelectedValue.ToString().Replace("'", "''") + "'";
            }
        }

        /// <summary>
        /// Prompts for a new application under the current row's site and does nothing when no site
        /// is set. A new name is added to the cache and set on the row, but a name that already
        /// exists for that site is neither added nor selected.
        /// </summary>
        private void NewIISApplication_Click(object sender, RoutedEventArgs e)
        {
            BRIVOVEX.Core.Deployment.Admin.ccNewItem cc = new BRIVOVEX.Core.Deployment.Admin.ccNewItem();
            dsdDeployment3.DeploymentServerSpecRow currentRow = GetCurrentRow();

            if (currentRow.IsIISSiteNameNull()) return;

            cc.ItemLabel = "Enter the new IIS Application Name and click OK:";

            if (cc.ShowDialog() == true && cc.ItemValue.Length > 0)
            {
                //Ensure record does not exist first
                if (_iisInfo.Tables["IISAppInfo"].Select("IISSiteName = '" + currentRow.IISSiteName.Replace("'", "''") + "' AND IISApplicationName = '" + cc.ItemValue.Replace("'", "''") + "'").Length == 0)
                {
                    _iisInfo.Tables["IISAppInfo"].Rows.Add(new object[] { currentRow.IISSiteName, cc.ItemValue });

                    currentRow.IISApplicationName = cc.ItemValue;
                }
            }
        }

        /// <summary>
        /// Adds the typed pool name to the pool list and selects it on the row; an empty or
        /// cancelled entry changes nothing.
        /// </summary>
        private void NewIISApplicationPool_Click(object sender, RoutedEventArgs e)
        {
            BRIVOVEX.Core.Deployment.Admin.ccNewItem cc = new BRIVOVEX.Core.Deployment.Admin.ccNewItem();
            dsdDeployment3.DeploymentServerSpecRow currentRow = GetCurrentRow();

            cc.ItemLabel = "Enter the new IIS Application Pool Name and click OK:";

            if (cc.ShowDialog() == true && cc.ItemValue.Length > 0)
            {
                _iisInfo.Tables["IISAppPoolInfo"].Rows.Add(new object[] { cc.ItemValue });

                currentRow.IISApplicationPoolName = cc.ItemValue;
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            GetCurrentRow().Delete();
        }

        /// <summary>
        /// Refuses while the row's DataSet holds any unsaved change, since the service is given
        /// only the spec ID and the build. The target comes from the deployment property "DBName",
        /// and a "BuildDefinitionName" property is required for the build picker.
        /// </summary>
        private void PromoteCode_Click(object sender, RoutedEventArgs e)
        {
            if (GetCurrentRow().Table.DataSet.HasChanges())
            {
                BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show("You must first save before promoting code");
                return;
            }

            BuildSelection cc = new BuildSelection();
            dsdDeployment3.DeploymentRow deployment = GetCurrentRow().DeploymentRow;

            String BuildToPromote = (from x in deployment.GetDeploymentPropertyRows() where x.PropertyName == "DBName" select x.PropertyValue).FirstOrDefault();

            cc.BuildDefinitionName = (from x in deployment.GetDeploymentPropertyRows() where x.PropertyName == "BuildDefinitionName" select x.PropertyValue).FirstOrDefault();

            if (string.IsNullOrEmpty(cc.BuildDefinitionName))
            {
                BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show("You must specify a BuildDefinitionName property for this deployment.", "Missing Deployment Property",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                Mouse.OverrideCursor = null;
                return;
            }

            // A missing DBName property becomes an empty string here, not null, before it is sent
            // to the service.
            BuildToPromote = BuildToPromote != null ? BuildToPromote.ToUpper() : "";

            if (cc.ShowDialog() != true)  //User clicked cancel
            {
                Mouse.OverrideCursor = null;
                return;
            }

            // The wait cursor covers only the service call; the finally clears it even when the
            // call throws, and in that case no message is shown.
            Mouse.OverrideCursor = Cursors.Wait;

            String ErrorMessage;
            try
            {
                //Call service to promote code
                IDeployment3 svc = WCF.Create<IDeployment3>();
                ErrorMessage = svc.PromoteCode(Cache.SessionToken, BuildToPromote, cc.SelectedBuild.BuildId, GetCurrentRow().DeploymentServerSpecID);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // A null or empty string from PromoteCode means the promotion was queued; any other
            // text is shown as the error.
            if (String.IsNullOrEmpty(ErrorMessage)) BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show("The deployment for directory " + cc.SelectedBuild.BuildPath + " has been queued and will be promoted to " + BuildToPromote + " shortly.", "Code Promotion Is Queued", MessageBoxButton.OK, MessageBoxImage.Information);
            else BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show(ErrorMessage, "Error Promoting Files", MessageBoxButton.OK, MessageBoxImage.Error);

            Mouse.OverrideCursor = null;
        }
    }
}
