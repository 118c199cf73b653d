/*
 * Holds an ad hoc report, its columns and the data dictionary entries that describe them, as one
 * typed DataSet. The constructor adds four tables and then three relations that chain them. Report
 * rows link to column rows by AdhocReportID, column rows to dictionary table rows by
 * LogicalTableName, and dictionary table rows to field rows by DictionaryTableID. Row classes read
 * and write cells by column name, and their navigation methods walk those relations, so code can
 * go from a report column to the dictionary table it names and from there to that table's fields.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport
{
    /// <summary>
    /// What a report offers (GetReportDetails): the report, its columns, and the dictionary tables and
    /// fields those columns come from (title, description and data type of each field).
    /// </summary>
    [Serializable]
    public class dsdAdhocReportDetails : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so a serialized copy carries the table and relation layout
        /// along with the data unless a caller switches the mode through the property below.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAdhocReportDetails()
        {
            // Builds the tables and relations on a new instance. Running InitializeDerivedDataSet
            // a second time on the same set would add tables whose names are already in the Tables
            // collection, and the collection rejects that.
            InitializeDerivedDataSet();
        }

        protected dsdAdhocReportDetails(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// The mode lives in this class's own field, so the value read back is the last one a
        /// caller set, starting from IncludeSchema.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // All four tables must be in the set before any relation is added. The relation calls
            // reach their columns through the table properties, which look tables up by name and
            // would give null for a table not yet added.
            DataSetName = "dsdAdhocReportDetails";
            Tables.Add(new AdhocReportDataTable());
            Tables.Add(new AdhocReportColumnDataTable());
            Tables.Add(new DictionaryTableDataTable());
            Tables.Add(new DictionaryTableFieldDataTable());
            // Created with constraints, so AdhocReportID must be unique among report rows. While
            // constraints are enforced, each column row's AdhocReportID must match a report row or
            // be null.
            Relations.Add("FK_AdhocReport_AdhocReportColumn", AdhocReport.Columns["AdhocReportID"], AdhocReportColumn.Columns["AdhocReportID"]);
            // The false argument creates no constraints. That lets several column rows share one
            // LogicalTableName and lets a column name a table that has no dictionary row, both of
            // which a constrained relation would refuse. The column table is the parent side here,
            // so dictionary rows are found as children of a column.
            Relations.Add("FK_AdhocReportColumn_DictionaryTable", AdhocReportColumn.Columns["LogicalTableName"], DictionaryTable.Columns["LogicalTableName"], false);
            // Constrained like the first relation: DictionaryTableID is unique among dictionary
            // tables, and each field row's DictionaryTableID must point at one of them or be null.
            Relations.Add("FK_DictionaryTable_DictionaryTableField", DictionaryTable.Columns["DictionaryTableID"], DictionaryTableField.Columns["DictionaryTableID"]);
        }

        /// <summary>
        /// Each table property casts the table stored under the name its table class passes to its
        /// base constructor. This string and that name must stay identical, or the lookup finds
        /// nothing.
        /// </summary>
        public AdhocReportDataTable AdhocReport
        {
            get { return (AdhocReportDataTable)Tables["AdhocReport"]; }
        }

        public AdhocReportColumnDataTable AdhocReportColumn
        {
            get { return (AdhocReportColumnDataTable)Tables["AdhocReportColumn"]; }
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
        public class AdhocReportDataTable : TypedTable<AdhocReportRow>
        {
            public AdhocReportDataTable() : base("AdhocReport")
            {
                // AddAdhocReportRow passes its values by position, so this column order is also
                // the argument order of AddRow.
                AddColumn("AdhocReportID", typeof(long), true);
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("RootLogicalTableName", typeof(string));
            }

            public AdhocReportRow AddAdhocReportRow(long AdhocReportID, string Name, string Description, string RootLogicalTableName)
            {
                // The caller supplies the ID here, with no generated slot. For example,
                // AddAdhocReportRow(5, ...) yields a report row under which column rows with
                // AdhocReportID 5 are reached.
                return AddRow(AdhocReportID, Name, Description, RootLogicalTableName);
            }
        }

        public class AdhocReportRow : TypedRow
        {
            public AdhocReportRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportID
            {
                get { return Get<long>("AdhocReportID"); }
                set { Set("AdhocReportID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public string RootLogicalTableName
            {
                get { return Get<string>("RootLogicalTableName"); }
                set { Set("RootLogicalTableName", value); }
            }
        }

        [Serializable]
        public class AdhocReportColumnDataTable : TypedTable<AdhocReportColumnRow>
        {
            public AdhocReportColumnDataTable() : base("AdhocReportColumn")
            {
                // Only AdhocReportID and LogicalTableName tie a column row to other tables.
                // FieldName, RelationPath, DisplayOrder and the flags take part in no relation and
                // are checked by nothing in this schema.
                AddColumn("AdhocReportColumnID", typeof(long), true);
                AddColumn("AdhocReportID", typeof(long));
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("FieldName", typeof(string));
                AddColumn("DisplayOrder", typeof(int));
                AddColumn("IsRequired", typeof(bool));
                AddColumn("IsSearchable", typeof(bool));
                AddColumn("IsDisplayable", typeof(bool));
                AddColumn("UseAlternateTitle", typeof(bool));
                AddColumn("AlternateTitle", typeof(string));
                AddColumn("UseAlternateDescription", typeof(bool));
                AddColumn("AlternateDescription", typeof(string));
                AddColumn("RelationPath", typeof(string));
            }
        }

        public class AdhocReportColumnRow : TypedRow
        {
            public AdhocReportColumnRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportColumnID
            {
                get { return Get<long>("AdhocReportColumnID"); }
                set { Set("AdhocReportColumnID", value); }
            }

            public long AdhocReportID
            {
                get { return Get<long>("AdhocReportID"); }
                set { Set("AdhocReportID", value); }
            }

            public string LogicalTableName
            {
                get { return Get<string>("LogicalTableName"); }
                set { Set("LogicalTableName", value); }
            }

            public string FieldName
            {
                get { return Get<string>("FieldName"); }
                set { Set("FieldName", value); }
            }

            public int DisplayOrder
            {
                get { return Get<int>("DisplayOrder"); }
                set { Set("DisplayOrder", value); }
            }

            public bool IsRequired
            {
                get { return Get<bool>("IsRequired"); }
                set { Set("IsRequired", value); }
            }

            public bool IsSearchable
            {
                get { return Get<bool>("IsSearchable"); }
                set { Set("IsSearchable", value); }
            }

            public bool IsDisplayable
            {
                get { return Get<bool>("IsDisplayable"); }
                set { Set("IsDisplayable", value); }
            }

            public bool UseAlternateTitle
            {
                get { return Get<bool>("UseAlternateTitle"); }
                set { Set("UseAlternateTitle", value); }
            }

            public string AlternateTitle
            {
                get { return Get<string>("AlternateTitle"); }
                set { Set("AlternateTitle", value); }
            }

            public bool UseAlternateDescription
            {
                get { return Get<bool>("UseAlternateDescription"); }
                set { Set("UseAlternateDescription", value); }
            }

            public string AlternateDescription
            {
                get { return Get<string>("AlternateDescription"); }
                set { Set("AlternateDescription", value); }
            }

            public string RelationPath
            {
                get { return Get<string>("RelationPath"); }
                set { Set("RelationPath", value); }
            }

            /// <summary>
            /// Follows the unconstrained relation and returns the dictionary table rows whose
            /// LogicalTableName equals this column's. For example, a column naming "Orders" gets
            /// the dictionary row whose LogicalTableName is "Orders". FieldName plays no part in
            /// the match, so this column's own field is picked from that row's
            /// GetDictionaryTableFieldRows by comparing FieldName.
            /// </summary>
            public DictionaryTableRow[] GetDictionaryTableRows()
            {
                return Children<DictionaryTableRow>("FK_AdhocReportColumn_DictionaryTable");
            }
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

            /// <summary>
            /// Returns the field rows whose DictionaryTableID equals this row's, through the
            /// constrained relation.
            /// </summary>
            public DictionaryTableFieldRow[] GetDictionaryTableFieldRows()
            {
                return Children<DictionaryTableFieldRow>("FK_DictionaryTable_DictionaryTableField");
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
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("DataType", typeof(string));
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

            public string DataType
            {
                get { return Get<string>("DataType"); }
                set { Set("DataType", value); }
            }

            /// <summary>
            /// Walks the same relation upward, from a field row to the dictionary table row whose
            /// DictionaryTableID it carries.
            /// </summary>
            public DictionaryTableRow DictionaryTableRow
            {
                get { return Parent<DictionaryTableRow>("FK_DictionaryTable_DictionaryTableField"); }
            }
        }
    }
}
