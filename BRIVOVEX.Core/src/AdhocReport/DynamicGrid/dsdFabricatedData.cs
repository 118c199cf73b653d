/*
 * Two tables with no relation between them, filled in code rather than loaded: GridColumns holds
 * columns with their display and sort settings, and AvailGridColumns holds report columns with an
 * IsSelected flag for picking. The public constructor builds both through
 * InitializeDerivedDataSet, while the serialization constructor adds none itself. Each typed row
 * property reads and writes through Get and Set by column name, so the strings in the properties
 * must match the names given to AddColumn.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
    /// <summary>
    /// Client-built column lists of the dynamic grid dialogs: the grid's columns (with their sort order) and the columns offered for picking.
    /// </summary>
    [Serializable]
    public class dsdFabricatedData : DataSet
    {
        /// <summary>
        /// Backs the overridden SchemaSerializationMode; it starts as IncludeSchema, so the schema
        /// travels with the data unless a caller sets another mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdFabricatedData()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Used when the set is deserialized; unlike the public constructor it does not call
        /// InitializeDerivedDataSet, so no tables are added here.
        /// </summary>
        protected dsdFabricatedData(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// The table properties below find these tables by the names their constructors pass to the
        /// base, "GridColumns" and "AvailGridColumns"; no relations are added.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdFabricatedData";
            Tables.Add(new GridColumnsDataTable());
            Tables.Add(new AvailGridColumnsDataTable());
        }

        public GridColumnsDataTable GridColumns
        {
            // A missing table gives null here, while a table of another type registered under this
            // name makes the cast throw.
            get { return (GridColumnsDataTable)Tables["GridColumns"]; }
        }

        public AvailGridColumnsDataTable AvailGridColumns
        {
            get { return (AvailGridColumnsDataTable)Tables["AvailGridColumns"]; }
        }

        [Serializable]
        public class GridColumnsDataTable : TypedTable<GridColumnsRow>
        {
            /// <summary>
            /// ColumnName has no typed property on GridColumnsRow, so it is read and written
            /// through the row indexer, as row["ColumnName"].
            /// </summary>
            public GridColumnsDataTable() : base("GridColumns")
            {
                AddColumn("AdhocReportTemplateColumnID", typeof(long));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("DisplayOrder", typeof(int));
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("FieldName", typeof(string));
                AddColumn("OrderByPriority", typeof(int));
                AddColumn("OrderByDirection", typeof(string));
                AddColumn("ColumnName", typeof(string));
            }
        }

        public class GridColumnsRow : TypedRow
        {
            public GridColumnsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Get and Set go by the column name string, so renaming a column in the table
            /// constructor means changing the string here too.
            /// </summary>
            public long AdhocReportTemplateColumnID
            {
                get { return Get<long>("AdhocReportTemplateColumnID"); }
                set { Set("AdhocReportTemplateColumnID", value); }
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

            public int DisplayOrder
            {
                get { return Get<int>("DisplayOrder"); }
                set { Set("DisplayOrder", value); }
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

            public int OrderByPriority
            {
                get { return Get<int>("OrderByPriority"); }
                set { Set("OrderByPriority", value); }
            }

            public string OrderByDirection
            {
                get { return Get<string>("OrderByDirection"); }
                set { Set("OrderByDirection", value); }
            }
        }

        [Serializable]
        public class AvailGridColumnsDataTable : TypedTable<AvailGridColumnsRow>
        {
            public AvailGridColumnsDataTable() : base("AvailGridColumns")
            {
                // No identity column: AdhocReportColumnID comes from the caller. Description and
                // DisplayOrder have no typed property on AvailGridColumnsRow and are reached
                // through the row indexer.
                AddColumn("AdhocReportColumnID", typeof(long));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("DisplayOrder", typeof(int));
                AddColumn("IsSelected", typeof(bool));
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("FieldName", typeof(string));
                AddColumn("RelationPath", typeof(string));
            }

            public AvailGridColumnsRow AddAvailGridColumnsRow(long AdhocReportColumnID, string Title, string Description, int DisplayOrder, bool IsSelected,
                string LogicalTableName, string FieldName, string RelationPath)
            {
                // Arguments go to AddRow in the order the constructor added the columns, so
                // reordering either list shifts values into the wrong columns; AdhocReportColumnID
                // 12 and Title "Name" land in the first two columns.
                return AddRow(AdhocReportColumnID, Title, Description, DisplayOrder, IsSelected, LogicalTableName, FieldName, RelationPath);
            }
        }

        public class AvailGridColumnsRow : TypedRow
        {
            public AvailGridColumnsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportColumnID
            {
                get { return Get<long>("AdhocReportColumnID"); }
                set { Set("AdhocReportColumnID", value); }
            }

            public string Title
            {
                get { return Get<string>("Title"); }
                set { Set("Title", value); }
            }

            public bool IsSelected
            {
                // Stored as a bool column; Get<bool> is the only read path this row class offers
                // for it.
                get { return Get<bool>("IsSelected"); }
                set { Set("IsSelected", value); }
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

            /// <summary>
            /// Kept with LogicalTableName and FieldName so a picked column carries the RelationPath
            /// given when its row was added.
            /// </summary>
            public string RelationPath
            {
                get { return Get<string>("RelationPath"); }
                set { Set("RelationPath", value); }
            }
        }
    }
}
