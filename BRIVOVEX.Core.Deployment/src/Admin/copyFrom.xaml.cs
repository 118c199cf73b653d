/*
 * Lists the deployments available from the IDeployment3 service and lets the user tick files. On
 * OK it copies each ticked file, with its permissions, into Manager.Data under the first
 * Deployment row, so Manager must be set and hold a Deployment row before OK. Cancel closes
 * without copying. The ticked rows are kept in SelectedFiles in the order they were ticked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public partial class CopyFrom : System.Windows.Window
    {
        private bool _isLoaded = false;
        public List<BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentFileRow> SelectedFiles { get { return _selectedFiles; } }
        /// <summary>
        /// Each checkbox click adds or removes its file row here, and the Contains checks keep any
        /// row from appearing twice.
        /// </summary>
        public List<BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentFileRow> _selectedFiles = new List<dsdAvailDeployments3.DeploymentFileRow>();
         
        public DeploymentManager Manager { get; set; }
        
        public CopyFrom()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Window_Loaded);
        }

        /// <summary>
        /// Fetches the service data once per window; the flag stops a second Loaded event from
        /// fetching again.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                IDeployment3 svc = BRIVOVEX.Core.Utility.WCF.Create<IDeployment3>();
                dsdAvailDeployments3 data = svc.GetAvailableDeployments(BRIVOVEX.Core.Utility.Cache.SessionToken);

                BRIVOVEX.Core.Utility.DataSetHelper.SetDataSource(FindResource("cvsDeployment"), data.Deployment);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // The checkbox's DataContext is a DataRowView over a DeploymentFileRow.
            dsdAvailDeployments3.DeploymentFileRow fileRow = (dsdAvailDeployments3.DeploymentFileRow)((DataRowView)cb.DataContext).Row;

            if (cb.IsChecked.Value && !_selectedFiles.Contains(fileRow)) _selectedFiles.Add(fileRow);
            else if (!cb.IsChecked.Value && _selectedFiles.Contains(fileRow)) _selectedFiles.Remove(fileRow);
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            foreach (BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentFileRow fileRow in _selectedFiles)
            {
                DateTime date1753 = new DateTime(1753, 01, 01);

                // Each copy keeps the source's check type, title, description, paths and flags,
                // but takes 0, two empty strings and the same fixed date for both date fields
                // instead of values from the source row.
                BRIVOVEX.Core.Deployment.dsdDeployment3.DeploymentFileRow file = Manager.Data.DeploymentFile.AddDeploymentFileRow(Manager.Data.Deployment[0], fileRow.DeploymentCheckTypeID,
                    fileRow.Title, fileRow.Description, fileRow.RelativeSourceFilename, fileRow.RelativeDestinationFilename, 0, date1753, "", "", fileRow.IsCompressed, fileRow.IsLaunchFile, fileRow.IsActive,
                    fileRow.IsDigitallySigned, date1753);

                // Permissions are copied onto the new file row by key only.
                foreach (BRIVOVEX.Core.Deployment.dsdAvailDeployments3.DeploymentFilePermissionRow permRow in fileRow.GetDeploymentFilePermissionRows()) Manager.Data.DeploymentFilePermission.AddDeploymentFilePermissionRow(file, permRow.PermissionKey);
            }

            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
