using System;
using System.Windows;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.Permission
{
    /// <summary>
    /// Editor manager for one permission: loads it by key through IPermission (a permission locked by
    /// someone else may be opened as a read-only copy), shows ppPermission, saves it, lists the system
    /// roles and profiles holding it, and releases its server lock.
    /// </summary>
    public class PermissionManager : ManagerBase, ISupportClose, ISupportSave, ISupportOpen
    {
        private PermissionPayload _payload = new PermissionPayload();

        public PermissionManager()
        {
        }

        /// <summary>
        /// The payload ppPermission reads when it loads.
        /// </summary>
        public PermissionPayload Payload
        {
            get { return _payload; }
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            ppPermission part = new ppPermission();
            part.Manager = this;
            part.IsNewRow = _payload.Data.Permission[0].RowState == System.Data.DataRowState.Added;
            part.DataContext = _payload.Data.Permission[0];
            Viewer.Show(part);
            if (ReadOnly)
                Viewer.SetWatermark("READ ONLY");
        }

        public override bool Close()
        {
            // Only a lock this editor holds is released.
            if (!ReadOnly && _payload.LockToken != null && _payload.LockToken.Length > 0)
                WCF.Create<IPermission>().UnlockPermission(Cache.SessionToken, _payload.LockToken);
            _payload = new PermissionPayload();
            return true;
        }

        /// <summary>
        /// Args[0] is the permission key.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (_payload.Data != null && _payload.Data.Permission.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            if (Args.Length == 0)
                return;

            ReadOnly = OpenForReadOnly;
            IPermission svc = WCF.Create<IPermission>();

            try
            {
                _payload = svc.LoadPermission(Cache.SessionToken, Args[0].ToString(), OpenForReadOnly);
                if (_payload.dsValidation != null)
                {
                    foreach (dsdValidation.ValidationRow vr in _payload.dsValidation.Validation)
                    {
                        if (vr.Name == "Locked")
                        {
                            if (MsgBox.Show(vr.Description + "\r\n\r\nDo you wish to open a read-only copy of this permission?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            {
                                _payload = new PermissionPayload();
                                return;
                            }

                            _payload = svc.LoadPermission(Cache.SessionToken, Args[0].ToString(), true);
                            ReadOnly = true;
                            break;
                        }
                    }
                }

                // Loaded rows read as Unchanged, so HasChanges reports only later edits.
                _payload.Data.AcceptChanges();
            }
            catch (Exception ex)
            {
                MsgBox.Show("Error: " + ex.Message);
                return;
            }

            LaunchViewer();
        }

        #region ISupportSave members
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The lock stays held after the save, so the editor can keep saving.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            if (ReadOnly)
            {
                MsgBox.Show("This permission is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            PermissionPayload result = WCF.Create<IPermission>().SavePermission(Cache.SessionToken, _payload, _payload.LockToken, false);

            if (result.dsValidation != null && result.dsValidation.Validation.Count > 0)
            {
                if (!ValidationDialog.CheckValidations(result.dsValidation))
                    return false;
            }

            DataSetMerge.MergeTables(result.Data.Permission, _payload.Data.Permission, MergeType.MergeExclusive);
            _payload.LockToken = result.LockToken;
            _payload.Data.AcceptChanges();
            return true;
        }

        public bool HasChanges()
        {
            // A read-only copy never reports changes, so closing it never asks to save.
            if (ReadOnly == false)
                return _payload.Data.HasChanges();
            else
                return false;
        }
        #endregion

        /// <summary>
        /// The system roles and profiles that hold this permission, in their own window.
        /// </summary>
        public void ListSystemRoles()
        {
            ListSystemRoles window = new ListSystemRoles(_payload.Data.Permission[0].PermissionKey);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }
    }
}
