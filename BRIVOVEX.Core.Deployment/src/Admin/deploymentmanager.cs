/*
 * Drives the editing lifecycle of a single deployment document held in a DeploymentData3 object.
 * Create, Open and Copy fill that object with new rows, a service load, or a load marked for
 * re-insert. LaunchViewer then shows the ppDeployment editor in a PopupViewerLight, and Create and
 * Open run client validation first. Save sends the data to the IDeployment3 service, merges the
 * returned validation and data back, and keeps the returned lock token, which Close uses to
 * unlock. Create and Open refuse to run while a deployment is already loaded, so each instance
 * holds at most one.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.Viewer.PopupViewerLight;
using Application=System.Windows.Application;
using MessageBox=System.Windows.MessageBox;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Deployment Manager class. Inherits from ManagerBase and is the primary deployment class.
    /// </summary>
    public class DeploymentManager : ManagerBase, ISupportClose, ISupportCreate, ISupportData<dsdDeployment3>, ISupportSave, ISupportOpen, ISupportDelete, ISupportToolbar
    {
        #region Private Fields
        /// <summary>
        /// Created on first use through Val.
        /// </summary>
        DeploymentValidationClient3 _val;
        /// <summary>
        /// Holds the data, validation set and lock token of the current deployment; replaced as a
        /// whole by Create, Copy, Open and an unlocking Close.
        /// </summary>
        DeploymentData3 _deploymentData = new DeploymentData3();
        #endregion

        public DeploymentManager()
        {
            Viewer = new PopupViewerLight(this);
        }

        /// <summary>
        /// Expects at least one Deployment row and always edits the first. The part is treated as
        /// new while that row is still in Added state, as it is after Create or Copy.
        /// </summary>
        public override void LaunchViewer()
        {
            //1. Assign the loaded in validation information to the viewer.
            Viewer.SetValidationData(_deploymentData.dsValidation, true);

            //2. Create and show the add/edit window.
            ppDeployment part = new ppDeployment();
            part.Manager = this;
            part.IsNewRow = _deploymentData.Data.Deployment[0].RowState == DataRowState.Added;
            part.DataContext = _deploymentData.Data.Deployment[0];
            Viewer.Show(part);
        }
        /// <summary>
        /// Returns -1 when nothing is loaded or the first deployment row is still Added, so Open's
        /// search for an already open deployment never matches an unsaved or copied document.
        /// </summary>
        public long CurrentOpenedID
        {
            get
            {
                if (_deploymentData.Data == null) return -1;
                if (_deploymentData.Data.Deployment.Count == 0) return -1;
                if (_deploymentData.Data.Deployment[0].RowState == DataRowState.Added) return -1;
                return _deploymentData.Data.Deployment[0].DeploymentID;
            }
        }
        /// <summary>
        /// Unlocks and discards the loaded data only when the document is editable and holds a
        /// non-empty lock token; otherwise the data is kept. Always reports true.
        /// </summary>
        public override bool Close()
        {
            //4 Reset the current deployment.
            if (!ReadOnly && _deploymentData.LockToken != null && _deploymentData.LockToken.Length > 0)
            {
                var client = WCF.Create<IDeployment3>();
                client.Unlock(Cache.SessionToken, _deploymentData.LockToken);
                _deploymentData = new DeploymentData3();
            }
            ClearValidationEvents();
            return true;
        }
        #region ISupportCreate
        public void Create()
        {
            // Throws when any Deployment row is already loaded, so Close must come first.
            if (_deploymentData.Data != null && _deploymentData.Data.Deployment.Rows.Count > 0) throw new ApplicationException("You must close the current document prior to creating a new one.");

            _deploymentData = new DeploymentData3();

            //0. Init new dataset.
            _deploymentData.Data = new dsdDeployment3();

            //1. Create a new entries.
            _deploymentData.Data.Deployment.AddDeploymentRow(5, "Deployment Default Name", "Deployment Default Description",
                                                      false, "", "1.0.0.0",
                                                        DateTime.Today, DateTime.Now, 
                                                            Cache.GetSessionInfo().User[0].Username, DateTime.Now, Cache.GetSessionInfo().User[0].Username,false,"","",false,"");
            //8. Launch the viewer.
            InitValidationEvents();
            // Validation must run before this because LaunchViewer passes
            // _deploymentData.dsValidation to the viewer.
            LaunchViewer();
        }
        #endregion
        public dsdDeployment3 Data
        {
            get
            {
                return _deploymentData.Data;
            }
        }
        /// <summary>
        /// Chooses the editor part by the row's typed class: file, profile, property and script
        /// rows each get their own control in an OK/Cancel dialog, and a row of any other type
        /// shows nothing.
        /// </summary>
        public void ShowPartByDataRow(DataRow Row,bool IsNewRow)
        {
            if (Row is dsdDeployment3.DeploymentFileRow)
            {
                ccDeploymentFile part = new ccDeploymentFile();
                part.Manager = this;
                part.IsNewRow = IsNewRow;
                part.DataContext = Row;
                Viewer.ShowPart(part, MessageBoxButton.OKCancel);
            }
            if (Row is dsdDeployment3.DeploymentProfileRow)
            {
                ccDeploymentProfile part = new ccDeploymentProfile();
                part.Manager = this;
                part.IsNewRow = IsNewRow;
                part.DataContext = Row;
                Viewer.ShowPart(part, MessageBoxButton.OKCancel);
            }
            if (Row is dsdDeployment3.DeploymentPropertyRow)
            {
                ccDeploymentProperty part = new ccDeploymentProperty();
                part.Manager = this;
                part.IsNewRow = IsNewRow;
                part.DataContext = Row;
                Viewer.ShowPart(part, MessageBoxButton.OKCancel);
            }
            if (Row is dsdDeployment3.DeploymentScriptRow)
            {
                ccDeploymentScript part = new ccDeploymentScript();
                part.Manager = this;
                part.IsNewRow = IsNewRow;
                part.DataContext = Row;
                Viewer.ShowPart(part, MessageBoxButton.OKCancel);
            }
        }

        #region ISupportCopy
        /// <summary>
        /// Args[0] must be a boxed long deployment ID. The source is loaded with the flag Open
        /// passes as ReadOnly set to true, then renamed, made inactive and stamped with the current
        /// user and time. For example, "Release" becomes "Release - Copy". Any exception is caught
        /// and shown in a message box without launching the viewer.
        /// </summary>
        public void Copy(params object[] Args)
        {
            try
            {
                //1. Load in the old deployment.
                var client = WCF.Create<IDeployment3>();
                DeploymentData3 oldDeployment = client.Load(Cache.SessionToken, true, (long)Args[0]);

                //2. Assign the deployment.
                _deploymentData = new DeploymentData3();
                _deploymentData.Data = oldDeployment.Data;
                // An empty validation set is used because Copy does not call InitValidationEvents
                // before launching the viewer.
                _deploymentData.dsValidation = new dsdValidation();

                //3. Update for the current user and date.
                dsdDeployment3.DeploymentRow deployment = _deploymentData.Data.Deployment[0];
                deployment.IsActive = false;
                deployment.Name += " - Copy";
                deployment.Description += " - Copy";
                deployment.CreatedBy = deployment.ModifiedBy = Cache.GetSessionInfo().User[0].Username;
                deployment.CreatedOn = deployment.ModifiedOn = DateTime.Now;

                //Clear the currentbuild info
                deployment.SetCurrentBuildNull();
                    
                //Reset the release date to current.
                deployment.ReleaseDate = DateTime.Now;

                //Setup defaults for file info.
                foreach (var deploymentFile in deployment.GetDeploymentFileRows())
                {
                    // File facts tied to the source are blanked so the copy starts without a
                    // version, checksum or size, and with both file dates reset to a fixed early
                    // date.
                    deploymentFile.FileChecksum = "";
                    deploymentFile.FileCreatedOn = new DateTime(1753,1,1,0,0,1);
                    deploymentFile.FileLength = 0;
                    deploymentFile.FileVersion = "";
                    deploymentFile.FileUpdatedOn = new DateTime(1753, 1, 1, 0, 0, 1);
                }

                //6. Accept all changes.
                _deploymentData.Data.AcceptChanges();

                //7. Set all data to new and missing ids (if existing).
                foreach (DataTable dtable in _deploymentData.Data.Tables)
                {
                    // AcceptChanges must come first because DataRow.SetAdded only accepts
                    // Unchanged rows. Marking every row of every table Added then makes the next
                    // Save treat the whole copy as new data.
                    foreach (DataRow row in dtable.Rows)
                        row.SetAdded();
                }

                //8. Launch the viewer.
                LaunchViewer();
            }
            catch (Exception x)
            {
                MsgBox.Show("Error: " + x.Message);
            }
        }
        #endregion

        #region ISupportSave
        /// <summary>
        /// Returns false without calling the service when read-only. It also returns false when the
        /// service reports validation errors; the errors are then pushed onto the local rows for
        /// display and the local changes stay pending.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            if (this.ReadOnly)
            {
                MsgBox.Show("This Deployment is in \"Read Only\" mode and can NOT be saved.", "Unable to Save",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            //2. Save.
            var client = WCF.Create<IDeployment3>();
            DeploymentData3 deploymentData = client.Save(Cache.SessionToken, _deploymentData, false);

            //3. Update the validation, for updated items. Do not clear and re-set validation, because the refresh to the pageinfo would be re-set also.
            DataSetMerge.MergeTables(deploymentData.dsValidation.Validation, _deploymentData.dsValidation.Validation, MergeType.Replace);
            // Runs on every save attempt that reaches the service, before the error check.
            Helpers3.ClearCache();

            //4. Assign as a result.
            if (deploymentData.dsValidation.HasValidationErrors())
            {
                _deploymentData.dsValidation.SetRowErrors(_deploymentData.Data, true);
                Viewer.RefreshAllPartViewSources();
                Viewer.ShowValidationWindow();
                return false;
            }
            else
            {
                //5. accept changes so the row is marked Unchanged
                _deploymentData.Data.AcceptChanges();
                //6. Save viewsource positions.
                Viewer.SaveViewSourcePositions();
                
                //7. Merges data and preserves changes made in current window.
                DataSetMerge.MergeDataSet(deploymentData.Data, _deploymentData.Data);
                
                //8. Restore order viewsource position.
                Viewer.RestoreViewSourcePositions();
                
                //9. Store the lock token.
                _deploymentData.LockToken = deploymentData.LockToken;

                //10. Show the validation window.  
                if (deploymentData.dsValidation.Validation.Rows.Count == 0)
                    Viewer.MinimizeValidationWindow();
                else
                    Viewer.ShowValidationWindow();

                //11. Accept all changes.
                _deploymentData.Data.AcceptChanges();
            }

            // On success the data was accepted before the merge and again after it, so rows
            // touched by the merge end up Unchanged and HasChanges reports false.
            return true;
        }
        #endregion

        /// <summary>
        /// Set only by Open when asked for read-only; Save refuses and Close skips unlocking while
        /// it is true.
        /// </summary>
        public bool ReadOnly { get; set; }

        #region ISupportValidation
        public DeploymentValidationClient3 Val
        {
            get
            {
                if (_val == null)
                    _val = new DeploymentValidationClient3();
                return _val;
            }
        }
        #endregion

        /// <summary>
        /// FileScan, MissingFiles and DeployFiles all require this to be false before they run.
        /// </summary>
        public bool HasChanges()
        {
            return _deploymentData.Data.HasChanges();
        }

        /// <summary>
        /// After a Yes, blanks the version, checksum and length and resets the created date on
        /// every file row, leaving the edits pending until Save. Unlike Copy, the update date is
        /// not touched. The override cursor is cleared whichever answer is given.
        /// </summary>
        public void ClearVersions()
        {
            MessageBoxResult result = MsgBox.Show("Clear all file versions and checksums?", "Clear File Versions and Checksums", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DateTime minDate = new DateTime(1753, 1, 1);
                foreach (dsdDeployment3.DeploymentFileRow fileRow in _deploymentData.Data.DeploymentFile.Rows)
                {
                    fileRow.FileVersion = "";
                    fileRow.FileChecksum = "";
                    fileRow.FileLength = 0;
                    fileRow.FileCreatedOn = minDate;
                }
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Refuses to run with unsaved changes because the search works from _deploymentData as
        /// loaded. The dialog opens only when SearchMissingFiles returns true.
        /// </summary>
        public void MissingFiles()
        {
            if (_deploymentData.Data.HasChanges())
            {
                MsgBox.Show("Changes to the deployment have been made. Please save before searching for missing files.");
            }
            else
            {
                MissingFiles missingFiles = new MissingFiles(_deploymentData);
                if (missingFiles.SearchMissingFiles())
                    missingFiles.ShowDialog();
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Same guard as MissingFiles, but the legacy dialog is shown regardless of the search
        /// result.
        /// </summary>
        public void MissingFilesLegacy()
        {
            if (_deploymentData.Data.HasChanges())
            {
                MsgBox.Show("Changes to the deployment have been made. Please save before searching for missing files.");
            }
            else
            {
                MissingFilesLegacy missingFiles = new MissingFilesLegacy(_deploymentData);
                missingFiles.SearchMissingFiles();
                missingFiles.ShowDialog();
            }
        }

        #region ISupportOpen
        /// <summary>
        /// Args[0] must be a boxed long ID; a non-empty Args of any other type does nothing. The
        /// parameter shadows the property, hence this.ReadOnly, and the property is only ever
        /// raised here, never cleared.
        /// </summary>
        public void Open(bool ReadOnly, params object[] Args)
        {
            if (_deploymentData.Data != null && _deploymentData.Data.Deployment.Rows.Count > 0) throw new ApplicationException("You must close the current document prior to creating a new one.");
            if (ReadOnly) this.ReadOnly = ReadOnly;

            if (Args.Length > 0 && Args[0] is long)
            {
                //1. Bring an already opened deployment into view.
                foreach (ViewerBase viewer in ViewerBase.RegisteredViewers)
                {
                    // If a registered viewer's deployment manager already shows this saved ID,
                    // that viewer is brought forward and nothing is loaded. This relies on
                    // CurrentOpenedID being -1 for unsaved documents.
                    if (viewer.Manager is DeploymentManager && ((DeploymentManager)viewer.Manager).CurrentOpenedID == (long)Args[0])
                    {
                        if (viewer.Manager.Viewer != null)
                            viewer.Manager.Viewer.BringIntoView();
                        return;
                    }
                }

                //2. Load the deployment.
                var client = WCF.Create<IDeployment3>();
                try
                {
                    // On a load failure the error is shown and the method returns before any
                    // validation or viewer.
                    _deploymentData = client.Load(Cache.SessionToken, ReadOnly, (long)Args[0]);
                }
                catch (Exception x)
                {
                    MsgBox.Show("Error: " + x.Message);
                    return;
                }

                //3. Launch the viewer.
                InitValidationEvents();
                LaunchViewer();
            }
            else if (Args.Length == 0)
            {
                MsgBox.Show("Called from menu, args.length = 0, TODO: show open dialog");
            }
        }
        #endregion

        #region ISupportDelete
        /// <summary>
        /// Asks the service to delete the deployment with ID Args[0], which must be a boxed long,
        /// and reports from the reply. Validation rows are shown as errors, and success is
        /// announced only when there are none and the reply holds no deployment rows.
        /// </summary>
        public void Delete(params object[] Args)
        {
            var client = WCF.Create<IDeployment3>();
            DeploymentData3 deploymentData = client.Delete(Cache.SessionToken, (long)Args[0]);

            if (deploymentData.dsValidation.Validation.Count > 0)
            {
                string message = "";
                foreach (dsdValidation.ValidationRow validationRow in deploymentData.dsValidation.Validation)
                {
                    // Puts a blank line before every description except the first; for
                    // descriptions A and B the message is A, two line breaks, then B.
                    if (deploymentData.dsValidation.Validation.Rows.IndexOf(validationRow) > 0)
                        message += "\r\n\r\n";
                    message += validationRow.Description;
                }
                MsgBox.Show(message, "Delete Deployment Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            if (deploymentData.dsValidation.Validation.Count == 0 && deploymentData.Data.Deployment.Count == 0)
                MsgBox.Show("Selected Deployment has been deleted.", "Deployment Deleted", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        #endregion

        #region ISupportToolbar
        /// <summary>
        /// The same ToolBarItem instances appear in both the Tools menu, with five items, and the
        /// Standard toolbar, with three. Their Name strings are what ToolbarItemClicked switches
        /// on, so the two must match.
        /// </summary>
        public ToolBarInfo[] GetToolbarInfo()
        {
            ToolBarInfo mainMenu = new ToolBarInfo("MainMenu");
            ToolBarItem tools = new ToolBarItem("Tools", "Tools", "", "", "");

            ToolBarItem fileScan = new ToolBarItem("FileScan", "File Scan", "Scan all files for differences.", "", "/BRIVOVEX.Core;component/Icons/Small/Link.png");
            tools.ToolBarItems.Add(fileScan);
            ToolBarItem copyFrom = new ToolBarItem("CopyFrom", "Copy From Deployment", "Copy all files from another deployment.", "", "/BRIVOVEX.Core;component/Icons/Small/Link.png");
            tools.ToolBarItems.Add(copyFrom);
            ToolBarItem findReplace = new ToolBarItem("FindReplace", "Find and Replace", "Find and replace text within this deployment.", "", "/BRIVOVEX.Core;component/Icons/Small/Link.png");
            tools.ToolBarItems.Add(findReplace);
            ToolBarItem clearVersions = new ToolBarItem("ClearVersions", "Clear File Info", "Clear Files Versions and Checksums.", "", "/BRIVOVEX.Core;component/Icons/Large/SymbolDelete.png");
            tools.ToolBarItems.Add(clearVersions);
            ToolBarItem missingFiles = new ToolBarItem("MissingFiles", "Missing Files", "Scan for missing deployment files.", "", "/BRIVOVEX.Core;component/Icons/Small/Search.png");
            tools.ToolBarItems.Add(missingFiles);
            mainMenu.ToolBarItems.Add(tools);

            ToolBarInfo standard = new ToolBarInfo("Standard");
            standard.ToolBarItems.Add(fileScan);
            standard.ToolBarItems.Add(clearVersions);
            standard.ToolBarItems.Add(missingFiles);

            return new ToolBarInfo[] { mainMenu, standard };
        }

        /// <summary>
        /// Hands the saved dataset to the scan dialog, which is why pending changes block it.
        /// </summary>
        public void FileScan()
        {
            if (HasChanges())
            {
                MsgBox.Show("You must first save before scanning for changes");
            }
            else
            {
                FileScan fileScan = new FileScan();
                fileScan.DeploymentData = Data;
                fileScan.ShowDialog();
            }
        }

        /// <summary>
        /// Requires saved data. Reads the first BuildDefinitionName and DBName properties of the
        /// first deployment row. DBName is uppercased, so dev01 becomes DEV01, and a missing one
        /// becomes an empty string. Without BuildDefinitionName the user is told and nothing is
        /// deployed.
        /// </summary>
        public void DeployFiles()
        {
            if (HasChanges())
            {
                MsgBox.Show("You must first save before scanning for changes");
            }
            else
            {
                dsdDeployment3.DeploymentRow deployment = _deploymentData.Data.Deployment[0];
                string buildDefinitionName = deployment.GetDeploymentPropertyRows()
                    .Where(x => x.PropertyName == "BuildDefinitionName")
                    .Select(x => x.PropertyValue)
                    .FirstOrDefault();
                string dbName = deployment.GetDeploymentPropertyRows()
                    .Where(x => x.PropertyName == "DBName")
                    .Select(x => x.PropertyValue)
                    .FirstOrDefault();
                dbName = dbName == null ? "" : dbName.ToUpper();

                if (buildDefinitionName == null)
                {
                    MsgBox.Show("You must specify a BuildDefinitionName property for this deployment.", "Missing Deployment Property",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Mouse.OverrideCursor = null;
                }
                else
                {
                    BuildSelection buildSelection = new BuildSelection();
                    buildSelection.BuildDefinitionName = buildDefinitionName;
                    // ShowDialog returns a nullable bool, so both false and null count as a
                    // cancel.
                    if (buildSelection.ShowDialog() != true)
                    {
                        Mouse.OverrideCursor = null;
                    }
                    else
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        var client = WCF.Create<IDeployment3>();
                        // A null or empty string back from the service means the build was queued;
                        // anything else is error text shown to the user.
                        string error = client.DeployCode(Cache.SessionToken, dbName, buildSelection.SelectedBuild.BuildId);
                        Mouse.OverrideCursor = null;

                        if (string.IsNullOrEmpty(error))
                            MsgBox.Show("The deployment for directory " + buildSelection.SelectedBuild.BuildPath + " has been queued and will be deployed shortly.",
                                "Deployment Is Queued", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        else
                            MsgBox.Show(error, "Error Deploying Files", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        public void CopyFrom()
        {
            // Passes this manager to the dialog and clears the override cursor once the dialog
            // closes.
            CopyFrom copyFrom = new CopyFrom();
            copyFrom.Manager = this;
            copyFrom.ShowDialog();
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Dispatches by ToolBarItem.Name; names not listed are ignored.
        /// </summary>
        public void ToolbarItemClicked(ToolBarItem Item)
        {
            switch (Item.Name)
            {
                case "FileScan":
                    this.FileScan();
                    break;
                case "CopyFrom":
                    this.CopyFrom();
                    break;
                case "FindReplace":
                    break;
                case "ClearVersions":
                    ClearVersions();
                    break;
                case "MissingFiles":
                    this.MissingFiles();
                    break;
            }
        }
        #endregion

        internal void ClearValidationEvents()
        {
        }

        /// <summary>
        /// Replaces the validation set with a fresh client-side run over the current data with
        /// isServer false, which also clears and reapplies row errors. Create and Open call this
        /// before LaunchViewer.
        /// </summary>
        internal void InitValidationEvents()
        {
            ClearValidationEvents();
            _deploymentData.dsValidation = Val.Validate(_deploymentData.Data, false);
        }

        public void PromoteFiles(long ServerSpecID)
        {
        }
    }
}
