/*
 * Defines a typed DataSet of two tables, DictionaryTable and DictionaryTableField, linked by a
 * relation on DictionaryTableID. InitializeDerivedDataSet adds both tables and then the relation.
 * Each field row reaches its owning table row through DictionaryTableRow, which names that same
 * relation. Row properties read and write columns through the inherited Get and Set helpers.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport
{
    /// <summary>
    /// The dictionary tables and fields a report can draw on (GetAvailableFields, GetAllAvailableFields).
    /// </summary>
    [Serializable]
    public class dsdAvailFields : DataSet
    {
        /// <summary>
        /// The mode is kept here rather than in the base DataSet and starts at IncludeSchema, so
        /// serialized output includes the schema, and with it the relation, unless a caller sets
        /// another mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAvailFields()
        {
            // This builds both tables and their relation; without it the DictionaryTable and
            // DictionaryTableField properties return null.
            InitializeDerivedDataSet();
        }

        protected dsdAvailFields(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAvailFields";
            Tables.Add(new DictionaryTableDataTable());
            Tables.Add(new DictionaryTableFieldDataTable());
            // This must follow both Tables.Add calls, because it takes its columns from the
            // DictionaryTable and DictionaryTableField properties, which look the tables up by
            // name. This Add overload also creates constraints. DictionaryTableID must be unique
            // in DictionaryTable. While constraints are enforced, a field row whose
            // DictionaryTableID, say 7, matches no table row is rejected. Deleting a table row
            // also deletes its field rows.
            Relations.Add("FK_DictionaryTable_DictionaryTableField", DictionaryTable.Columns["DictionaryTableID"], DictionaryTableField.Columns["DictionaryTableID"]);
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
        public class DictionaryTableDataTable : TypedTable<DictionaryTableRow>
        {
            public DictionaryTableDataTable() : base("DictionaryTable")
            {
                AddColumn("DictionaryTableID", typeof(long), true);
                AddColumn("LogicalTableName", typeof(string));
            }
        }

        public class DictionaryTableRow : TypedRow
        {
            public DictionaryTableRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DictionaryTableID
            {
                get { return Get<long>("DictionaryTableID"); }
                set { Set("DictionaryTableID", value); }
            }

            public string LogicalTableName
            {
                get { return Get<string>("LogicalTableName"); }
                set { Set("LogicalTableName", value); }
            }
        }

        [Serializable]
        public class DictionaryTableFieldDataTable : TypedTable<DictionaryTableFieldRow>
        {
            public DictionaryTableFieldDataTable() : base("DictionaryTableField")
            {
                AddColumn("DictionaryTableFieldID", typeof(long), true);
                // This is the child side of the relation, and its type must match the parent
                // DictionaryTableID column, or creating the relation fails.
                AddColumn("DictionaryTableID", typeof(long));
                AddColumn("FieldName", typeof(string));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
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

            public long DictionaryTableID
            {
                get { return Get<long>("DictionaryTableID"); }
                set { Set("DictionaryTableID", value); }
            }

            public string FieldName
            {
                get { return Get<string>("FieldName"); }
                set { Set("FieldName", value); }
            }

            public string Title
            {
                get { return Get<string>("Title"); }
                set { Set("Title", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public DictionaryTableRow DictionaryTableRow
            {
                // This relies on the relation name registered in InitializeDerivedDataSet, so
                // renaming it in only one place breaks the link.
                get { return Parent<DictionaryTableRow>("FK_DictionaryTable_DictionaryTableField"); }
            }
        }
    }
}
