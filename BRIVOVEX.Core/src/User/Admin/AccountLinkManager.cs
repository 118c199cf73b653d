/*
 * Loads, holds and saves one user's linked accounts in a single data set and opens the AccountLink
 * window over it. Open and Create refuse to run while that data set already has rows. Otherwise
 * Open fetches rows from the user service and then shows the window modally. Save sends new rows
 * as login-and-create calls and edited rows as name updates. It then reloads from the server,
 * merges the result in and accepts all changes. Delete removes the link on the server first and
 * then removes it locally.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using System.Data;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.User.Admin
{
    /// <summary>
    /// Payload is the table that the window and the setup dialog both read. The manager is the only
    /// place that talks to the user service for these rows.
    /// </summary>
    public class AccountLinkManager : ManagerBase, ISupportClose, ISupportCreate, ISupportSave, ISupportOpen, ISupportDelete
    {
        private AccountLink _userAccountLinkPart;
        public long UserID { get; set; }
        private dsdFabUserAccountLink _userAccountLinkData = new dsdFabUserAccountLink();

        public AccountLinkManager(long UserID)
        {
            // The viewer is created once per manager, together with the user ID that every service
            // call uses.
            Viewer = new PopupViewerLight(this);
            this.UserID = UserID;
        }

        public Cache.ChangeRequestFrom ChangeRequestFrom { get; set; } //This is to track where this part is opened from.

        public void Create()
        {
            // Any row in the table blocks a new document, so the caller must close the current one
            // first.
            if (_userAccountLinkData != null && _userAccountLinkData.FabUserAccountLink.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");
            _userAccountLinkData = new dsdFabUserAccountLink();
            LaunchViewer();
        }

        public void Delete(params object[] Args)
        {
            // Only Args[0] is used, and it must be a boxed long link ID; anything else fails at
            // the cast.
            if (Args == null || Args.Count() == 0)
                return;
            var userClient = WCF.Create<IUser>();
            userClient.DeleteUserAccountLink(Cache.SessionToken, (long)Args[0]);
            // ToArray takes a snapshot first, so the loop can change row states without upsetting
            // the enumeration.
            foreach (var row in _userAccountLinkData.FabUserAccountLink.Where(x => x.UserAccountLinkID == (long)Args[0]).ToArray())
            {
                row.Delete();
                // Accepting removes the Deleted row from the table, so HasChanges no longer reports
                // it.
                if (row.RowState == DataRowState.Deleted)
                    row.AcceptChanges();
            }
        }

        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            // The same guard as Create: an Open on a manager that already holds rows throws
            // instead of replacing them.
            if (_userAccountLinkData != null && _userAccountLinkData.FabUserAccountLink.Rows.Count > 0)
                throw new ApplicationException("You must close the current document prior to creating a new one.");
            ReadOnly = OpenForReadOnly;
            // The wait cursor stays on through the service call; LaunchViewer clears it just
            // before the modal window opens.
            Mouse.OverrideCursor = Cursors.Wait;
            var userClient = WCF.Create<IUser>();
            _userAccountLinkData = userClient.LoadUserAccounts(Cache.SessionToken, UserID, false);
            // Marks the loaded rows Unchanged, so Save and HasChanges treat only later edits as
            // pending.
            _userAccountLinkData.AcceptChanges();
            LaunchViewer();
        }

        public bool Save(bool IgnoreWarnings)
        {
            var userClient = WCF.Create<IUser>();

            string valDesc = string.Empty;
            // Each Added row is sent to the service as a login-and-create call. Its validation
            // messages are collected, each on a new line, and a row with messages is not accepted
            // here.
            foreach (var row in _userAccountLinkData.FabUserAccountLink)
            {
                if (row.RowState == DataRowState.Added)
                {
                    var newRow = userClient.LoginAndCreateAccountLink(Cache.SessionToken, row.ModuleKey, row.Name, row.UserName,
                        row.Password, row.Filer, UserID);
                    if (newRow.Validation.Count > 0)
                    {
                        valDesc += "\r\n" + string.Join("\r\n", newRow.Validation.Select(x => x.Description).ToArray()); 
                    }
                    else
                        row.AcceptChanges();
                }
                else if (row.RowState == DataRowState.Modified)
                {
                    // Only Name goes to the service for an edited row; if the update fails, the
                    // row goes back to its original values.
                    if (userClient.UpdateUserAccountLink(Cache.SessionToken, row.UserAccountLinkID, row.Name))
                    {
                        row.AcceptChanges();
                    }
                    else
                    {
                        valDesc += "\r\nUnable to save changes to Account Link row";
                        row.RejectChanges();
                    }
                }
            }

            // Reloading and merging picks up IDs and other fields assigned by the server for new
            // rows.
            dsdFabUserAccountLink merged = userClient.LoadUserAccounts(Cache.SessionToken, UserID, false);

            DataSetMerge.MergeTables(merged.FabUserAccountLink, _userAccountLinkData.FabUserAccountLink);

            // This accepts everything left after the merge, so a new row that failed validation is
            // no longer seen as a pending change.
            _userAccountLinkData.AcceptChanges();

            if (!string.IsNullOrEmpty(valDesc))
            {
                // TrimStart drops the leading line break that each message gets.
                MsgBox.Show(valDesc.TrimStart(new[] { '\r', '\n' }), "Error On Link Create", MessageBoxButton.OK, MessageBoxImage.Error);
            } //Let's show this as an error.

            // Always returns true, even when errors were shown above.
            return true;
        }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// Finds pending changes by comparing XML. One copy keeps the current values and the other
        /// has its changes rejected. Example: renaming a row makes the two copies differ, so the
        /// result is true. Constraints are turned off on the reverted copy so that rejecting can't
        /// raise a constraint error.
        /// </summary>
        public bool HasChanges()
        {
            if (_userAccountLinkData == null)
                return false;
            var copy1 = _userAccountLinkData.Copy();
            var copy2 = _userAccountLinkData.Copy();
            copy2.EnforceConstraints = false;
            copy2.RejectChanges();
            return copy1.GetXml() != copy2.GetXml();
        }

        public override bool Close()
        {
            return true;
        }

        public override void LaunchViewer()
        {
            // A new window is built each time. Its manager and change source are set before
            // ShowDialog, because its Loaded handler reads Payload from the manager.
            _userAccountLinkPart = new AccountLink();
            _userAccountLinkPart.Manager = this;
            _userAccountLinkPart.DataContext = _userAccountLinkData.FabUserAccountLink;
            _userAccountLinkPart.IsNewRow = false;
            _userAccountLinkPart.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _userAccountLinkPart.Title = "Linked User Accounts";
            _userAccountLinkPart.SetChangeRequestFrom = ChangeRequestFrom;
            Mouse.OverrideCursor = null;
            _userAccountLinkPart.ShowDialog();
        }

        public dsdFabUserAccountLink Payload { get { return _userAccountLinkData; } }
    }
}
