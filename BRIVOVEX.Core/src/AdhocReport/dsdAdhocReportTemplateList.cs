/*
 * Defines a typed DataSet with one table, AdhocReport, whose columns are AdhocReportID,
 * AdhocReportTemplateID, Name and Description. The public constructor builds the table through
 * InitializeDerivedDataSet, the AdhocReport property finds it again by name, and AdhocReportRow
 * reads and writes each column through the inherited Get and Set helpers keyed by the column name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport
{
    /// <summary>
    /// The templates of the reports of one report type (GetTemplateListAll), one row per template.
    /// </summary>
    [Serializable]
    public class dsdAdhocReportTemplateList : DataSet
    {
        /// <summary>
        /// The mode is kept here rather than in the base DataSet and starts at IncludeSchema, so
        /// serialized output carries the schema along with the data unless a caller sets another
        /// mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAdhocReportTemplateList()
        {
            // Without this call a new instance has no table, and the AdhocReport property returns
            // null.
            InitializeDerivedDataSet();
        }

        protected dsdAdhocReportTemplateList(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAdhocReportTemplateList";
            Tables.Add(new AdhocReportDataTable());
        }

        public AdhocReportDataTable AdhocReport
        {
            // The table is found by name, so this works only while the table's name is
            // AdhocReport; a miss comes back as null through the cast.
            get { return (AdhocReportDataTable)Tables["AdhocReport"]; }
        }

        [Serializable]
        public class AdhocReportDataTable : TypedTable<AdhocReportRow>
        {
            public AdhocReportDataTable() : base("AdhocReport")
            {
                AddColumn("AdhocReportID", typeof(long));
                AddColumn("AdhocReportTemplateID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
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

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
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
        }
    }
}
