/*
 * Defines a typed DataSet of two lookup tables, output type keys and schedules, which the public
 * constructor adds and the accessors find by name. The row classes declare no properties, so their
 * values are read through DataRow's indexer with the column names given in the table constructors,
 * for example row["Name"] on a schedule row.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// Reference lists of the automated report editors: the query output types and the schedules.
    /// </summary>
    [Serializable]
    public class dsdAutoReportReference : DataSet
    {
        /// <summary>
        /// Backing field of the overridden SchemaSerializationMode, starting at IncludeSchema; the
        /// override never touches the base DataSet property.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAutoReportReference()
        {
            InitializeDerivedDataSet();
        }

        protected dsdAutoReportReference(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAutoReportReference";
            // Table names come from each table's base constructor: Rpt_ReportOutputType and
            // Nfy_Schedule, the keys the accessors below use.
            Tables.Add(new Rpt_ReportOutputTypeDataTable());
            Tables.Add(new Nfy_ScheduleDataTable());
        }

        public Rpt_ReportOutputTypeDataTable Rpt_ReportOutputType
        {
            get { return (Rpt_ReportOutputTypeDataTable)Tables["Rpt_ReportOutputType"]; }
        }

        public Nfy_ScheduleDataTable Nfy_Schedule
        {
            get { return (Nfy_ScheduleDataTable)Tables["Nfy_Schedule"]; }
        }

        [Serializable]
        public class Rpt_ReportOutputTypeDataTable : TypedTable<Rpt_ReportOutputTypeRow>
        {
            public Rpt_ReportOutputTypeDataTable() : base("Rpt_ReportOutputType")
            {
                // The output type table's only column is a string key, marked with the same true
                // flag as the ID columns of the other tables.
                AddColumn("ReportOutputTypeKey", typeof(string), true);
            }
        }

        [Serializable]
        public class Nfy_ScheduleDataTable : TypedTable<Nfy_ScheduleRow>
        {
            public Nfy_ScheduleDataTable() : base("Nfy_Schedule")
            {
                AddColumn("ScheduleID", typeof(long), true);
                AddColumn("Name", typeof(string));
            }
        }

        public class Rpt_ReportOutputTypeRow : TypedRow
        {
            public Rpt_ReportOutputTypeRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class Nfy_ScheduleRow : TypedRow
        {
            public Nfy_ScheduleRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
