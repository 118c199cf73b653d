/*
 * Holds the report types as a typed DataSet with a single table and no relations. Each row exposes
 * AdhocReportTypeID and Name by column name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport
{
    /// <summary>
    /// Reference data of the report definition editor: the report types.
    /// </summary>
    [Serializable]
    public class dsdAdhocReportReference : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serialized copies carry the table layout unless a caller
        /// changes the mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAdhocReportReference()
        {
            InitializeDerivedDataSet();
        }

        protected dsdAdhocReportReference(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAdhocReportReference";
            // The AdhocReportType property below looks this table up by the name its class passes
            // to the base constructor, so the two strings must match.
            Tables.Add(new AdhocReportTypeDataTable());
        }

        public AdhocReportTypeDataTable AdhocReportType
        {
            get { return (AdhocReportTypeDataTable)Tables["AdhocReportType"]; }
        }

        [Serializable]
        public class AdhocReportTypeDataTable : TypedTable<AdhocReportTypeRow>
        {
            public AdhocReportTypeDataTable() : base("AdhocReportType")
            {
                AddColumn("AdhocReportTypeID", typeof(long), true);
                AddColumn("Name", typeof(string));
            }
        }

        public class AdhocReportTypeRow : TypedRow
        {
            public AdhocReportTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTypeID
            {
                get { return Get<long>("AdhocReportTypeID"); }
                set { Set("AdhocReportTypeID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }
        }
    }
}
