using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Shared plumbing of the hand-written typed data sets (dsd*): a table whose rows are of type TRow.
    /// The data set classes derive from DataSet directly and override SchemaSerializationMode, so that
    /// CompressDataSetSurrogate sends them without their schema; each one builds its tables in
    /// InitializeDerivedDataSet.
    /// </summary>
    [Serializable]
    public abstract class TypedTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        protected TypedTable(string tableName)
        {
            TableName = tableName;
        }

        protected TypedTable(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public TRow this[int index]
        {
            get { return (TRow)Rows[index]; }
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        /// <summary>Adds a column of the given type; key columns make up the primary key in the order added.</summary>
        protected DataColumn AddColumn(string name, Type type, bool key = false)
        {
            var column = Columns.Add(name, type);
            if (key)
            {
                var primaryKey = new DataColumn[PrimaryKey.Length + 1];
                PrimaryKey.CopyTo(primaryKey, 0);
                primaryKey[primaryKey.Length - 1] = column;
                PrimaryKey = primaryKey;
            }
            return column;
        }

        /// <summary>Adds a descending auto-increment key column, as the data sets' new rows use negative IDs.</summary>
        protected DataColumn AddIdentity(string name)
        {
            var column = AddColumn(name, typeof(long), true);
            column.AutoIncrement = true;
            column.AutoIncrementSeed = -1;
            column.AutoIncrementStep = -1;
            return column;
        }

        public TRow NewTypedRow()
        {
            return (TRow)NewRow();
        }

        /// <summary>Adds a row made of the given values, in column order; a null value leaves the column's default.</summary>
        protected TRow AddRow(params object[] values)
        {
            var row = NewTypedRow();
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                    row[i] = values[i];
            }
            Rows.Add(row);
            return row;
        }

        protected TRow FindRow(params object[] keys)
        {
            return (TRow)Rows.Find(keys);
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return (TRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { builder }, null);
        }

        protected override DataTable CreateInstance()
        {
            return (DataTable)Activator.CreateInstance(GetType(), true);
        }
    }

    /// <summary>
    /// Shared plumbing of the typed rows: typed reads that return the column's default for DBNull,
    /// and the parent and child row look-ups by relation name.
    /// </summary>
    public abstract class TypedRow : DataRow
    {
        protected TypedRow(DataRowBuilder builder) : base(builder)
        {
        }

        protected T Get<T>(string column)
        {
            var value = this[column];
            return value == DBNull.Value ? default(T) : (T)value;
        }

        protected void Set(string column, object value)
        {
            this[column] = value ?? DBNull.Value;
        }

        protected T Parent<T>(string relation) where T : DataRow
        {
            return (T)GetParentRow(relation);
        }

        protected T[] Children<T>(string relation) where T : DataRow
        {
            var rows = GetChildRows(relation);
            var result = new T[rows.Length];
            rows.CopyTo(result, 0);
            return result;
        }

        private readonly Dictionary<string, bool> _focusFields = new Dictionary<string, bool>();

        /// <summary>
        /// The columns a validation asked to focus, by column name (set by the parts'
        /// RefreshValidationFocus).
        /// </summary>
        public Dictionary<string, bool> FocusFields
        {
            get { return _focusFields; }
        }
    }
}
