/*
 * Manages a single profile record through IProfile service calls. It keeps the profile data set
 * and lock token in _profileData, and the property hierarchy in _propertyData. Open or Create
 * fills both and then calls LaunchViewer, which picks an edit part by the user's access and binds
 * it to the first profile row in a popup viewer. Save sends the changes, merges the server's rows
 * back and stores the new lock token. Close releases a held lock. Open and Create throw while a
 * profile row is loaded, so one manager holds one document at a time.
 */
namespace BRIVOVEX.Core.Profile.Admin
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using BRIVOVEX.Core.Permission;
    using BRIVOVEX.Core.Utility;

    /// <summary>
    /// Profile Manager
    /// </summary>
    public class ProfileManager : Manager.ManagerBase, Manager.ISupportClose, Manager.ISupportCreate, Manager.ISupportData<dsdProfile>, Manager.ISupportSave, Manager.ISupportOpen, Manager.ISupportDelete
    {
        private ProfileData _profileData = new ProfileData();
        private dsdProfilePropertyHeirarchy _propertyData = null;
        private string _iconPath = "/BRIVOVEX.Core;component/Icons/Large/ProfilePortal.png";
        /// <summary>
        /// Both access flags are read once, when the manager is constructed.
        /// </summary>
        private bool _hasAdminAccess = Roles.HasAccess("SRAdmin");
        private bool _hasCustProfileAccess = Roles.HasAccess("CustomerProfileAccess");

        public ProfileManager()
            : base()
        {
            this.Viewer = new Viewer.PopupViewerLight.PopupViewerLight(this);
        }

        public override void LaunchViewer()
        {
            UserControl frmProfile = new UserControl();
            // Admins get the full part, which also edits the property hierarchy. Users with only
            // customer-profile access get the customer part.
            if (_hasAdminAccess)
            {
                frmProfile = new ppProfile();
                (frmProfile as ppProfile).ProfilePropertyData = _propertyData.ProfilePropertyHierarchy;
            }
            else if (_hasCustProfileAccess)
                frmProfile = new ppCustomerProfile();

            (frmProfile as Part.IPart).Manager = this;
            (frmProfile as Part.IPart).IsNewRow = _profileData.Data.Profile[0].RowState == System.Data.DataRowState.Added;
            frmProfile.DataContext = _profileData.Data.Profile[0];

            this.Viewer.Show(frmProfile as Part.IPart);
            this.Viewer.SetIcon(_iconPath);
        }

        #region ISupportClose Members

        public long CurrentOpenedID
        {
            // Returns 0 when nothing is loaded. Open compares this with its argument to find a
            // viewer that already shows the profile.
            get { return _profileData.Data == null || _profileData.Data.Profile.Count == 0 ? 0 : _profileData.Data.Profile[0].ProfileID; }
        }

        public override bool Close()
        {
            //to unlock at server
            if (!this.ReadOnly && _profileData.LockToken != null && _profileData.LockToken.Length > 0)
            {
                IProfile ws = WCF.Create<IProfile>();

                ws.UnlockProfile(Cache.SessionToken, _profileData.LockToken);

                //drop it on the floor
                _profileData = new ProfileData();
            }

            // Reports success whether or not an unlock happened.
            return true;
        }

        #endregion

        public void Create()
        {
            if (_profileData.Data != null && _profileData.Data.Profile.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            _profileData = new ProfileData();
            _profileData.Data = new dsdProfile();
            _propertyData = new dsdProfilePropertyHeirarchy();
            // Seeds one row with the session's first user ID and that user's first profile row's
            // ProfileID, with both timestamps set to now.
            _profileData.Data.Profile.AddProfileRow(Cache.GetSessionInfo().User[0].GetUserProfileRows()[0].ProfileID
                , 0
                , ""
                , false
                , true
                , Cache.GetSessionInfo().User[0].UserID
                , DateTime.Now
                , DateTime.Now);

            LaunchViewer();
        }

        public dsdProfile Data
        {
            get { return _profileData.Data; }
        }

        public void ShowPartByDataRow(System.Data.DataRow Row, bool IsNewRow)
        { }

        public bool Save(bool IgnoreWarnings)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                this.Viewer.IsBusy = true;

                IProfile ws = WCF.Create<IProfile>();
                ProfileData tmp;

                //save data
                tmp = ws.SaveProfile(Cache.SessionToken, this._profileData, false );

                // Merges the server's returned profile rows into the local table before the
                // property hierarchy is saved against Profile[0].ProfileID.
                DataSetMerge.MergeTables(tmp.Data.Profile, this._profileData.Data.Profile, MergeType.MergeExclusive);

                ws.SaveProfilePropertyHierarchyData(Cache.SessionToken, _profileData.Data.Profile[0].ProfileID, _propertyData);

                if (tmp.dsValidation != null)
                {
                    // On failed validation, Save returns false before AcceptChanges, so HasChanges
                    // still reports the edits.
                    if (!BRIVOVEX.Core.DataManager.ValidationDialog.CheckValidations(tmp.dsValidation))
                        return false;
                }

                _profileData.Data.AcceptChanges();
                if (_propertyData != null) _propertyData.AcceptChanges();

                // Merges again after accepting changes, and the AcceptChanges that follows leaves
                // the merged rows unchanged.
                DataSetMerge.MergeTables(tmp.Data.Profile, this._profileData.Data.Profile, MergeType.MergeExclusive);

                _profileData.dsValidation = tmp.dsValidation;
                _profileData.LockToken = tmp.LockToken;

                _profileData.Data.AcceptChanges();
                return true;
            }
            finally
            {
                this.Viewer.IsBusy = false;
                Mouse.OverrideCursor = null;
            }
        }
        public bool ReadOnly { get; set; }

        public bool HasChanges()
        {
            // Also counts unsaved edits to the property hierarchy, which is null until Create or
            // Open sets it.
            return (_profileData.Data.HasChanges() ||  (_propertyData != null && _propertyData.HasChanges()));
        }

        public void Open(bool ReadOnly, params object[] Args)
        {
            if (_profileData.Data != null && _profileData.Data.Profile.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            // Only switches ReadOnly on. Passing false keeps whatever value was set earlier.
            if (ReadOnly) this.ReadOnly = ReadOnly;

            // Loads only when the first argument is a boxed long; for example, an int ID matches
            // neither branch and nothing happens.
            if (Args.Length > 0 && Args[0] is long)
            {
                foreach (BRIVOVEX.Core.Viewer.ViewerBase viewer in BRIVOVEX.Core.Viewer.ViewerBase.RegisteredViewers)
                {
                    if (viewer.Manager is ProfileManager)
                    {
                        // If another ProfileManager's viewer already has this ID, that viewer is
                        // brought forward and nothing is loaded.
                        if (((ProfileManager)viewer.Manager).CurrentOpenedID == (long)Args[0])
                        {
                            if (viewer.Manager.Viewer != null)
                                viewer.Manager.Viewer.BringIntoView();
                            return;
                        }
                    }
                }
                IProfile ws = WCF.Create<IProfile>();

                try
                {
                    _profileData = ws.LoadProfile(Cache.SessionToken, ReadOnly, (long)Args[0]);
                    // A null Data set leads to the locked-record prompt; answering Yes reloads as
                    // read-only.
                    if (_profileData.Data == null)
                    {
                        if (Utility.MsgBox.MsgBox.Show("The record requested is currently locked for editing. Do you wish to open a read-only copy of this document?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            _profileData = ws.LoadProfile(Cache.SessionToken, true, (long)Args[0]);
                            this.ReadOnly = true;
                        }
                        else return;
                    }

                    if(_profileData.Data != null && _profileData.Data.Profile.Count > 0)
                        _propertyData = ws.GetProfilePropertyHeirarchyData(Cache.SessionToken, _profileData.Data.Profile[0].ProfileID);
                    else
                        _propertyData = new dsdProfilePropertyHeirarchy();

                    // Freshly loaded data must report no changes, so that HasChanges reflects only
                    // the user's edits.
                    _profileData.Data.AcceptChanges();
                    _propertyData.AcceptChanges();
                }
                catch (Exception ex)
                {
                    // Any load failure is shown as a message, and the viewer is not opened.
                    Utility.MsgBox.MsgBox.Show("Error: " + ex.Message);
                    return;
                }

                LaunchViewer();
            }
            else if (Args.Length == 0)
            {
                Utility.MsgBox.MsgBox.Show("Called from menu, args.length = 0, TODO: show open dialog");
            }
        }

        /// <summary>
        /// Marks profile Args[0] (a boxed long) deleted and saves it, releasing its lock. A profile
        /// locked elsewhere is left as it is.
        /// </summary>
        public void Delete(params object[] Args)
        {
            IProfile ws = WCF.Create<IProfile>();
            // Loads as editable, which is the path that takes the record's lock.
            ProfileData profile = ws.LoadProfile(Cache.SessionToken, false, (long)Args[0]);
            if (profile.Data == null || profile.Data.Profile.Count == 0)
                return;

            profile.Data.Profile[0].IsDeleted = true;
            // True here, unlike in Save; the third argument is the only difference from a normal
            // save.
            ws.SaveProfile(Cache.SessionToken, profile, true);
        }
    }
}
