using System;
using System.Windows;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.SystemRole
{
    /// <summary>
    /// Editor manager for one system role: loads it by key through ISystemRole (a role locked by
    /// someone else may be opened as a read-only copy), shows ppSystemRole, saves it, lists the custom
    /// roles and users holding it, and releases its server lock.
    /// </summary>
    public class SystemRoleManager : ManagerBase, ISupportClose, ISupportSave, ISupportOpen
    {
        private SystemRolePayload _payload = new SystemRolePayload();

        public SystemRoleManager()
        {
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            ppSystemRole part = new ppSystemRole();
            part.Manager = this;
            part.IsNewRow = _payload.Data.SystemRole[0].RowState == System.Data.DataRowState.Added;
            part.DataContext = _payload.Data.SystemRole[0];
            Viewer.Show(part);
            if (ReadOnly)
                Viewer.SetWatermark("READ ONLY");
        }

        public override bool Close()
        {
            // Only a lock this editor holds is released.
            if (!ReadOnly && _payload.LockToken != null && _payload.LockToken.Length > 0)
                WCF.Create<ISystemRole>().UnlockSystemRole(Cache.SessionToken, _payload.LockToken);
            _payload = new SystemRolePayload();
            return true;
        }

        /// <summary>
        /// Args[0] is the system role key.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (_payload.Data != null && _payload.Data.SystemRole.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            if (Args.Length == 0)
                return;

            ReadOnly = OpenForReadOnly;
            ISystemRole svc = WCF.Create<ISystemRole>();

            try
            {
                _payload = svc.LoadSystemRole(Cache.SessionToken, Args[0].ToString(), OpenForReadOnly);
                if (_payload.ValidationDataSet != null)
                {
                    foreach (dsdValidation.ValidationRow vr in _payload.ValidationDataSet.Validation)
                    {
                        if (vr.Name == "Locked")
                        {
                            if (MsgBox.Show(vr.Description + "\r\n\r\nDo you wish to open a read-only copy of this system role?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            {
                                _payload = new SystemRolePayload();
                                return;
                            }

                            _payload = svc.LoadSystemRole(Cache.SessionToken, Args[0].ToString(), true);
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
                MsgBox.Show("This system role is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            SystemRolePayload result = WCF.Create<ISystemRole>().SaveSystemRole(Cache.SessionToken, _payload, false);

            if (result.ValidationDataSet != null && result.ValidationDataSet.Validation.Count > 0)
            {
                if (!ValidationDialog.CheckValidations(result.ValidationDataSet))
                    return false;
            }

            DataSetMerge.MergeDataSet(result.Data, _payload.Data);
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
        /// The custom roles and users that hold this system role, in their own window.
        /// </summary>
        public void ListAssociations()
        {
            ListAssocationsWindow window = new ListAssocationsWindow(_payload.Data.SystemRole[0].SystemRoleKey);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }
    }
}
