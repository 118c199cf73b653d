/*
 * Defines the typed DataSet for an import field mapping: a single DataDefinition table, one row
 * per destination field, giving its table and field names, a key flag, title, description, the
 * mapped source field and a ToUpper flag. Rows are added through AddDataDefinitionRow and read
 * through DataDefinitionRow, which exposes only four of the seven columns as typed properties.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.FFImport
{
    /// <summary>
    /// The import's field mapping definition: one row per destination column with the source column
    /// mapped to it ("" when unmapped). Saved and loaded as a .xmlMAP file.
    /// </summary>
    [Serializable]
    public class dsdFFImport : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdFFImport()
        {
            InitializeDerivedDataSet();
        }

        protected dsdFFImport(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdFFImport";
            Tables.Add(new DataDefinitionDataTable());
        }

        public DataDefinitionDataTable DataDefinition
        {
            get { return (DataDefinitionDataTable)Tables["DataDefinition"]; }
        }

        [Serializable]
        public class DataDefinitionDataTable : TypedTable<DataDefinitionRow>
        {
            public DataDefinitionDataTable() : base("DataDefinition")
            {
                // TableName and FieldName together identify the destination field a row describes;
                // IsKeyField, Title and Description have no typed property on DataDefinitionRow.
                AddColumn("TableName", typeof(string));
                AddColumn("IsKeyField", typeof(bool));
                AddColumn("FieldName", typeof(string));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
                // A mapping file without this element still loads as unmapped.
                AddColumn("MappedField", typeof(string)).DefaultValue = "";
                AddColumn("ToUpper", typeof(bool));
            }

            /// <summary>
            /// Takes the values in the constructor's column order, TableName first and ToUpper
            /// last, and hands them to AddRow unchanged; a column added or moved in the constructor
            /// must be matched at the same position here.
            /// </summary>
            public DataDefinitionRow AddDataDefinitionRow(string TableName, bool IsKeyField, string FieldName, string Title, string Description, string MappedField, bool ToUpper)
            {
                return AddRow(TableName, IsKeyField, FieldName, Title, Description, MappedField, ToUpper);
            }
        }

        public class DataDefinitionRow : TypedRow
        {
            public DataDefinitionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string TableName
            {
                get { return Get<string>("TableName"); }
                set { Set("TableName", value); }
            }

            public string FieldName
            {
                get { return Get<string>("FieldName"); }
                set { Set("FieldName", value); }
            }

            public string MappedField
            {
                // Rows created without a MappedField value start at "" through the column's
                // DefaultValue, so string.IsNullOrEmpty(row.MappedField) is true for them.
                get { return Get<string>("MappedField"); }
                set { Set("MappedField", value); }
            }

            public bool ToUpper
            {
                get { return Get<bool>("ToUpper"); }
                set { Set("ToUpper", value); }
            }
        }
    }
}
