/*
 * Edits one release document at a time, loaded from or saved to the IRelease service, and shows it
 * in a popup viewer. The instance keeps its current document in _releaseData. Create, Copy and
 * Open fill it and then call LaunchViewer, Save sends it back and keeps the returned lock token
 * and findings, and Close unlocks and empties it. Create and Open refuse to run while a release
 * row is still held. DeployFiles and ClearVersions act on each deployment linked to the release,
 * through the IDeployment3 service.
 */
using BRIVOVEX.Core;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Validations;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Diagnostics;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public class ReleaseManager : ManagerBase, ISupportClose, ISupportCreate, ISupportData<dsdRelease>, ISupportSave, ISupportOpen
    {
        /// <summary>
        /// Current document, made of the dataset, the validation findings and the lock token.
        /// Create, Copy, Open and Close-after-unlock replace it as a whole, while Save updates its
        /// lock token and findings in place.
        /// </summary>
        private ReleaseData _releaseData = new ReleaseData();
        private ValidationHelper _valHelper = new ValidationHelper();

        public ReleaseManager() : base() 
        {
            // The viewer is created here, so the null check in ConvertAndSetViewerValidations
            // passes for every instance built through this constructor.
            this.Viewer = new BRIVOVEX.Core.Viewer.PopupViewerLight.PopupViewerLight(this);
        }

        public string LastBuildPath { get; set; }

        public override void LaunchViewer()
        {
            var ppR = new ppRelease();
            ppR.Manager = this;
            // Rows built by Create or Copy are still in the Added state, so the form opens as new,
            // while rows returned by Load open as existing. The form is bound to the first Release
            // row, so one must exist.
            ppR.IsNewRow = (_releaseData.Data.Release[0].RowState == DataRowState.Added);
            ppR.DataContext = _releaseData.Data.Release[0];

            //Set Viewer
            ConvertAndSetViewerValidations();
            // Validations are pushed to the viewer just before it is shown, so the form opens with
            // the findings the document already holds.
            this.Viewer.Show(ppR);
        }

        public string CurrentOpenedKey
        {
            get
            {
                // With nothing loaded or no release row, this returns an empty string, so Open's
                // search over registered viewers never matches an empty manager against a
                // non-empty key.
                if (_releaseData.Data == null)
                    return "";
                else if (_releaseData.Data.Release.Count == 0)
                    return "";
                else
                    return _releaseData.Data.Release[0].ReleaseKey;
            }
        }

        public override bool Close()
        {
            if (!this.ReadOnly)
            {
                // Unlocking happens only for editable managers holding a non-empty lock token;
                // otherwise _releaseData is kept as it is.
                if (_releaseData.LockToken != null && _releaseData.LockToken.Length > 0)
                {
                    IRelease R = WCF.Create<IRelease>();
                    R.Unlock(Cache.SessionToken, _releaseData.LockToken);
                    // After unlocking, the instance holds an empty ReleaseData, so a later Create
                    // or Open passes its guard.
                    _releaseData = new ReleaseData();
                }
            }
            this.ClearValidationEvents();
            return true;
        }

        #region ISupportCreate Members

        public void Create()
        {
            // Any Release row still held, new or loaded, blocks creation until the document is
            // replaced.
            if (_releaseData.Data != null && _releaseData.Data.Release.Rows.Count > 0)
            {
                throw new ApplicationException("You must close the current document prior to creating a new one.");
            }
            _releaseData = new ReleaseData();
            _releaseData.Data = new dsdRelease();
            // A blank release row with empty key and name is added next. Its Added state makes
            // LaunchViewer open the form as new, and its empty key is what ReleaseValidationClient
            // reports as ReleaseKey_Required.
            _releaseData.Validation = new ValidationCollection();

            //Add default datarows
            _releaseData.Data.Release.AddReleaseRow("", "", false, false);
         
            //Launch Viewer
            LaunchViewer();            
        }

        #endregion

        #region ISupportData<dsdRelease> Members

        public dsdRelease Data
        {
            get { return _releaseData.Data; }
        }

        #endregion

        #region ISupportShow Members

        public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
        {
        }

        #endregion

        #region ISupportCopy Members

        public void Copy(params object[] Args)
        {
            try
            {
                IRelease R = WCF.Create<IRelease>();
                // Args[0] is the key of the release to copy, and it is loaded with ReadOnly set to
                // true.
                ReleaseData Data = R.Load(Cache.SessionToken, true, (string)Args[0]);

                //Clear Current Data
                _releaseData = new ReleaseData();
                _releaseData.Data = new dsdRelease();
                _releaseData.Validation = new ValidationCollection();

                // The copy gets a derived key and name: key R1 and name Main become R1_COPY and
                // Main - COPY. Every child row below is attached to this new Added row, so the
                // whole copy saves as new.
                var rowRel = _releaseData.Data.Release.AddReleaseRow(Data.Data.Release[0].ReleaseKey + "_COPY", Data.Data.Release[0].Name + " - COPY", false, false);
                
                foreach (var Row in Data.Data.Release[0].GetReleaseLookupRows())
                    _releaseData.Data.ReleaseLookup.AddReleaseLookupRow(rowRel, Row.LookupName, Row.LookupValue);

                foreach (var Row in Data.Data.Release[0].GetReleasePermissionRows())
                    _releaseData.Data.ReleasePermission.AddReleasePermissionRow(rowRel, Row.PermissionKey);

                // Deployment links are renumbered in their original push order, since each new
                // PushOrder is the current link count plus one: source orders 5, 10 and 20 become
                // 1, 2 and 3.
                foreach (var Row in Data.Data.Release[0].GetReleaseDeploymentLinkRows().OrderBy(o => o.PushOrder))
                    _releaseData.Data.ReleaseDeploymentLink.AddReleaseDeploymentLinkRow(rowRel, Row.DeploymentID, 
                        _releaseData.Data.ReleaseDeploymentLink.Count() + 1);

                // Module links are copied in ModuleKey order.
                foreach (var Row in Data.Data.Release[0].GetReleaseModuleLinkRows().OrderBy(o => o.ModuleKey))
                    _releaseData.Data.ReleaseModuleLink.AddReleaseModuleLinkRow(Row.ModuleKey, rowRel);

                LaunchViewer();
            }
            catch (Exception ex)
            {
                // Any failure is shown as a message, and no viewer is launched.
                MsgBox.Show("Error: " + ex.Message);
            }
        }
        #endregion

        #region ISupportSave Members

        public bool Save(bool IgnoreWarnings)
        {
            // Read-only documents are refused before any service call is made.
            if(ReadOnly)
            {
                MsgBox.Show("This Release is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            IRelease R = WCF.Create<IRelease>();
            // The lock token and the server's findings are taken from the result, and the local
            // rows are then marked unchanged unless the findings hold an error.
            ReleaseData Result = R.Save(Cache.SessionToken, _releaseData, false);

            //Clear Cache
            BRIVOVEX.Core.Deployment.Helpers3.ClearCache();

            //Set LockToken
            this._releaseData.LockToken = Result.LockToken;
            _releaseData.Validation = Result.Validation;
            // On errors the edits stay pending, so they can be corrected and saved again.
            if (_releaseData.Validation.ValidationItems.Any(x => x.ValidationLevel == ValidationType.Error))
            {
                ConvertAndSetViewerValidations();
                return false;
            }
            // AcceptChanges marks all rows unchanged, so HasChanges turns false and DeployFiles is
            // allowed. Only Error-level findings block this step; warnings alone still let the
            // save succeed.
            _releaseData.Data.AcceptChanges();

            // Findings are shown in the viewer on both paths, so warnings appear even after a
            // successful save.
            ConvertAndSetViewerValidations();
            return true;
        }

        #endregion

        #region ISupportReadOnly Members

        public bool ReadOnly { get; set; }

        #endregion

        #region ManagerBase Members

        public bool HasChanges()
        {
            // Covers added, changed and deleted rows in every table of the dataset, including the
            // link tables.
            return _releaseData.Data.HasChanges();
        }

        #endregion

        #region ISupportOpen Members

        public void Open(bool ReadOnly, params object[] Args)
        {
            if (_releaseData.Data != null && _releaseData.Data.Release.Rows.Count > 0)
            {
                throw new ApplicationException("You must close the current document prior to creating a new one.");
            }

            // Only a true argument sets the property; a false one leaves any earlier ReadOnly
            // value in place.
            if (ReadOnly)
                this.ReadOnly = ReadOnly;

            // Only a string key loads anything. A non-string first argument does nothing, and an
            // empty argument list only shows a message.
            if (Args.Length > 0 && Args[0] is string)
            {
                //Set Release Key
                foreach (ViewerBase Avr in ViewerBase.RegisteredViewers)
                {
                    // If another ReleaseManager already shows this key, that viewer is brought
                    // forward and this instance stays empty, so one release is not opened twice.
                    if (Avr.Manager is ReleaseManager)
                    {
                        if(((ReleaseManager)Avr.Manager).CurrentOpenedKey == Args[0].ToString())
                        {
                            Avr.Manager.Viewer?.BringIntoView();
                            return;
                        }
                    }
                }

                IRelease R = WCF.Create<IRelease>();

                try
                {
                    // The release is loaded in the requested mode. An empty findings collection is
                    // supplied when none is returned, because Save and the viewer both read it.
                    _releaseData = R.Load(Cache.SessionToken, ReadOnly, (string)Args[0]);
                    if (_releaseData.Validation == null) _releaseData.Validation = new ValidationCollection();
                }
                catch (Exception ex)
                {
                    MsgBox.Show("Error: " + ex.Message);
                    // When the load fails, nothing is launched and _releaseData keeps its previous
                    // value.
                    return;
                }

                //Launch Viewer
                LaunchViewer();
            }
            else
            {
                if (Args.Length == 0)
                    MsgBox.Show("Called from menu, args.length = 0, TODO: show open dialog");
            }
        }

        #endregion

        public void Deactivate(params object[] Args)
        {
            IRelease R = WCF.Create<IRelease>();
            // Args[0] must be the release key as a string. The call goes straight to the service
            // and leaves the local document untouched.
            R.Deactivate(Cache.SessionToken, (string)Args[0]);
        }

        public void DeployFiles()
        {
            // Unsaved edits block deploying; a successful Save clears them through AcceptChanges.
            if (HasChanges())
            {
                MsgBox.Show("You must first save before you deploy");
                return;
            }

            IDeployment3 D = WCF.Create<IDeployment3>();

            //Loop Deployments
            foreach (var relRow in _releaseData.Data.ReleaseDeploymentLink)
            {
                // Each linked deployment is loaded read-only, in link table order rather than by
                // PushOrder.
                DeploymentData3 DD = D.Load(Cache.SessionToken, true, relRow.DeploymentID);
                var depRow = DD.Data.Deployment[0];

                // FirstOrDefault yields null when the property row is missing.
                var sBuildDefinitionName = depRow.GetDeploymentPropertyRows().Where(x => x.PropertyName == "BuildDefinitionName").Select(x => x.PropertyValue).FirstOrDefault();
                var sDBName = depRow.GetDeploymentPropertyRows().Where(x => x.PropertyName == "DBName").Select(x => x.PropertyValue).FirstOrDefault();

                //Skip if deployment is NOT active
                if (!depRow.IsActive || depRow.ReleaseDate > DateTime.Now)
                {
                    // Inactive deployments, and those whose ReleaseDate is still in the future,
                    // are passed over without a dialog.
                    continue;
                }


                // A DBName of main becomes MAIN, and a missing one becomes an empty string.
                sDBName = sDBName == null ? "" : sDBName.ToUpper();

                if (sBuildDefinitionName == null)
                {
                    MsgBox.Show("You must specify a BuildDefinitionName property for this deployment.", "Missing Deployment Property", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Mouse.OverrideCursor = null;
                    // A missing BuildDefinitionName ends the whole run, so deployments after this
                    // one are not processed.
                    return;
                }

                //Build Selection
                BuildSelection BS = new BuildSelection();
                BS.BuildDefinitionName = sBuildDefinitionName;

                // Cancelling the build picker skips only this deployment and moves on to the next.
                if (BS.ShowDialog() != true)
                {
                    // useful to avoid conversation between code that does not support your thread model - otherwise based on your model this could otherwise be done before accessing the control 
                    Mouse.OverrideCursor = null;
                    continue;
                }

                //Get Build Result
                BuildInfo bi = BS.SelectedBuild;

                // The chosen build's ID is sent together with the uppercased database name.
                string Result = D.DeployCode(Cache.SessionToken, sDBName, bi.BuildId);

                // useful to avoid conversation between code that does not support your thread model - otherwise based on your model this could otherwise be done before accessing the control 
                Mouse.OverrideCursor = null;

                Debug.Print(Result);

                if (string.IsNullOrEmpty(Result))
                    MsgBox.Show(
                        "The deployment for directory " + bi.BuildPath + " has been queued and will be deployed shortly.",
                                        "Deployment Is Queued",
                                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                else
                    MsgBox.Show(Result, "Error Deploying Code", MessageBoxButton.OK, MessageBoxImage.Error);

            }

        }

        public void ClearVersions()
        {
            var R = MsgBox.Show("Clear all file versions and checksums for all Deployments?", "Clear File Versions and Checksums",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (R == MessageBoxResult.Yes)
            {
                // Created-on dates are reset to this fixed date.
                DateTime dtNull = new DateTime(1753, 1, 1);
                IDeployment3 D = WCF.Create<IDeployment3>();
                Mouse.OverrideCursor = Cursors.Wait;

                //Loop Deployments
                foreach (var relRow in _releaseData.Data.ReleaseDeploymentLink)
                {
                    // Each linked deployment is loaded, its file rows are blanked, and it is saved
                    // back with UnlockAfterSave set to true; the returned data is not used.
                    DeploymentData3 DD = D.Load(Cache.SessionToken, true, relRow.DeploymentID);
                    var depRow = DD.Data.Deployment[0];

                    //Loop Files
                    foreach (var fileRow in depRow.GetDeploymentFileRows())
                    {
                        fileRow.FileVersion = "";
                        fileRow.FileChecksum = "";
                        fileRow.FileLength = 0;
                        fileRow.FileCreatedOn = dtNull;
                    }

                    D.Save(Cache.SessionToken, DD, true);
                }
                Mouse.OverrideCursor = null;            
            }
        }

        #region Validations

        internal void ClearValidationEvents()
        {
            if (_releaseData == null || _releaseData.Data == null)
                return;
        }

        private void ConvertAndSetViewerValidations()
        {
            if (this.Viewer != null)
            {
                //Get All Validation Data
                dsdValidation ValidationData = new dsdValidation();
                // The dataset and findings are combined into row-level validation data under the
                // BRIVOVEX and Release names, then passed to the viewer.
                ValidationData = _valHelper.FormatValidations(_releaseData.Data, _releaseData.Validation,
                    "BRIVOVEX",
                    "Release", "");

                //Set Viewer Data
                this.Viewer.SetValidationData(ValidationData, true);
            }
        }

        #endregion
    }
}
