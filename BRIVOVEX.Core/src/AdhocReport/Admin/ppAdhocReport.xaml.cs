/*
 * Edits one adhoc report row and lists its roles, columns and security paths. The host sets
 * Manager before Loaded fires. The Loaded handler binds the view sources, subscribes to row
 * changes and starts a CancelTracker on the current row, and ClosePart undoes that subscription
 * and drops the shared state. CancelPart either deletes a newly added row or rolls back the
 * tracked edits. Child rows are created in the manager's dataset and opened through
 * ShowPartByDataRow, and column order is changed by swapping DisplayOrder values between
 * neighbouring rows of the column view.
 */
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
    public partial class ppAdhocReport : UserControl, IPart
    {
        private AdhocManager _manager;
        /// <summary>
        /// Snapshot of the current report row taken at load. CancelPart rolls back to it for
        /// existing rows.
        /// </summary>
        private CancelTracker _cancelTracker;
        private string _title = "Adhoc Reports";
        private dsdAdhocReport.AdhocReportDataTable _data;
        /// <summary>
        /// Guards the load setup, since WPF can raise Loaded again when the control re-enters the
        /// visual tree.
        /// </summary>
        private bool _isLoaded = false;

        public ppAdhocReport()
        {
            InitializeComponent();

            this.Loaded += ppAdhocReport_Loaded;
        }

        public bool ClosePart()
        {
            // _data is only assigned in the Loaded handler, so this expects load to have run.
            _data.RowChanged -= AdhocReport_RowChanged;
            if (_cancelTracker != null) { _cancelTracker.Dispose(); }
            _cancelTracker = null;
            _manager = null;
            _data = null;

            return true;
        }

        private void ppAdhocReport_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) { return; }
            _isLoaded = true;

            DataSetHelper.SetDataSource(FindResource("cvsAdhocReportType"), Helpers.GetReference().AdhocReportType);
            DataSetHelper.SetPartView(this, FindResource("cvsAdhocReport"));
            // _manager must already be set by the host at this point, or this line throws.
            _data = _manager.Data.AdhocReport;
            _data.RowChanged += AdhocReport_RowChanged;

            // Any earlier tracker is disposed before it is replaced. The tracker snapshots
            // GetCurrentRow, so the part view has to be bound first.
            if (_cancelTracker != null) { _cancelTracker.Dispose(); }
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            PartTitle = "Adhoc Report";
        }

        private void AdhocReport_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Only a commit (AcceptChanges) of the row shown here resets the view source. Plain
            // edits and changes to other report rows are ignored.
            if (e.Action == DataRowAction.Commit)
                if (e.Row == GetCurrentRow()) { DataSetHelper.ResetViewSource(FindResource("cvsAdhocReport")); }
        }

        /// <summary>
        /// Reads the current item of cvsAdhocReport as a typed row. The add handlers, the tracker
        /// and CancelPart all depend on it.
        /// </summary>
        public dsdAdhocReport.AdhocReportRow GetCurrentRow() {
            return DataSetHelper.GetDataRowFromViewSource<dsdAdhocReport.AdhocReportRow>(this.FindResource("cvsAdhocReport")); }

        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                // Raised after the field is updated, so handlers see the new title. Assigning the
                // same value raises it again.
                if(PartTitleChanged != null) { PartTitleChanged(this, new EventArgs()); }
            }
        }

        public Manager.ManagerBase Manager
        {
            get { return _manager; }
            // A hard cast, so a manager that is not an AdhocManager throws InvalidCastException,
            // while null is stored as null.
            set { _manager = (AdhocManager)value; }
        }

        /// <summary>
        /// Set by the host. It decides whether CancelPart deletes the row or rolls it back.
        /// </summary>
        public bool IsNewRow { get; set; }
        public void CancelPart() {
            // A new row is removed outright because it has no earlier state. Otherwise the
            // tracker, which exists only after load, restores the snapshot.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }


        #region Secuirty Roles

        private void btnAddAdhocReportRole_Click(object sender, RoutedEventArgs e)
        {
            // The new role row is linked to the current report with an empty value and opened in
            // its own part.
            var rowReportRole = _manager.Data.AdhocReportRole.AddAdhocReportRoleRow(GetCurrentRow(), "");
            _manager.ShowPartByDataRow(rowReportRole, true);
        }

        private void grdAdhocReportRole_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditAdhocReportRole();
        }

        private void btnEditAdhocReportRole_Click(object sender, RoutedEventArgs e)
        {
            EditAdhocReportRole();
        }

        private void EditAdhocReportRole()
        {
            var rowView = (DataRowView)lstAdhocReportRole.SelectedItem;
            if(rowView == null) { return; }

            _manager.ShowPartByDataRow(rowView.Row);
        }

        private void btnDeleteAdhocReportRole_Click(object sender, RoutedEventArgs e)
        {
            var rowView = (DataRowView)lstAdhocReportRole.SelectedItem;
            if(rowView == null) { return; }
            rowView.Delete();
        }
        #endregion

        #region Columns

        private void btnAddAdhocReportColumn_Click(object sender, RoutedEventArgs e)
        {
            // The column view is read so the new row can be seeded from its last entry in view
            // order.
            var cvsReportColumns = DataSetHelper.GetDataViewFromViewSource(FindResource("cvsAdhocReport_AdhocReportColumn"));

            int newDisplayOrder = 0;
            dsdAdhocReport.AdhocReportColumnRow newColumnRow;

            // With existing columns, the new row copies the last row's table, its searchable and
            // displayable flags and its relation path, and takes the next DisplayOrder (last 4
            // gives 5). With no columns, it starts at order 0 on the report's root table, with
            // flags off and an empty path.
            if (cvsReportColumns.Count > 0)
            {
                var lastColumnRow = (dsdAdhocReport.AdhocReportColumnRow)cvsReportColumns[cvsReportColumns.Count - 1].Row;
                newColumnRow = _manager.Data.AdhocReportColumn.AddAdhocReportColumnRow(
                    GetCurrentRow(),
                    lastColumnRow.LogicalTableName,
                    "",
                    lastColumnRow.DisplayOrder + 1,
                    false,
                    lastColumnRow.IsSearchable,
                    lastColumnRow.IsDisplayable,
                    false,
                    "",
                    false,
                    "",
                    lastColumnRow.RelationPath
                    );
            }
            else
            {
                newColumnRow = _manager.Data.AdhocReportColumn.AddAdhocReportColumnRow(
                    GetCurrentRow(),
                    GetCurrentRow().RootLogicalTableName,
                    "",
                    newDisplayOrder,
                    false,
                    false,
                    false,
                    false,
                    "",
                    false,
                    "",
                    ""
                    );
            }

            _manager.ShowPartByDataRow(newColumnRow, true);
        }

        private void grdAdhocReportColumn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditAdhocReportColumn();
        }

        private void btnEditAdhocReportColumn_Click(object sender, RoutedEventArgs e)
        {
            EditAdhocReportColumn();
        }

        private void EditAdhocReportColumn()
        {
            var rowView = (DataRowView)lstAdhocReportColumn.SelectedItem;
            // With nothing selected this falls through to adding a column, so editing an empty
            // list creates one.
            if(rowView == null)
            {
                btnAddAdhocReportColumn_Click(null, null);
            }
            else
            {
                _manager.ShowPartByDataRow(rowView.Row);
            }
        }

        private void btnDeleteAdhocReportColumn_Click(object sender, RoutedEventArgs e)
        {
            var rowView = (DataRowView)lstAdhocReportColumn.SelectedItem;
            if(rowView == null) { return; }
            rowView.Delete();
        }
        #endregion

        #region ReportColumns

        private void cmdManageCols_Click(object sender, RoutedEventArgs e)
        {
            EditAdhocReportColumn();
        }

        private void cmdMoveColUp_Click(object sender, RoutedEventArgs e)
        {
            var selectedRowView = (DataRowView)lstAdhocReportColumn.SelectedItem;
            if(selectedRowView == null) { return; }

            // Position of the row in its own DataView. A value of -1 (not found) or 0 (already
            // first) stops the move.
            int selectedRowIndex = DataSetHelper.GetRowIndexInDataView(selectedRowView.Row, selectedRowView.DataView);
            if(selectedRowIndex == -1 || selectedRowIndex == 0) { return; }
            
            int lastDisplayOrder = (int)selectedRowView.DataView[selectedRowIndex - 1]["DisplayOrder"];
            int currentDisplayOrder = (int)selectedRowView["DisplayOrder"];
            // If both rows share a DisplayOrder, a plain swap would change nothing, so the moving
            // row takes one less. For example, with both at 3 the neighbour gets 3 and the
            // selected row gets 2.
            if(lastDisplayOrder == currentDisplayOrder) { lastDisplayOrder = currentDisplayOrder - 1; }

            selectedRowView.DataView[selectedRowIndex - 1]["DisplayOrder"] = currentDisplayOrder;
            selectedRowView["DisplayOrder"] = lastDisplayOrder;

            // The refresh makes the list pick up the changed DisplayOrder values.
            DataSetHelper.RefreshViewSource(FindResource("cvsAdhocReport_AdhocReportColumn"));
        }

        private void cmdMoveColDown_Click(object sender, RoutedEventArgs e)
        {
            var selectedRowView = (DataRowView)lstAdhocReportColumn.SelectedItem;
            if (selectedRowView == null) { return; }

            int selectedRowIndex = DataSetHelper.GetRowIndexInDataView(selectedRowView.Row, selectedRowView.DataView);
            // The move stops when the row is missing or already last.
            if (selectedRowIndex == -1 || selectedRowIndex == selectedRowView.DataView.Count - 1) { return; }

            int nextDisplayOrder = (int)selectedRowView.DataView[selectedRowIndex + 1]["DisplayOrder"];
            int currentDisplayOrder = (int)selectedRowView["DisplayOrder"];
            // The same tie rule works upward: when both are at 3, the selected row gets 4.
            if (nextDisplayOrder == currentDisplayOrder) { nextDisplayOrder = currentDisplayOrder + 1; }

            selectedRowView.DataView[selectedRowIndex + 1]["DisplayOrder"] = currentDisplayOrder;
            selectedRowView["DisplayOrder"] = nextDisplayOrder;

            DataSetHelper.RefreshViewSource(FindResource("cvsAdhocReport_AdhocReportColumn"));
        }
        #endregion

        #region Security Path

        private void cmdAddSecurityPath_Click(object sender, RoutedEventArgs e)
        {
            // The security path row starts with two empty values and is opened for editing.
            var rowReportSecurityPath = _manager.Data.AdhocReportSecurityPath.AddAdhocReportSecurityPathRow(GetCurrentRow(), "", "");
            _manager.ShowPartByDataRow(rowReportSecurityPath, true);
        }
        private void grdAdhocReportSecurityPath_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reuses the edit handler, which ignores its sender and event args.
            cmdEditSecurityPath_Click(null, null);
        }

        private void cmdEditSecurityPath_Click(object sender, RoutedEventArgs e)
        {
            var rowView = (DataRowView)grdAdhocReportSecurityPath.SelectedItem;
            if (rowView == null) { return; }

            _manager.ShowPartByDataRow(rowView.Row);
        }

        private void cmdDeleteSecurityPath_Click(object sender, RoutedEventArgs e)
        {
            var rowView = (DataRowView)grdAdhocReportSecurityPath.SelectedItem;
            if (rowView == null) { return; }
            // DataRowView.Delete marks the row deleted in the manager's dataset, or drops it at
            // once if it was newly added.
            rowView.Delete();
        }
        #endregion
    }
}
