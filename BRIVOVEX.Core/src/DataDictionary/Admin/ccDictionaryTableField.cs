/*
 * Edits one DictionaryTableField row and the roles attached to it, inside a WPF part that is
 * driven through IPart. Manager must be set before the control loads, because the one-time Loaded
 * handler reads the manager's DataSet. That handler binds the permission list, the main field view
 * and two role lists, hooks RowChanged on the field table and starts a CancelTracker on the
 * current row. CancelPart then deletes a new row or rolls the tracker back, and ClosePart unhooks
 * the event and releases the tracker, manager and table.
 */
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.DataDictionary.Admin
{
    public partial class ccDictionaryTableField : UserControl, IPart
    {
        /// <summary>
        /// Set only through the Manager property, whose cast makes any manager other than
        /// DictionaryManager throw InvalidCastException.
        /// </summary>
        private DictionaryManager _manager;
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;
        private dsdDictionary.DictionaryTableFieldDataTable _data;
        private string _title = "Dictionary Table Fields";
        /// <summary>
        /// WPF can raise Loaded again when the control re-enters the visual tree, and this flag
        /// keeps the bindings, event hook and tracker from being set up twice.
        /// </summary>
        private bool _isLoaded = false;

        public ccDictionaryTableField()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ccDictionaryTableField_Loaded);
        }

        public bool ClosePart()
        {
            // _data is assigned only in the Loaded handler. A fresh delegate removes the one added
            // there because delegates compare by target and method.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(DictionaryTableField_RowChanged);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
            _data = null;

            return true;
        }

        private void ccDictionaryTableField_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            // Populate Permissions Grid
            DataSetHelper.SetDataSource(this.FindResource("cvsPermissions"), BRIVOVEX.Core.Utility.Cache.GetPermissionList(false).Permission);

            // Set main dictionaryTablefield view
            DataSetHelper.SetPartView(this, this.FindResource("cvsDictionaryTableField") as System.Windows.Data.CollectionViewSource);

            // Get DataTable and register event handlers
            _data = _manager.Data.DictionaryTableField;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(DictionaryTableField_RowChanged);

            // Setup undo
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // Any earlier tracker is disposed first so that one tracker follows the row, and the
            // state it captures here is what CancelPart's Rollback restores.
            _cancelTracker = new BRIVOVEX.Core.Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            // Set view for Roles grid        
            DataSetHelper.SetDataSource(this.FindResource("cvsDictionaryTableRoles"), GetCurrentRow().DictionaryTableRow.GetDictionaryTableRoleRows());

            // Set view for Roles combobox
            DataSetHelper.SetDataSource(this.FindResource("cvsDictionaryRoles"), GetCurrentRow().DictionaryTableRow.DictionaryRow.GetDictionaryRoleRows());            
        }

        private void DictionaryTableField_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            // Commit is raised when AcceptChanges runs on a row, and only the row shown here
            // triggers a reset of the main view, so commits of other fields are ignored.
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsDictionaryTableField") as System.Windows.Data.CollectionViewSource);
        }

        public dsdDictionary.DictionaryTableFieldRow GetCurrentRow()
        {
            // The row is not cached: each call reads it from the view source, so it follows
            // whatever item the view currently holds.
            return DataSetHelper.GetDataRowFromViewSource<dsdDictionary.DictionaryTableFieldRow>(this.FindResource("cvsDictionaryTableField") as System.Windows.Data.CollectionViewSource);
        }

        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get { return _manager; }
            set { _manager = (DictionaryManager)value; }
        }

        public bool IsNewRow { get; set; }

        public void CancelPart()
        {
            // A row added for this part is discarded outright, while an existing row gets back the
            // values captured when tracking started.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        #region Roles

        private void btnAddDictionaryTableFieldRole_Click(object sender, RoutedEventArgs e)
        {
            if (cboPermission.SelectedValue == null)
                return;

            string roleName = (string) cboPermission.SelectedValue;
            // A role name may appear only once per field, and string == compares it ordinally and
            // case-sensitively.
            IEnumerable<dsdDictionary.DictionaryTableFieldRoleRow> q = GetCurrentRow().GetDictionaryTableFieldRoleRows().Where(x => x.RoleName == roleName);
            if (q.Count() > 0)
            {
                Utility.MsgBox.MsgBox.Show("This role has already been added.");
                return;
            }

            // The new role row is linked to the current field, and its three trailing flags all
            // start false.
            dsdDictionary.DictionaryTableFieldRoleRow row = _manager.Data.DictionaryTableFieldRole.AddDictionaryTableFieldRoleRow(GetCurrentRow(), roleName, false, false, false);
        }

        private void btnDeleteDictionaryTableFieldRole_Click(object sender, RoutedEventArgs e)
        {
            if (lstDictionaryTableFieldRole.SelectedItems.Count > 0)
            {
                // Only the first selected item is removed. DataRow.Delete drops a row that was
                // added and never accepted, and it marks any other row Deleted until changes are
                // accepted.
                object row = lstDictionaryTableFieldRole.SelectedItems[0];
                if (row is System.Data.DataRowView)
                    ((System.Data.DataRowView)row).Row.Delete();
                else
                    return;
            }            
        }
        #endregion
    }
}
