using System;
using System.Windows;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.CustomRole
{
    /// <summary>
    /// Editor manager for one custom role: loads it by ID through ICustomRole (a role locked by
    /// someone else may be opened as a read-only copy), or takes a copied data set; shows ppCustomRole,
    /// adds the rows it asks for, saves the role, lists its users and releases its server lock.
    /// </summary>
    public class CustomRoleManager : ManagerBase, ISupportClose, ISupportSave, ISupportOpen
    {
        private CustomRolePayload _payload = new CustomRolePayload();

        public CustomRoleManager()
        {
        }

        /// <summary>
        /// The payload ppCustomRole reads when it loads.
        /// </summary>
        public CustomRolePayload Payload
        {
            get { return _payload; }
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            ppCustomRole part = new ppCustomRole();
            part.Manager = this;
            part.IsNewRow = _payload.Data.CustomRole[0].RowState == System.Data.DataRowState.Added;
            part.DataContext = _payload.Data.CustomRole[0];
            Viewer.Show(part);
            Bind_AllValidationEvents();
            if (ReadOnly)
                Viewer.SetWatermark("READ ONLY");
        }

        public override bool Close()
        {
            // Only a lock this editor holds is released.
            if (!ReadOnly && _payload.LockToken != null && _payload.LockToken.Length > 0)
                WCF.Create<ICustomRole>().UnlockCustomRole(Cache.SessionToken, _payload.LockToken);
            _payload = new CustomRolePayload();
            return true;
        }

        /// <summary>
        /// Args[0] is the custom role ID.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (_payload.Data != null && _payload.Data.CustomRole.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            if (Args.Length == 0)
                return;

            ReadOnly = OpenForReadOnly;
            long customRoleID = Convert.ToInt64(Args[0]);
            ICustomRole svc = WCF.Create<ICustomRole>();

            try
            {
                _payload = svc.LoadCustomRole(Cache.SessionToken, customRoleID, OpenForReadOnly);
                if (_payload.ValidationDataSet != null)
                {
                    foreach (dsdValidation.ValidationRow vr in _payload.ValidationDataSet.Validation)
                    {
                        if (vr.Name == "Locked")
                        {
                            if (MsgBox.Show(vr.Description + "\r\n\r\nDo you wish to open a read-only copy of this custom role?", "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            {
                                _payload = new CustomRolePayload();
                                return;
                            }

                            _payload = svc.LoadCustomRole(Cache.SessionToken, customRoleID, true);
                            ReadOnly = true;
                            break;
                        }
                    }
                }

                // Loaded rows read as Unchanged, so only later edits count as changes.
                _payload.Data.AcceptChanges();
            }
            catch (Exception ex)
            {
                MsgBox.Show("Error: " + ex.Message);
                return;
            }

            LaunchViewer();
        }

        /// <summary>
        /// Opens a data set made on the client (a copy); no lock is held for it.
        /// </summary>
        public void OpenFromDataSet(dsdCustomRole data, bool inactiveDataset)
        {
            _payload = new CustomRolePayload();
            _payload.Data = data;
            ReadOnly = inactiveDataset;

            LaunchViewer();
        }

        #region ISupportSave members
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The saved role comes back from the server and is merged into the rows the editor is bound
        /// to, so new rows take the IDs the server gave them.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            if (ReadOnly)
            {
                MsgBox.Show("This custom role is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            CustomRolePayload result = WCF.Create<ICustomRole>().SaveCustomRole(Cache.SessionToken, _payload, false);

            if (result.ValidationDataSet != null && result.ValidationDataSet.Validation.Count > 0)
            {
                if (!ValidationDialog.CheckValidations(result.ValidationDataSet))
                    return false;
            }

            Unbind_AllValidationEvents();
            DataSetMerge.MergeDataSet(result.Data, _payload.Data);
            _payload.LockToken = result.LockToken;
            _payload.Data.AcceptChanges();
            Bind_AllValidationEvents();
            return true;
        }

        /// <summary>
        /// Compares the data with a copy rolled back to its last accepted state, so values written
        /// back unchanged (the editor stamps the keys on the rows it links) are no change.
        /// </summary>
        public bool HasChanges()
        {
            if (ReadOnly || _payload.Data == null)
                return false;
            var copy1 = _payload.Data.Copy();
            var copy2 = _payload.Data.Copy();
            copy2.EnforceConstraints = false;
            copy2.RejectChanges();
            return copy1.GetXml() != copy2.GetXml();
        }
        #endregion

        /// <summary>
        /// The users holding this custom role, in their own window.
        /// </summary>
        public void ListUsers()
        {
            dsdCustomRole.CustomRoleRow role = _payload.Data.CustomRole[0];
            ListUsersWindow window = new ListUsersWindow(role.CustomRoleID, role.Name);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }

        /// <summary>
        /// Adds a system role row under the custom role; the caller stamps its key on it.
        /// </summary>
        public dsdCustomRole.CustomRoleSystemRoleRow AddCustomRoleSystemRoleRow(dsdCustomRole.CustomRoleSystemRoleDataTable table, dsdCustomRole.CustomRoleRow customRole)
        {
            dsdCustomRole.CustomRoleSystemRoleRow row = table.NewTypedRow();
            row.CustomRoleID = customRole.CustomRoleID;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Adds an optional permission row under a system role row of the custom role; the caller
        /// stamps the keys on it.
        /// </summary>
        public dsdCustomRole.CustomRoleSystemRolePermissionRow AddCustomRoleSystemRolePermissionRow(dsdCustomRole.CustomRoleSystemRolePermissionDataTable table, dsdCustomRole.CustomRoleSystemRoleRow systemRole)
        {
            dsdCustomRole.CustomRoleSystemRolePermissionRow row = table.NewTypedRow();
            row.CustomRoleSystemRoleID = systemRole.CustomRoleSystemRoleID;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// The viewer's change marker follows the custom role's tables while these are bound;
        /// ppCustomRole unbinds them while it links its tree to the rows.
        /// </summary>
        public void Bind_AllValidationEvents()
        {
            Viewer.DirtyMainWindow(_payload.Data);
        }

        public void Unbind_AllValidationEvents()
        {
            Viewer.UnDirtyMainWindow();
        }
    }
}
