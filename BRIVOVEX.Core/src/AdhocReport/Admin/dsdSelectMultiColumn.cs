/*
 * Holds, as a typed DataSet, one table named AvailFields whose rows describe dictionary fields
 * with the settings each would carry as a report column: titles, descriptions, order, flags,
 * alternate title and description, and a relation path. The parameterless constructor builds the
 * table, and the AvailFields property finds it again by name. Rows are added through
 * AddAvailFieldsRow and read or written through AvailFieldsRow's properties, each keyed by a
 * column-name string.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
    /// <summary>
    /// Client-built list of the fields of one dictionary table offered in the report column editor,
    /// with the settings each field would take as a report column.
    /// </summary>
    [Serializable]
    public class dsdSelectMultiColumn : DataSet
    {
        /// <summary>
        /// Starts as IncludeSchema, so a serialized instance carries its table definitions unless a
        /// caller switches the mode through the property.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSelectMultiColumn()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Deserialization path: unlike the parameterless constructor, it does not call
        /// InitializeDerivedDataSet, so the AvailFields table is not added here.
        /// </summary>
        protected dsdSelectMultiColumn(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // When the set is written as XML, DataSetName becomes the root element name.
            DataSetName = "dsdSelectMultiColumn";
            Tables.Add(new AvailFieldsDataTable());
        }

        public AvailFieldsDataTable AvailFields
        {
            // Looks the table up by the name given in AvailFieldsDataTable's constructor, so the
            // two strings must stay the same; when no table has that name, the indexer yields
            // null.
            get { return (AvailFieldsDataTable)Tables["AvailFields"]; }
        }

        [Serializable]
        public class AvailFieldsDataTable : TypedTable<AvailFieldsRow>
        {
            public AvailFieldsDataTable() : base("AvailFields")
            {
                // AddAvailFieldsRow passes its values in this column order, so a new or moved
                // column must be placed at the same position in both lists.
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("FieldName", typeof(string));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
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

            public AvailFieldsRow AddAvailFieldsRow(string LogicalTableName, string FieldName, string Title, string Description, int DisplayOrder, bool IsRequired, bool IsSearchable, bool IsDisplayable, bool UseAlternateTitle, string AlternateTitle, bool UseAlternateDescription, string AlternateDescription, string RelationPath)
            {
                // Hands the thirteen values to the base AddRow in column order and returns the
                // typed row it builds.
                return AddRow(LogicalTableName, FieldName, Title, Description, DisplayOrder, IsRequired, IsSearchable, IsDisplayable, UseAlternateTitle, AlternateTitle, UseAlternateDescription, AlternateDescription, RelationPath);
            }
        }

        public class AvailFieldsRow : TypedRow
        {
            /// <summary>
            /// Only takes a DataRowBuilder, which callers cannot create themselves, so rows are
            /// made by the table rather than constructed directly.
            /// </summary>
            public AvailFieldsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string LogicalTableName
            {
                // Like every property below, this reads and writes its column by name through the
                // base Get and Set, so the string must match a column added in
                // AvailFieldsDataTable's constructor.
                get { return Get<string>("LogicalTableName"); }
                set { Set("LogicalTableName", value); }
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
        }
    }
}
