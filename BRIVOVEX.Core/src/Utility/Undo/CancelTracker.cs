/*
 * Keeps a snapshot of one DataRow and every row below it through the DataSet's relations, and puts
 * that snapshot back when Rollback is called. StartTracking copies the rows into a schema clone of
 * the live DataSet. Rollback removes the live rows and imports the copies in their place. A
 * RowChanged handler on every table takes a new snapshot when a commit lands on a tracked position
 * in the current table, or on a row that descends from the current row. An optional UndoRedo chain
 * groups the rollback into one batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BRIVOVEX.Core.Utility.Undo {
    /// <summary>
    /// Sets the current row and all rows that have been edited since the StartTracking() function has been executed
    /// back to their original form prior to the edit.
    /// </summary>
    public class CancelTracker : IDisposable {

        /// <summary>
        /// The live row being guarded. It is replaced by its re-imported copy after Rollback, and
        /// by a committed row at a tracked position in the same table.
        /// </summary>
        DataRow _curRow;
        /// <summary>
        /// Root view for snapshotting and clearing. SetCurrentRowView sets it from _curRow.
        /// </summary>
        DataRowView _curRowView;
        /// <summary>
        /// Optional undo chain, owned by this tracker: Dispose disposes it too.
        /// </summary>
        UndoRedo _undoChain;
        /// <summary>
        /// Schema-only clone that holds the snapshot copies. Constraints are off so it can hold a
        /// partial set of rows without constraint checks.
        /// </summary>
        DataSet _tracker;
        DataSet _curDataSet;
        DataTable _curDataTable;

        public CancelTracker(DataRow Row) : this(Row, null) { }

        /// <summary>
        /// Row must belong to a table inside a DataSet, because Row.Table.DataSet is used right
        /// away.
        /// </summary>
        public CancelTracker(DataRow Row, UndoRedo UndoChain) {
            _tracker = Row.Table.DataSet.Clone();
            _tracker.EnforceConstraints = false;
            _curRow = Row;
            _undoChain = UndoChain;
            _curDataSet = Row.Table.DataSet;
            _curDataTable = Row.Table;
            BindRowEvents();
            SetCurrentRowView();
            _curRowIndex = GetDefaultViewIndex(Row);
            _curDataSet.Initialized += new EventHandler(_curDataSet_Initialized);
        }

        private int _curRowIndex = -1;
        /// <summary>
        /// Maps "TableName.index" to the snapshot copy, where index is the row's position in its
        /// table's DefaultView at snapshot time; for example, the third visible row of table Orders
        /// gives "Orders.2".
        /// </summary>
        private Dictionary<string, DataRow> _relativePositionTracker = new Dictionary<string, DataRow>();

        private void BindRowEvents() {
            foreach (DataTable table in _curDataSet.Tables) table.RowChanged += new DataRowChangeEventHandler(dataTable_RowChanged);
        }

        private void UnBindRowEvents() {
            foreach (DataTable table in _curDataSet.Tables) table.RowChanged -= new DataRowChangeEventHandler(dataTable_RowChanged);
        }

        /// <summary>
        /// Relations already followed during the current IsChildOf walk.
        /// </summary>
        private List<DataRelation> _relationTrack; // Use to avoid stack overflow caused by self referencing collections

        /// <summary>
        /// Climbs ParentRelations recursively and returns true when parentRow is a direct or
        /// indirect parent. Each relation is followed at most once per top-level call, so cyclic
        /// relations stop.
        /// </summary>
        private bool IsChildOf(DataRow childRow, DataRow parentRow, bool resetRelationTrack = true) {

            if (resetRelationTrack) _relationTrack = new List<DataRelation>();

            foreach (DataRelation relation in childRow.Table.ParentRelations) {

                // Deleted and detached rows have no usable parent rows, so they are skipped.
                if (_relationTrack.Contains(relation) || childRow.RowState == DataRowState.Deleted || childRow.RowState == DataRowState.Detached) continue;
                _relationTrack.Add(relation);

                DataRow[] rows = childRow.GetParentRows(relation);

                if (rows.Contains(parentRow)) return true;
                foreach (var child in rows) {
                    if (this.IsChildOf(child, parentRow, false)) return true;
                }


            }

            return false;
        }

        /// <summary>
        /// Only Commit actions are handled. A tracked position in the current table makes the
        /// committed row current, unless the stored copy is detached, and takes a new snapshot. A
        /// tracked position in another table does nothing. An untracked row that descends from
        /// _curRow also triggers a new snapshot.
        /// </summary>
        private void dataTable_RowChanged(object sender, DataRowChangeEventArgs e) {

            switch (e.Action) {
                case DataRowAction.Commit:
                    int rowIndex = GetDefaultViewIndex(e.Row);
                    string key = string.Format("{0}.{1}", e.Row.Table.TableName, rowIndex);
                    if (_relativePositionTracker.ContainsKey(key)) {

                        DataRow previousRow = _relativePositionTracker[key];

                        if (previousRow.RowState == DataRowState.Detached) return;

                        if (e.Row.Table == _curDataTable) {
                            _curRow = e.Row;
                            SetCurrentRowView();
                            StartTracking();
                        }

                    } else {
                        if (IsChildOf(e.Row, _curRow)) {
                            StartTracking();
                        }

                    }

                    break;
            }

        }

        private List<DataRow> _trackedRowRef;

        private void _curDataSet_Initialized(object sender, EventArgs e) {
        }

        /// <summary>
        /// Sets the current rows view from a new view of the data table
        /// </summary>
        private void SetCurrentRowView() {
            // The row-state filter includes Deleted, so a deleted current row is still found. If
            // no view matches, _curRowView keeps its old value.
            var dataView = new DataView(_curRow.Table, "", "", DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);
            foreach (DataRowView view in dataView) {
                if (view.Row == _curRow) {
                    _curRowView = view;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the position in DefaultView, which follows that view's sort and filter, or -1
        /// when the row is not shown.
        /// </summary>
        private int GetDefaultViewIndex(DataRow row) {
            int index = -1;
            foreach (DataRowView view in row.Table.DefaultView) {
                index++;
                if (view.Row == row) return index;
            }
            return -1;
        }

        /// <summary>
        /// Starts tracking the current row and all child rows if any edits are made
        /// </summary>
        public void StartTracking() {

            // Each call throws away the previous snapshot and position keys and starts again from
            // _curRowView.
            _relativePositionTracker.Clear();
            _tracker = _curDataSet.Clone();
            _tracker.EnforceConstraints = false;
            _trackedRowRef = new List<DataRow>();
            LogRowsIntoTracker(_curRowView);

        }

        /// <summary>
        /// Events are unbound so that the removals and imports below don't re-enter
        /// dataTable_RowChanged and take a new snapshot partway through. SetCurrentRowView then
        /// moves the view to the re-imported _curRow.
        /// </summary>
        public void Rollback() {
            if (_undoChain != null) _undoChain.StartBatch();
            UnBindRowEvents();
            ClearAllRelatedRows(_curRowView);
            ImportOriginalRows();
            SetCurrentRowView();
            BindRowEvents();
            if (_undoChain != null) _undoChain.EndBatch();
        }

        /// <summary>
        /// Works depth-first, clearing children before the row itself. Deleted rows are removed by
        /// AcceptChanges and Added rows by Delete. Detached rows are left alone. All other rows get
        /// Delete then AcceptChanges, so they leave no pending deletion.
        /// </summary>
        private void ClearAllRelatedRows(DataRowView RowView) {

            foreach (DataRelation relation in GetChildRelations(RowView.Row)) {
                var childView = new DataView(relation.ChildTable, "", "", DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);
                foreach (DataRowView child in childView) {
                    List<object> parentValues = new List<object>();
                    foreach (DataColumn column in relation.ParentColumns) parentValues.Add(RowView[column.ColumnName]);
                    List<object> childValues = new List<object>();
                    foreach (DataColumn column in relation.ChildColumns) childValues.Add(child[column.ColumnName]);

                    if (ArePrimaryKeysEqual(parentValues.ToArray(), childValues.ToArray())) ClearAllRelatedRows(child);
                }
            }

            // Commit logic is suppressed on the undo chain only while this row is removed.
            if (_undoChain != null) _undoChain.IgnoreCommitLogic = true;

            if (RowView.Row.RowState == DataRowState.Deleted) {
                RowView.Row.AcceptChanges();
            } else if (RowView.Row.RowState == DataRowState.Added) {
                RowView.Row.Delete();
            } else if (RowView.Row.RowState == DataRowState.Detached) {

            } else {
                RowView.Row.Delete();
                RowView.Row.AcceptChanges();
            }

            if (_undoChain != null) _undoChain.IgnoreCommitLogic = false;

        }

        /// <summary>
        /// Copies every snapshot row back into the live table of the same name. Constraints are
        /// turned off for the import and the previous setting is restored afterwards.
        /// </summary>
        private void ImportOriginalRows() {
            bool constraints;
            var dataSet = _curRow.Table.DataSet;
            constraints = dataSet.EnforceConstraints;
            dataSet.EnforceConstraints = false;
            foreach (DataTable table in _tracker.Tables) {
                var dataView = new DataView(table, "", "", DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);
                foreach (DataRowView rowView in dataView) {
                    var liveTable = dataSet.Tables[table.TableName];
                    liveTable.ImportRow(rowView.Row);
                    // The first snapshot row of the current table is the current row; its imported copy takes its place.
                    if (liveTable == _curDataTable && rowView.Row == table.Rows[0]) _curRow = liveTable.Rows[liveTable.Rows.Count - 1];
                }
            }
            dataSet.EnforceConstraints = constraints;
        }

        /// <summary>
        /// Copies a row, then recursively its children matched by key values. _trackedRowRef stops
        /// a row from being copied twice when relations converge or loop.
        /// </summary>
        private void LogRowsIntoTracker(DataRowView RowView) {

            if (_trackedRowRef.Contains(RowView.Row)) return;

            _tracker.Tables[RowView.Row.Table.TableName].ImportRow(RowView.Row);
            _trackedRowRef.Add(RowView.Row);
            var trackerTable = _tracker.Tables[RowView.Row.Table.TableName];
            string trackerKey = string.Format("{0}.{1}", RowView.Row.Table.TableName, GetDefaultViewIndex(RowView.Row));
            // Only the first row seen at a position keeps the key.
            if (!_relativePositionTracker.ContainsKey(trackerKey)) _relativePositionTracker.Add(trackerKey, trackerTable.Rows[trackerTable.Rows.Count - 1]);

            foreach (DataRelation relation in GetChildRelations(RowView.Row)) {
                var childView = new DataView(relation.ChildTable, "", "", DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);
                foreach (DataRowView child in childView) {
                    List<object> parentValues = new List<object>();
                    foreach (DataColumn column in relation.ParentColumns) parentValues.Add(RowView[column.ColumnName]);
                    List<object> childValues = new List<object>();
                    foreach (DataColumn column in relation.ChildColumns) childValues.Add(child[column.ColumnName]);

                    if (ArePrimaryKeysEqual(parentValues.ToArray(), childValues.ToArray())) LogRowsIntoTracker(child);
                }
            }

        }

        /// <summary>
        /// Collects the relations in the whole DataSet whose parent table is the row's table.
        /// </summary>
        private DataRelation[] GetChildRelations(DataRow Row) {
            List<DataRelation> childXmlRelations = new List<DataRelation>();
            foreach (DataRelation relation in Row.Table.DataSet.Relations) {
                if (relation.ParentTable == Row.Table) {
                    childXmlRelations.Add(relation);
                }
            }
            return childXmlRelations.ToArray();
        }

        /// <summary>
        /// Compares values as strings, so int 5 equals "5" and null equals DBNull. Arrays of
        /// different lengths never match, and two empty arrays do.
        /// </summary>
        private bool ArePrimaryKeysEqual(object[] Compare1, object[] Compare2) {

            if (Compare1.Length != Compare2.Length) return false;

            for (int i = 0; i < Compare1.Length; i++) {
                if (Convert.ToString(Compare1[i]) != Convert.ToString(Compare2[i])) return false;
            }

            return true;

        }

        #region IDisposable

        private bool _disposed = false;

        ~CancelTracker() {
            this.Dispose(false);
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup runs only on an explicit Dispose. The finalizer path just sets _disposed.
        /// </summary>
        private void Dispose(bool Disposing) {
            if (!_disposed) {

                if (Disposing) {

                    if (_undoChain != null) _undoChain.Dispose();
                    _curRow = null;
                    _curRowView = null;
                    _undoChain = null;
                    _tracker = null;
                    // Must run before _curDataSet is set to null, because it loops over that
                    // DataSet's tables.
                    this.UnBindRowEvents();
                    _curDataSet = null;
                    _curDataTable = null;

                }

                _disposed = true;
            }
        }

        #endregion


    }
}
