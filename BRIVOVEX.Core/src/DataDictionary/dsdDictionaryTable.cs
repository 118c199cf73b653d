/*
 * Builds a smaller typed DataSet for a single dictionary table. InitializeDerivedDataSet adds
 * DictionaryPrefix, DictionaryTable and DictionaryTableField, and links only the last two through
 * FK_DictionaryTableField_DictionaryTable. Its nested table and row classes share names with those
 * in dsdDictionary but are separate types with fewer columns, so a row of one set is not a row
 * type of the other.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.DataDictionary
{
    /// <summary>
    /// One table of a data dictionary with its fields, and the logical name prefix of its database.
    /// </summary>
    [Serializable]
    public class dsdDictionaryTable : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serialization writes the schema with the data.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdDictionaryTable()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDictionaryTable(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDictionaryTable";
            // DictionaryPrefix takes part in no relation, so its rows stand apart from the table
            // and its fields.
            Tables.Add(new DictionaryPrefixDataTable());
            Tables.Add(new DictionaryTableDataTable());
            Tables.Add(new DictionaryTableFieldDataTable());
            // Added after the tables it joins, since its columns come through the typed
            // properties. It also puts a unique constraint on DictionaryTableID and, while
            // constraints are enforced, rejects a field whose DictionaryTableID matches no table
            // row.
            Relations.Add("FK_DictionaryTableField_DictionaryTable", DictionaryTable.Columns["DictionaryTableID"], DictionaryTableField.Columns["DictionaryTableID"]);
        }

        public DictionaryPrefixDataTable DictionaryPrefix
        {
            get { return (DictionaryPrefixDataTable)Tables["DictionaryPrefix"]; }
        }

        public DictionaryTableDataTable DictionaryTable
        {
            get { return (DictionaryTableDataTable)Tables["DictionaryTable"]; }
        }

        public DictionaryTableFieldDataTable DictionaryTableField
        {
            get { return (DictionaryTableFieldDataTable)Tables["DictionaryTableField"]; }
        }

        [Serializable]
        public class DictionaryPrefixDataTable : TypedTable<DictionaryPrefixRow>
        {
            public DictionaryPrefixDataTable() : base("DictionaryPrefix")
            {
                AddColumn("LogicalNamePrefix", typeof(string));
            }
        }

        [Serializable]
        public class DictionaryTableDataTable : TypedTable<DictionaryTableRow>
        {
            public DictionaryTableDataTable() : base("DictionaryTable")
            {
                // Unlike dsdDictionary, the ID columns here are declared with AddColumn rather
                // than AddIdentity.
                AddColumn("DictionaryTableID", typeof(long), true);
                AddColumn("TableName", typeof(string));
            }
        }

        [Serializable]
        public class DictionaryTableFieldDataTable : TypedTable<DictionaryTableFieldRow>
        {
            public DictionaryTableFieldDataTable() : base("DictionaryTableField")
            {
                AddColumn("DictionaryTableFieldID", typeof(long), true);
                AddColumn("DictionaryTableID", typeof(long));
                AddColumn("FieldName", typeof(string));
            }
        }

        public class DictionaryPrefixRow : TypedRow
        {
            public DictionaryPrefixRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string LogicalNamePrefix
            {
                get { return Get<string>("LogicalNamePrefix"); }
                set { Set("LogicalNamePrefix", value); }
            }
        }

        public class DictionaryTableRow : TypedRow
        {
            public DictionaryTableRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string TableName
            {
                get { return Get<string>("TableName"); }
                set { Set("TableName", value); }
            }

            /// <summary>
            /// Fields whose DictionaryTableID equals this table's, through the only relation in the
            /// set.
            /// </summary>
            public DictionaryTableFieldRow[] GetDictionaryTableFieldRows()
            {
                return Children<DictionaryTableFieldRow>("FK_DictionaryTableField_DictionaryTable");
            }
        }

        public class DictionaryTableFieldRow : TypedRow
        {
            public DictionaryTableFieldRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DictionaryTableFieldID
            {
                get { return Get<long>("DictionaryTableFieldID"); }
                set { Set("DictionaryTableFieldID", value); }
            }

            public string FieldName
            {
                get { return Get<string>("FieldName"); }
                set { Set("FieldName", value); }
            }
        }
    }
}
