/*
 * Edits one deployment file row taken from the cvsDeploymentFile view source, along with that
 * row's permission and profile child rows, and lets the user pick the row's relative source file
 * from a chosen build's folder. The Manager must be set before the control loads, because the
 * first Loaded event pulls the DeploymentFile table from it, subscribes to its row changes and
 * starts a CancelTracker on the current row. CancelPart then deletes a new row or rolls the
 * tracked one back, and ClosePart detaches the handler and drops the manager, table and tracker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Part;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;


namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for ccDeploymentFile.xaml
    /// </summary>
    public partial class ccDeploymentFile : UserControl, IPart
    {
        #region [ Custom Code ]
        private DeploymentManager _manager;
        /// <summary>
        /// Holds the row's values from when tracking started, so that CancelPart can restore an
        /// existing row.
        /// </summary>
        private CancelTracker _cancelTracker;
        private dsdDeployment3.DeploymentFileDataTable _data;
        #endregion

        public ccDeploymentFile()
        {
            InitializeComponent();
            // The handler goes on the process-wide AppDomain event, so each instance constructed
            // adds one more handler to it.
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            this.Loaded += new RoutedEventHandler(ccDeploymentFile_Loaded);
        }


        /// <summary>
        /// Looks for "&lt;simple name&gt;.dll" first in the executing assembly's folder and then in
        /// its parent. A file is loaded only if it exists and no assembly in the domain reports a
        /// name equal to args.Name. The last one loaded is returned, and null leaves the load
        /// failing as usual.
        /// </summary>
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string currentPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string parentPath = currentPath.Substring(0, currentPath.LastIndexOf('\\'));

            List<string> paths = new List<string>();
            System.Reflection.Assembly returnAssembly = null;
            // AssemblyName strips version, culture and key from the requested full name, so only
            // the simple name forms the file name.
            paths.Add(System.IO.Path.Combine(currentPath, new System.Reflection.AssemblyName(args.Name).Name + ".dll"));
            paths.Add(System.IO.Path.Combine(parentPath, new System.Reflection.AssemblyName(args.Name).Name + ".dll"));
            foreach (string path in paths)
            {
                if (!System.IO.File.Exists(path)) continue;
                if (AppDomain.CurrentDomain.GetAssemblies().Where<System.Reflection.Assembly>(x => x.GetName().Name == args.Name).Count() <= 0)
                    returnAssembly = System.Reflection.Assembly.LoadFrom(path);
            }
            return returnAssembly;
        }

        public string InitialDirectory { get; set; }

        /// <summary>
        /// Clean up the part right before it is device is closed
        /// </summary>
        /// <returns>Return false if you want to cancel closing of part</returns>
        public bool ClosePart()
        {
            // Needs the Loaded handler to have run, because _data is null until then.
            _data.RowChanged -= DeploymentFile_RowChanged;
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
            _data = null;
            return true;
        }

        void ccDeploymentFile_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooks itself so the setup below runs only on the first Loaded event, even if the
            // control later re-enters the visual tree.
            this.Loaded -= new RoutedEventHandler(ccDeploymentFile_Loaded);

            // Fills the lookup view sources for check types, permissions and profiles from cached
            // reference data.
            DataSetHelper.SetDataSource(FindResource("cvsDeploymentCheckType"), Helpers3.GetReferenceData().DeploymentCheckType);
            DataSetHelper.SetDataSource(FindResource("cvsPermissions"), Cache.GetPermissionList(false).Permission);
            DataSetHelper.SetDataSource(FindResource("cvsProfiles"), BRIVOVEX.Core.Utility.Cache.GetAvailableProfileInfoList().Profile);

            // Set before any row is read, since GetCurrentRow and the tracker below take their row
            // from this view source.
            DataSetHelper.SetPartView(this, FindResource("cvsDeploymentFile"));

            _data = _manager.Data.DeploymentFile;
            _data.RowChanged += DeploymentFile_RowChanged;

            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        private void DeploymentFile_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Acts only when a row's changes are accepted (Commit) and that row is the one shown,
            // matched by reference.
            if (e.Action == DataRowAction.Commit && (DataRow)e.Row == ((DataRow)GetCurrentRow()))
                DataSetHelper.ResetViewSource(FindResource("cvsDeploymentFile"));
        }
        public dsdDeployment3.DeploymentFileRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDeployment3.DeploymentFileRow>(FindResource("cvsDeploymentFile"));
        }
      

        #region [ Required code - part details ]
        private string _title = "Deployment Files";
        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                if (PartTitleChanged != null) PartTitleChanged(this, new EventArgs());
            }
        }
        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                // The cast throws InvalidCastException for a manager that is not a
                // DeploymentManager.
                _manager = (DeploymentManager)value;
            }
        }

        /// <summary>
        /// Set to true when we are in a new Row mode, used for cancel logic
        /// </summary>
        public bool IsNewRow { get; set; }

        /// <summary>
        /// Called when cancel button is clicked. This method will rollback the data record.
        /// </summary>
        public void CancelPart()
        {
            // A row added for this part is removed outright, and an existing row gets back the
            // values it had when tracking started.
            if (IsNewRow) GetCurrentRow().Delete(); else _cancelTracker.Rollback();
        }
        #endregion
        #region [ Event Handlers ]
        private void btnAddDeploymentFileRole_Click(object sender, RoutedEventArgs e)
        {
            // Adds a permission child row for the current file row with the role name "Public".
            _manager.Data.DeploymentFilePermission.AddDeploymentFilePermissionRow(GetCurrentRow(), "Public");
        }

        /// <summary>
        /// The button's Tag holds the DataRowView of its permission row, and Delete removes a
        /// never-saved row or marks a saved one deleted.
        /// </summary>
        private void btnDeleteDeploymentFileRole_Click(object sender, RoutedEventArgs e)
        {
            ((DataRowView)((Button)sender).Tag).Row.Delete();
        }
        #endregion

        private void cmdSelectRelSource_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            var dr = GetCurrentRow();

            BuildSelection selection = new BuildSelection();
            // Takes the first property row named "BuildDefinitionName" on the parent deployment
            // row, or null if there is none.
            selection.BuildDefinitionName = (from x in dr.DeploymentRow.GetDeploymentPropertyRows() 
                                             where x.PropertyName == "BuildDefinitionName" 
                                             select x.PropertyValue).FirstOrDefault<string>();

            if (string.IsNullOrEmpty(selection.BuildDefinitionName))
            {
                Utility.MsgBox.MsgBox.Show("You must specify a BuildDefinitionName property for this deployment.", "Missing Deployment Property", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                if (selection.ShowDialog() != true) return;
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                // The chosen build's path becomes both the dialog's starting folder and the root
                // that the picked file is measured against below.
                dialog.InitialDirectory = selection.SelectedBuild.BuildPath;
                dialog.AutoUpgradeEnabled = true;
                dialog.FileName = dr.RelativeSourceFilename;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The prefix test ignores case, and so does the strip of a leading build root
                    // below.
                    if (!dialog.FileName.ToLower().StartsWith(dialog.InitialDirectory.ToLower()))
                    {
                        MessageBoxResult result = Utility.MsgBox.MsgBox.Show("The file selected is not a child of the root path: "
                            + dialog.InitialDirectory + "\r\nThis may cause upgrade problems since the file path is fixed.\r\n\r\nDo you want to continue?"
                            , "Continue?", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (result == MessageBoxResult.No) return;
                    }

                    // Under the root, the root is cut off by its length: root "C:\Builds\B1" and
                    // file "C:\Builds\b1\bin\a.dll" give "\bin\a.dll". Outside the root, any
                    // exact-case occurrence of the root text is removed from the full path.
                    dr.RelativeSourceFilename = dialog.FileName.ToLower().StartsWith(dialog.InitialDirectory.ToLower())
                        ? dialog.FileName.Substring(dialog.InitialDirectory.Length)
                        : dialog.FileName.Replace(dialog.InitialDirectory, "");
                    // A non-empty destination that differs from the new source, ignoring case, is
                    // replaced only if the user agrees.
                    if (dr.RelativeDestinationFilename.Length > 0 && dr.RelativeDestinationFilename.ToLower() != dr.RelativeSourceFilename.ToLower())
                    {
                        MessageBoxResult result = Utility.MsgBox.MsgBox.Show("The relative destination filename " + dr.RelativeDestinationFilename
                            + " is not the same as the new file selected: " + dr.RelativeSourceFilename + "\r\n\r\nUse the newly selected filename?"
                            , "Use New File?", MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            dr.RelativeDestinationFilename = dr.RelativeSourceFilename;
                            dr.Title = dr.RelativeDestinationFilename;
                            dr.Description = dr.RelativeDestinationFilename;
                        }
                    }
                    else if (dr.RelativeDestinationFilename.Length == 0)
                    {
                        // An empty destination simply takes the new source name, and the title and
                        // description follow it.
                        dr.RelativeDestinationFilename = dr.RelativeSourceFilename;
                        dr.Title = dr.RelativeDestinationFilename;
                        dr.Description = dr.RelativeDestinationFilename;
                    }


                    DataSetHelper.RefreshViewSource(FindResource("cvsDeploymentFile"));
                }

            }

        }

        private void btnAddDeploymentFileProfile_Click(object sender, RoutedEventArgs e)
        {
            // Adds a profile child row for the current file row, passing the fixed value 31.
            _manager.Data.DeploymentFileProfile.AddDeploymentFileProfileRow(GetCurrentRow(), 31);
        }

        /// <summary>
        /// As with permissions, the Tag holds the DataRowView of the profile row to delete.
        /// </summary>
        private void btnDeleteDeploymentFileProfile_Click(object sender, RoutedEventArgs e)
        {
            ((DataRowView)((Button)sender).Tag).Row.Delete();
        }

    }
}
