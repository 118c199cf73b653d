using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Data;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Binds the parts' CollectionViewSources to data tables and rows, reads the current row back,
    /// and gives new or copied rows their default values.
    /// </summary>
    public static class DataSetHelper
    {
        #region View sources

        public static void SetDataSource(object viewSource, object source)
        {
            ((CollectionViewSource)viewSource).Source = source;
        }

        /// <summary>
        /// Shows the row in the part's DataContext through viewSource: the view runs over the row's
        /// table and the row is made its current item. A part whose DataContext is no row (a table,
        /// or none) sets its own source.
        /// </summary>
        public static void SetPartView(FrameworkElement part, object viewSource)
        {
            DataRow row = part.DataContext as DataRow ?? (part.DataContext as DataRowView)?.Row;
            if (row == null)
                return;
            SetDataSource(viewSource, GetViewFromRow(row).DataView);
            SetCurrentRowOnViewSource(viewSource, row);
        }

        /// <summary>Makes row (a DataRow or a DataRowView of any view) the current item of viewSource.</summary>
        public static void SetCurrentRowOnViewSource(object viewSource, object row)
        {
            ICollectionView view = ((CollectionViewSource)viewSource).View;
            DataRow dataRow = row as DataRow ?? ((DataRowView)row).Row;
            foreach (object item in view)
            {
                DataRowView rowView = item as DataRowView;
                if (rowView != null && rowView.Row == dataRow)
                {
                    view.MoveCurrentTo(item);
                    return;
                }
            }
        }

        /// <summary>The row of the current item of viewSource, or null when there is none.</summary>
        public static T GetDataRowFromViewSource<T>(object viewSource) where T : DataRow
        {
            ICollectionView view = ((CollectionViewSource)viewSource).View;
            if (view == null)
                return null;
            DataRowView rowView = view.CurrentItem as DataRowView;
            return rowView != null ? rowView.Row as T : view.CurrentItem as T;
        }

        public static DataView GetDataViewFromViewSource(object viewSource)
        {
            return (DataView)((CollectionViewSource)viewSource).View.SourceCollection;
        }

        public static T GetDataTableFromViewSource<T>(object viewSource) where T : DataTable
        {
            return (T)GetDataViewFromViewSource(viewSource).Table;
        }

        /// <summary>The DataRowView of row in its table's default view.</summary>
        public static DataRowView GetViewFromRow(DataRow row)
        {
            foreach (DataRowView rowView in row.Table.DefaultView)
            {
                if (rowView.Row == row)
                    return rowView;
            }
            return null;
        }

        public static int GetRowIndexInDataView(DataRow row, DataView view)
        {
            for (int i = 0; i < view.Count; i++)
            {
                if (view[i].Row == row)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Makes the controls bound to viewSource read their values again: the current item is left
        /// and taken again.
        /// </summary>
        public static void ResetViewSource(object viewSource)
        {
            ICollectionView view = ((CollectionViewSource)viewSource).View;
            if (view == null)
                return;
            object current = view.CurrentItem;
            view.MoveCurrentToPosition(-1);
            view.MoveCurrentTo(current);
        }

        /// <summary>
        /// Commits pending edits: those of a view source's view, which is then refreshed, or those
        /// of a row or row view (a part's DataContext). Other values are left alone.
        /// </summary>
        public static void RefreshViewSource(object source)
        {
            if (source is CollectionViewSource)
            {
                ICollectionView view = ((CollectionViewSource)source).View;
                if (view == null)
                    return;
                IEditableCollectionView editableView = view as IEditableCollectionView;
                if (editableView != null)
                {
                    if (editableView.IsAddingNew)
                        editableView.CommitNew();
                    if (editableView.IsEditingItem)
                        editableView.CommitEdit();
                }
                view.Refresh();
            }
            else if (source is DataRowView)
            {
                ((DataRowView)source).EndEdit();
            }
            else if (source is DataRow)
            {
                DataRow row = (DataRow)source;
                if (row.HasVersion(DataRowVersion.Proposed))
                    row.EndEdit();
            }
        }

        #endregion

        #region Rows

        public static T GetRowByIndex<T>(TypedTableBase<T> table, int index) where T : DataRow
        {
            return (T)table.Rows[index];
        }

        /// <summary>
        /// Adds a new row to table, under parentRow when one is given. With defaultColumns the row
        /// gets the values of DefaultRow; otherwise only the schema's own defaults.
        /// </summary>
        public static DataRow AddRow(DataTable table, DataRow parentRow = null, bool defaultColumns = true)
        {
            DataRow row = defaultColumns ? DefaultRow(table) : table.NewRow();
            if (parentRow != null)
            {
                foreach (DataRelation relation in table.ParentRelations)
                {
                    if (relation.ParentTable == parentRow.Table)
                    {
                        row.SetParentRow(parentRow, relation);
                        break;
                    }
                }
            }
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// A new row of table (not yet added) whose columns hold their defaults, apart from the
        /// auto-increment, computed and foreign-key columns.
        /// </summary>
        public static DataRow DefaultRow(DataTable table)
        {
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                if (column.AutoIncrement || column.Expression != "" || IsForeignKey(column))
                    continue;
                DefaultColumn(row, column, false);
            }
            return row;
        }

        /// <summary>Gives the columns of every row of table their defaults, as on a copy that becomes a new record.</summary>
        public static void DefaultColumns(DataTable table, params DataColumn[] columns)
        {
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                foreach (DataColumn column in columns)
                    DefaultColumn(row, column);
            }
        }

        /// <summary>
        /// Sets the column's default: a new value for an auto-increment column, else the schema's
        /// DefaultValue, else the type's empty value ("", 0, false, now). With overwrite false only a
        /// DBNull value is replaced.
        /// </summary>
        public static void DefaultColumn(DataRow row, DataColumn column, bool overwrite = true)
        {
            if (!overwrite && row[column] != DBNull.Value)
                return;
            if (column.AutoIncrement)
                row[column] = column.Table.NewRow()[column];
            else if (column.DefaultValue != DBNull.Value)
                row[column] = column.DefaultValue;
            else
                row[column] = GetEmptyValue(column.DataType);
        }

        private static object GetEmptyValue(Type type)
        {
            if (type == typeof(string))
                return "";
            if (type == typeof(bool))
                return false;
            if (type == typeof(DateTime))
                return DateTime.Now;
            if (type == typeof(TimeSpan))
                return TimeSpan.Zero;
            if (type == typeof(Guid))
                return Guid.Empty;
            if (type == typeof(byte[]))
                return new byte[0];
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(0, type);
            return DBNull.Value;
        }

        private static bool IsForeignKey(DataColumn column)
        {
            foreach (DataRelation relation in column.Table.ParentRelations)
            {
                if (Array.IndexOf(relation.ChildColumns, column) >= 0)
                    return true;
            }
            return false;
        }

        #endregion

        #region Data sets

        /// <summary>Marks every row of ds Added, so that a copy is saved as new records; deleted rows go.</summary>
        public static void SetAdded(DataSet ds)
        {
            ds.AcceptChanges();
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataRow row in table.Rows)
                    row.SetAdded();
            }
        }

        public static bool HasChanges(DataSet ds)
        {
            return ds.HasChanges();
        }

        public static void ClearAllDataSetErrors(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataRow row in table.Rows)
                    row.ClearErrors();
            }
        }

        #endregion
    }
}
