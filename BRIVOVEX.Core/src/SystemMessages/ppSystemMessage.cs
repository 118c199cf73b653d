/*
 * Editor part for one system message, driven by a SystemMessageManager that must be assigned
 * through Manager before Loaded fires. On load it binds the part's view source to the manager's
 * data and lists module-access permissions and event types for the pickers. It also imports the
 * stored RTF body into the rich text box and starts a CancelTracker on the current row. Saving and
 * losing focus write the document back to the first SystemMessage row as both RTF and HTML. Event
 * and role child rows are added without duplicates and deleted from the grids. Cancel deletes a
 * new row or rolls back an existing one.
 */
using System;
using System.Data;
using System.Linq;

namespace BRIVOVEX.Core.SystemMessages
{
    public partial class ppSystemMessage : System.Windows.Controls.UserControl, BRIVOVEX.Core.Part.IPart, BRIVOVEX.Core.Part.ISupportHeader
    {
        #region Constructor

        public ppSystemMessage()
        {
            this.InitializeComponent();
            // Loaded can fire again whenever the control re-enters the visual tree, which is why
            // the handler guards with _isLoaded and also unsubscribes itself.
            this.Loaded += new System.Windows.RoutedEventHandler(UserControl_Loaded);
        }

        #endregion

        #region Variables
        private string _title = "System Message";
        private bool _isLoaded = false;

        private SystemMessageManager _manager;
        private SystemMessagePayload _payload;
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;

        private System.Windows.Data.CollectionViewSource _cvsSystemMessage;
        private System.Windows.Data.CollectionViewSource _cvsPermissions;
        private System.Windows.Data.CollectionViewSource _cvsEventTypes;

        private DateTime _saveModifiedOn;
        #endregion

        #region UserControl Events

        void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_isLoaded)
                return;

            _isLoaded = true;
            this.Loaded -= new System.Windows.RoutedEventHandler(UserControl_Loaded);

            // FindResource throws if a key is missing from the control's resources, so these three
            // resource names must match the XAML.
            _cvsSystemMessage = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsSystemMessage");
            _cvsPermissions = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsPermissions");
            _cvsEventTypes = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsEventTypes");

            // Validation handlers stay detached while the bindings and document are set up, and
            // they are reattached at the end of this method.
            _manager.Unbind_AllValidationEvents();

            BRIVOVEX.Core.Utility.DataSetHelper.SetPartView(this, _cvsSystemMessage);

            // Contains is case-sensitive, and both substrings must appear in any order. For
            // example, a key "ModuleReportsAccess" is kept, while "ReportsAccess" is dropped.
            BRIVOVEX.Core.Utility.DataSetHelper.SetDataSource(
                _cvsPermissions,
                BRIVOVEX.Core.Utility.Cache.GetPermissionList(false, false).Permission.Where(
                    c => c.PermissionKey.Contains("Module") && c.PermissionKey.Contains("Access")));

            // ReferenceData returns a new copy of the cached dataset on every call, so this table
            // is not shared with other parts.
            dsdSystemMessageReferenceData.SystemMessageEventTypeDataTable eventTypes = SystemMessageCache.ReferenceData.SystemMessageEventType;
            BRIVOVEX.Core.Utility.DataSetHelper.SetDataSource(_cvsEventTypes, eventTypes);

            // Cached for the save and focus handlers, which edit row 0 of its SystemMessage table
            // as the message being edited.
            _payload = _manager.Payload;

            // set the richtextbox document from the string stored in _payload
            try
            {
                // A null or empty message leaves the designer's document in place. An invalid RTF
                // string, or an empty SystemMessage table, throws into the catch below and is
                // ignored.
                if (_payload.SystemMessageDataSet.SystemMessage[0].Message != null && _payload.SystemMessageDataSet.SystemMessage[0].Message.Length > 0)
                    rrtbMessage.Document = new Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider().Import(_payload.SystemMessageDataSet.SystemMessage[0].Message);
            }
            catch
            {
                // do nothing if the document was invalid
            }

            // setup CancelTracker
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // Any earlier tracker is disposed first. The new one follows the row the view source
            // currently points at, and CancelPart rolls that row back.
            _cancelTracker = new BRIVOVEX.Core.Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            _manager.Bind_AllValidationEvents();
        }

        #endregion

        #region ISupportHeader

        System.Windows.FrameworkElement BRIVOVEX.Core.Part.ISupportHeader.GetHeaderContent()
        {
            // A WPF element can have only one logical parent, so the ribbon is detached from this
            // grid before the host places it in the header. A second call finds nothing to remove
            // and returns the same ribbon.
            this.grd.Children.Remove(this.ribbonView);

            return this.ribbonView;
        }

        #endregion

        #region Helper functions

        public dsdSystemMessage.SystemMessageRow GetCurrentRow()
        {
            // Reads the current item of the part's view source as a typed SystemMessageRow.
            return BRIVOVEX.Core.Utility.DataSetHelper.GetDataRowFromViewSource<dsdSystemMessage.SystemMessageRow>(_cvsSystemMessage);
        }


        #endregion

        #region Implementation of IPart

        public event System.EventHandler PartTitleChanged;
        public string PartTitle {
            get { return _title; }
            set
            {
                _title = value;
                // The event is raised only when a handler is attached.
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get { return _manager; }
            // The cast throws InvalidCastException for any other manager type. A null value is
            // stored as null.
            set { _manager = (SystemMessageManager)value; }
        }
        public bool IsNewRow { get; set; }

        /// <summary>
        /// Returns true so the close always proceeds after the tracker and the manager reference
        /// are released.
        /// </summary>
        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;

            return true;
        }

        public void CancelPart()
        {
            // Deleting a row that was never saved removes it outright. An existing row is instead
            // restored to the values captured when tracking started.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion

        #region Controls events

        private void cmdSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Pushes any pending text box edit into its bound source before the data is read and
            // saved. The call at the end puts the selection back.
            BRIVOVEX.Core.Utility.CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);

            // add the RichTextBox to the dsdSystemMessage object
            _payload.SystemMessageDataSet.SystemMessage[0].Message = new Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider().Export(rrtbMessage.Document);
            // The viewer reads the RTF form back in, and the HTML form is stored alongside it.
            _payload.SystemMessageDataSet.SystemMessage[0].HtmlMessage = new Telerik.Windows.Documents.FormatProviders.Html.HtmlFormatProvider().Export(rrtbMessage.Document);

            // check whether or not we need to update the modification date
            if (chkUpdateModifiedOn.IsChecked == true ||
                GetCurrentRow().RowState == DataRowState.Added)
            {
                // A row that was never saved always gets its modification date set, even with the
                // box unchecked. An existing row gets it only when the box is checked.
                _manager.UpdateModifiedOn = true;
            }
            else
            {
                _manager.UpdateModifiedOn = false;
            }

            _manager.Save(true);

            BRIVOVEX.Core.Utility.CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
        }

        private void cmdValidate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _manager.ValidateServer();
        }

        /// <summary>
        /// Keeps the payload's RTF and HTML in step with the editor, so a validation run sees the
        /// typed text without a save first.
        /// </summary>
        private void rrtbMessage_LostFocus_1(object sender, System.Windows.RoutedEventArgs e)
        {
            // add the RichTextBox to the dsdSystemMessage object
            _payload.SystemMessageDataSet.SystemMessage[0].Message = new Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider().Export(rrtbMessage.Document);
            _payload.SystemMessageDataSet.SystemMessage[0].HtmlMessage = new Telerik.Windows.Documents.FormatProviders.Html.HtmlFormatProvider().Export(rrtbMessage.Document);
        }

        /// <summary>
        /// The duplicate check ignores deleted rows and compares names case-sensitively. A name
        /// that was deleted and then picked again gets a new child row.
        /// </summary>
        private void btnAddEvent_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Make sure the event doesn't already exist.
            if (rcbEvents.SelectedValue != null &&
                _manager.Payload.SystemMessageDataSet.SystemMessageEvent.Where(
                    c => c.RowState != DataRowState.Deleted && c.EventName == rcbEvents.SelectedValue.ToString()).Count() == 0)
            {
                // The new event row is linked to the current message row as its parent.
                _manager.Payload.SystemMessageDataSet.SystemMessageEvent.AddSystemMessageEventRow(GetCurrentRow(), rcbEvents.SelectedValue.ToString());
            }
        }
        private void btnAddRole_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Make sure the role doesn't already exist.
            if ( rcbRoles.SelectedValue != null && 
                 _manager.Payload.SystemMessageDataSet.SystemMessageRole.Where(
                 r => r.RowState != DataRowState.Deleted && r.RoleName == rcbRoles.SelectedValue.ToString()).Count() == 0)
            {
                _manager.Payload.SystemMessageDataSet.SystemMessageRole.AddSystemMessageRoleRow(GetCurrentRow(), rcbRoles.SelectedValue.ToString());
            }
        }
        private void btnDeleteEvent_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Only the first selected row is deleted, even when several are selected. Any
                // exception is reported in a message box instead of propagating.
                if (grdEvents.SelectedItems.Count > 0)
                {
                    object obj = grdEvents.SelectedItems[0];

                    if (obj is System.Data.DataRowView)
                        ((System.Data.DataRowView)obj).Row.Delete();
                }
            }
            catch
            {
                System.Windows.MessageBox.Show("Delete on the Event failed.");
            }
        }
        /// <summary>
        /// Deletes only the first selected role row. A failure shows a message box instead of
        /// throwing.
        /// </summary>
        private void btnDeleteRole_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (grdRoles.SelectedItems.Count > 0)
                {
                    object obj = grdRoles.SelectedItems[0];

                    if (obj is System.Data.DataRowView)
                        ((System.Data.DataRowView)obj).Row.Delete();
                }
            }
            catch
            {
                System.Windows.MessageBox.Show("Delete on the Role failed.");
            }
        }
        private void btnAddAllRoles_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Every combo item must be a PermissionRow, or the cast throws. Rows added by earlier
            // iterations are seen by the check, so a key listed twice is added once.
            foreach (var item in this.rcbRoles.Items )
            {
                // Make sure the role doesn't already exist.
                if (_manager.Payload.SystemMessageDataSet.SystemMessageRole.Where(
                        r => r.RowState != DataRowState.Deleted && r.RoleName == ((BRIVOVEX.Core.Permission.dsdPermission.PermissionRow)item).PermissionKey.ToString()).Count() == 0)
                    _payload.SystemMessageDataSet.SystemMessageRole.AddSystemMessageRoleRow(GetCurrentRow(), ((BRIVOVEX.Core.Permission.dsdPermission.PermissionRow)item).PermissionKey.ToString());
            }
        }

        #endregion

        private void chkUpdateModifiedOn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Keeps the original date so unchecking can restore it. Checking again re-saves the
            // value just restored, so repeated toggling always returns to the original.
            this._saveModifiedOn = _manager.Payload.SystemMessageDataSet.SystemMessage[0].ModifiedOn;
            _manager.Payload.SystemMessageDataSet.SystemMessage[0].ModifiedOn = DateTime.Now;
        }

        private void chkUpdateModifiedOn_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Restores the date saved by the last Checked event.
            _manager.Payload.SystemMessageDataSet.SystemMessage[0].ModifiedOn = this._saveModifiedOn;
        }

    }
}
