using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Brings the data the server returns (the source) into the data set the editors are bound to
    /// (the target), keeping the target's row objects where rows match.
    /// </summary>
    public static class DataSetMerge
    {
        /// <summary>
        /// MergeInclusive: source rows update the target rows with the same primary key, or are
        /// added. MergeExclusive: the same, then target rows the source lacks are removed.
        /// Replace: the target's rows take the source's values row by row, in order.
        /// </summary>
        public static void MergeTables(DataTable source, DataTable target, MergeType type = MergeType.MergeExclusive)
        {
            if (type == MergeType.Replace)
            {
                for (int i = 0; i < source.Rows.Count; i++)
                {
                    if (i < target.Rows.Count)
                        MergeRow(source.Rows[i], target.Rows[i]);
                    else
                        target.ImportRow(source.Rows[i]);
                }
                while (target.Rows.Count > source.Rows.Count)
                    target.Rows.RemoveAt(target.Rows.Count - 1);
                return;
            }

            TakeNewKeys(source, target);
            target.Merge(source, false, MissingSchemaAction.Ignore);

            if (type == MergeType.MergeExclusive && target.PrimaryKey.Length > 0)
            {
                HashSet<string> sourceKeys = new HashSet<string>(source.Rows.Cast<DataRow>()
                    .Where(x => x.RowState != DataRowState.Deleted)
                    .Select(x => GetKey(x, target.PrimaryKey.Select(c => source.Columns[c.ColumnName]).ToArray(), DataRowVersion.Current)));
                foreach (DataRow row in target.Rows.Cast<DataRow>().ToArray())
                {
                    DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                    if (sourceKeys.Contains(GetKey(row, target.PrimaryKey, version)))
                        continue;
                    if (row.RowState == DataRowState.Deleted)
                        row.AcceptChanges();
                    else
                        target.Rows.Remove(row);
                }
            }
        }

        /// <summary>Merges every table of source into the target's table of the same name (MergeExclusive).</summary>
        public static void MergeDataSet(DataSet source, DataSet target)
        {
            foreach (DataTable table in source.Tables)
            {
                if (target.Tables.Contains(table.TableName))
                    MergeTables(table, target.Tables[table.TableName], MergeType.MergeExclusive);
            }
        }

        /// <summary>Copies the values of the columns both rows have from source into target.</summary>
        public static void MergeRow(DataRow source, DataRow target)
        {
            foreach (DataColumn column in target.Table.Columns)
            {
                if (column.Expression != "" || !source.Table.Columns.Contains(column.ColumnName))
                    continue;
                object value = source[column.ColumnName];
                if (!Equals(target[column], value))
                    target[column] = value;
            }
        }

        /// <summary>Copies source's values into target and adds target to its table when it is not in one yet.</summary>
        public static void CopyRow(DataRow source, DataRow target)
        {
            MergeRow(source, target);
            if (target.RowState == DataRowState.Detached)
                target.Table.Rows.Add(target);
        }

        /// <summary>
        /// New target rows carry temporary keys (or a copy's old ones), the server's copies of them the
        /// keys it gave them: the target rows whose key the source lacks, changes accepted or not, take
        /// those keys in order (their child rows follow), so that the merge updates them in place
        /// instead of adding second rows.
        /// </summary>
        private static void TakeNewKeys(DataTable source, DataTable target)
        {
            if (target.PrimaryKey.Length != 1 || !target.PrimaryKey[0].AutoIncrement || !source.Columns.Contains(target.PrimaryKey[0].ColumnName))
                return;
            DataColumn targetKey = target.PrimaryKey[0];
            DataColumn sourceKey = source.Columns[targetKey.ColumnName];
            HashSet<string> targetKeys = new HashSet<string>(target.Rows.Cast<DataRow>()
                .Where(x => x.RowState != DataRowState.Deleted).Select(x => Convert.ToString(x[targetKey])));
            HashSet<string> sourceKeys = new HashSet<string>(source.Rows.Cast<DataRow>()
                .Where(x => x.RowState != DataRowState.Deleted).Select(x => Convert.ToString(x[sourceKey])));
            DataRow[] newSourceRows = source.Rows.Cast<DataRow>()
                .Where(x => x.RowState != DataRowState.Deleted && !targetKeys.Contains(Convert.ToString(x[sourceKey]))).ToArray();
            DataRow[] newTargetRows = target.Rows.Cast<DataRow>()
                .Where(x => x.RowState != DataRowState.Deleted && !sourceKeys.Contains(Convert.ToString(x[targetKey]))).ToArray();
            for (int i = 0; i < newSourceRows.Length && i < newTargetRows.Length; i++)
            {
                bool accepted = newTargetRows[i].RowState == DataRowState.Unchanged;
                newTargetRows[i][targetKey] = newSourceRows[i][sourceKey];
                // The merge finds a changed row by its original key: an accepted row keeps the new one as its own.
                if (accepted)
                    newTargetRows[i].AcceptChanges();
            }
        }

        private static string GetKey(DataRow row, DataColumn[] columns, DataRowVersion version)
        {
            return string.Join("\u0001", columns.Select(c => Convert.ToString(row[c, version])));
        }
    }
}
