/*
 * Defines the typed DataSet that collects import findings in a single Errors table of five plain
 * columns. Findings are added one at a time through AddErrorsRow; the row class adds no typed
 * properties, so the set holds values only, with no key or relation to the imported data.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.FFImport
{
    /// <summary>
    /// The import's findings: one row per error or warning, with the source row number (1-based),
    /// the message, its kind, and the source and destination columns it concerns.
    /// </summary>
    [Serializable]
    public class dsdImportErrors : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdImportErrors()
        {
            InitializeDerivedDataSet();
        }

        protected dsdImportErrors(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdImportErrors";
            Tables.Add(new ErrorsDataTable());
        }

        public ErrorsDataTable Errors
        {
            get { return (ErrorsDataTable)Tables["Errors"]; }
        }

        [Serializable]
        public class ErrorsDataTable : TypedTable<ErrorsRow>
        {
            public ErrorsDataTable() : base("Errors")
            {
                // No identity column is added, so nothing in the table itself tells two findings
                // with equal values apart.
                AddColumn("RowNumber", typeof(int));
                AddColumn("Message", typeof(string));
                AddColumn("Type", typeof(string));
                AddColumn("SourceColumn", typeof(string));
                AddColumn("DestinationColumn", typeof(string));
            }

            /// <summary>
            /// Takes its arguments in the constructor's column order, RowNumber first and
            /// DestinationColumn last, and passes them on unchanged; a new or moved column needs
            /// the same change here.
            /// </summary>
            public ErrorsRow AddErrorsRow(int RowNumber, string Message, string Type, string SourceColumn, string DestinationColumn)
            {
                return AddRow(RowNumber, Message, Type, SourceColumn, DestinationColumn);
            }
        }

        public class ErrorsRow : TypedRow
        {
            public ErrorsRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
