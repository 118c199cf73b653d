/*
 * Defines a typed DataSet with a single table whose one column holds a byte array per row, reached
 * through the ReportOutput property of its rows. The public constructor adds the table, and the
 * Rpt_ReportQueryRun accessor finds it by name, so that name must match the one passed to the
 * table's base constructor.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// The output (file bytes) of one query run.
    /// </summary>
    [Serializable]
    public class dsdAutoReportQueryRun : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAutoReportQueryRun()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Deserialization constructor, handing the stream to the base DataSet with false as its
        /// schema argument.
        /// </summary>
        protected dsdAutoReportQueryRun(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAutoReportQueryRun";
            // This table shares its name with the query-run table of dsdAutoReportAdmin but is a
            // separate nested type with only the ReportOutput column.
            Tables.Add(new Rpt_ReportQueryRunDataTable());
        }

        public Rpt_ReportQueryRunDataTable Rpt_ReportQueryRun
        {
            get { return (Rpt_ReportQueryRunDataTable)Tables["Rpt_ReportQueryRun"]; }
        }

        [Serializable]
        public class Rpt_ReportQueryRunDataTable : TypedTable<Rpt_ReportQueryRunRow>
        {
            public Rpt_ReportQueryRunDataTable() : base("Rpt_ReportQueryRun")
            {
                AddColumn("ReportOutput", typeof(byte[]));
            }
        }

        public class Rpt_ReportQueryRunRow : TypedRow
        {
            public Rpt_ReportQueryRunRow(DataRowBuilder builder) : base(builder)
            {
            }

            public byte[] ReportOutput
            {
                get { return Get<byte[]>("ReportOutput"); }
                set { Set("ReportOutput", value); }
            }
        }
    }
}
