using System;
using System.Data;
using System.Windows;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.User.Admin
{
    /// <summary>
    /// Editor manager for one user: loads it by user ID through IUser (a user locked by someone else
    /// may be opened as a read-only copy), shows ppUser and, from it, the profile parts; saves it and
    /// releases its server lock. New users are created in the profile of the dashboard's grid.
    /// </summary>
    public class UserManager : ManagerBase, ISupportClose, ISupportCreate, ISupportSave, ISupportOpen, ISupportData<dsdUser>
    {
        private UserData _userData = new UserData();

        public UserManager()
        {
        }

        /// <summary>
        /// The profile a user made by Create belongs to (none when the grid lists every profile).
        /// </summary>
        public long? GridProfileID { get; set; }

        public dsdUser Data
        {
            get { return _userData.Data; }
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            ppUser part = new ppUser();
            part.Manager = this;
            part.IsNewRow = _userData.Data.User[0].RowState == DataRowState.Added;
            part.DataContext = _userData.Data.User[0];
            Viewer.Show(part);
            if (ReadOnly)
                Viewer.SetWatermark("READ ONLY");
        }

        /// <summary>
        /// A profile row opens ccUserProfile, a profile property row ccUserProfileProperty; other rows
        /// open nothing.
        /// </summary>
        public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
        {
            IPart part = null;
            if (Row is dsdUser.UserProfileRow)
                part = new ccUserProfile();
            else if (Row is dsdUser.UserProfilePropertyRow)
                part = new ccUserProfileProperty();

            if (part == null)
                return;

            part.IsNewRow = IsNewRow;
            ((FrameworkElement)part).DataContext = Row;
            ShowPart(part);
        }

        public override bool Close()
        {
            // Only a lock this editor holds is released.
            if (!ReadOnly && _userData.LockToken != null && _userData.LockToken.Length > 0)
                WCF.Create<IUser>().Unlock(Cache.SessionToken, _userData.LockToken);
            // Resetting the data lets this manager be used again.
            _userData = new UserData();
            return true;
        }

        /// <summary>
        /// A new, enabled user with one profile row for GridProfileID; the server gives it its ID
        /// when it is saved.
        /// </summary>
        public void Create()
        {
            if (_userData.Data != null && _userData.Data.User.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            _userData = new UserData();
            _userData.Data = new dsdUser();
            dsdUser.UserRow user = _userData.Data.User.AddUserRow(-1, "", "", "", "", "", "", true, false, GridProfileID.ToString(), DateTime.Now,
                false, "", DateTime.Now, DateTime.Now, 0, "", false, "", "", "", false, "", "", false);
            user.SetIsADAuthenticatedNull();
            user.SetPasswordLastChangedNull();
            user.SetTempPasswordExpireNull();
            _userData.Data.UserProfile.AddUserProfileRow(user, user.ProfileID);
            ReadOnly = false;

            LaunchViewer();
        }

        #region ISupportSave members
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The saved user comes back from the server: its values go into the rows the parts are bound
        /// to, so a new user takes the ID the server gave it.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            if (ReadOnly)
            {
                MsgBox.Show("This user is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            UserData result = WCF.Create<IUser>().Save(Cache.SessionToken, _userData, false);

            if (result.dsValidation != null && result.dsValidation.Validation.Count > 0)
            {
                if (!ValidationDialog.CheckValidations(result.dsValidation))
                    return false;
            }

            DataSetMerge.MergeTables(result.Data.User, _userData.Data.User, MergeType.Replace);
            DataSetMerge.MergeTables(result.Data.UserProfile, _userData.Data.UserProfile, MergeType.MergeExclusive);
            DataSetMerge.MergeTables(result.Data.UserProfileSystemRole, _userData.Data.UserProfileSystemRole, MergeType.MergeExclusive);
            DataSetMerge.MergeTables(result.Data.UserProfileProperty, _userData.Data.UserProfileProperty, MergeType.MergeExclusive);
            _userData.LockToken = result.LockToken;
            _userData.Data.AcceptChanges();
            return true;
        }

        public bool HasChanges()
        {
            // A read-only copy never reports changes, so closing it never asks to save.
            if (ReadOnly == false)
                return _userData.Data.HasChanges();
            else
                return false;
        }
        #endregion

        /// <summary>
        /// Args[0] is the user ID.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (_userData.Data != null && _userData.Data.User.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            if (Args.Length == 0)
                return;

            ReadOnly = OpenForReadOnly;
            long userID = Convert.ToInt64(Args[0]);
            IUser svc = WCF.Create<IUser>();

            try
            {
                _userData = svc.Load(Cache.SessionToken, OpenForReadOnly, userID);
                if (_userData.dsValidation != null)
                {
                    foreach (dsdValidation.ValidationRow vr in _userData.dsValidation.Validation)
                    {
                        if (vr.Name == "Locked")
                        {
                            if (MsgBox.Show(vr.Description + "\r\n\r\nDo you wish to open a read-only copy of this user?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            {
                                _userData = new UserData();
                                return;
                            }

                            _userData = svc.Load(Cache.SessionToken, true, userID);
                            ReadOnly = true;
                            break;
                        }
                    }
                }

                // Loaded rows read as Unchanged, so HasChanges reports only later edits.
                _userData.Data.AcceptChanges();
            }
            catch (Exception ex)
            {
                MsgBox.Show("Error: " + ex.Message);
                return;
            }

            LaunchViewer();
        }
    }
}
