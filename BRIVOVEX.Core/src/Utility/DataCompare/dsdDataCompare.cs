/*
 * Holds a DataSet with one table, DataCompare, which has three string columns: column name,
 * original value and proposed value. The default constructor runs InitializeDerivedDataSet, which
 * names the set and adds the table. The DataCompare property then finds the table by the name
 * "DataCompare" passed to the table's base constructor. Rows go in through AddDataCompareRow and
 * are read through DataCompareRow's properties, which reach their cells by column name through Get
 * and Set.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Utility.DataCompare
{
    /// <summary>
    /// The compare dialog's rows: one per column of each data row, with its original and its
    /// proposed (current) value as text.
    /// </summary>
    [Serializable]
    public class dsdDataCompare : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serializing writes the schema with the data unless a caller
        /// changes it through the override below.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdDataCompare()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDataCompare(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDataCompare";
            Tables.Add(new DataCompareDataTable());
        }

        public DataCompareDataTable DataCompare
        {
            // A cast of a missing table yields null rather than throwing, so this is null when no
            // table has that name.
            get { return (DataCompareDataTable)Tables["DataCompare"]; }
        }

        [Serializable]
        public class DataCompareDataTable : TypedTable<DataCompareRow>
        {
            public DataCompareDataTable() : base("DataCompare")
            {
                // AddDataCompareRow relies on this column order.
                AddColumn("ColumnName", typeof(string));
                AddColumn("OriginalValue", typeof(string));
                AddColumn("ProposedValue", typeof(string));
            }

            public DataCompareRow AddDataCompareRow(string ColumnName, string OriginalValue, string ProposedValue)
            {
                // Values go to AddRow in the column order set in the constructor, so the argument
                // order matters: name, original, proposed.
                return AddRow(ColumnName, OriginalValue, ProposedValue);
            }
        }

        public class DataCompareRow : TypedRow
        {
            public DataCompareRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ColumnName
            {
                get { return Get<string>("ColumnName"); }
                set { Set("ColumnName", value); }
            }

            public string OriginalValue
            {
                get { return Get<string>("OriginalValue"); }
                set { Set("OriginalValue", value); }
            }

            public string ProposedValue
            {
                get { return Get<string>("ProposedValue"); }
                set { Set("ProposedValue", value); }
            }
        }
    }
}
