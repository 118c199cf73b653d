/*
 * Defines a typed DataSet with two tables, a run log and the query runs. Each table is built from
 * TypedTable column definitions and read through TypedRow properties. The public constructor adds
 * both tables through InitializeDerivedDataSet. The table accessors then find them by the names
 * passed to each table's base constructor. Both tables carry a ReportQueryID column, but no
 * DataRelation between them is declared here.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// A report's run history: the log rows of each run (Rpt_ReportLog; ReportQueryID -1 and -2
    /// mark the run's own entries) and the query runs with the name of the file each wrote.
    /// </summary>
    [Serializable]
    public class dsdAutoReportAdmin : DataSet
    {
        /// <summary>
        /// Backing store for the overridden SchemaSerializationMode; it starts at IncludeSchema,
        /// and the override reads and writes only this field, never the base DataSet property.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAutoReportAdmin()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Deserialization constructor: the stream is handed to the base DataSet with false as its
        /// schema argument.
        /// </summary>
        protected dsdAutoReportAdmin(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAutoReportAdmin";
            // The order of adding gives Tables[0] the log and Tables[1] the query runs; the
            // accessors below look tables up by name, not by position.
            Tables.Add(new Rpt_ReportLogDataTable());
            Tables.Add(new Rpt_ReportQueryRunDataTable());
        }

        public Rpt_ReportLogDataTable Rpt_ReportLog
        {
            // The lookup name must equal the one given to base(...) in Rpt_ReportLogDataTable;
            // DataTableCollection's string indexer returns null for an unknown name, so a mismatch
            // yields a null table here rather than an exception.
            get { return (Rpt_ReportLogDataTable)Tables["Rpt_ReportLog"]; }
        }

        public Rpt_ReportQueryRunDataTable Rpt_ReportQueryRun
        {
            get { return (Rpt_ReportQueryRunDataTable)Tables["Rpt_ReportQueryRun"]; }
        }

        [Serializable]
        public class Rpt_ReportLogDataTable : TypedTable<Rpt_ReportLogRow>
        {
            public Rpt_ReportLogDataTable() : base("Rpt_ReportLog")
            {
                // The third argument, true, is passed only for each table's ID column; the other
                // columns use the two-argument overload.
                AddColumn("ReportLogID", typeof(long), true);
                AddColumn("CreatedByProcess", typeof(string));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("ReportQueryID", typeof(long));
                AddColumn("StatusText", typeof(string));
            }
        }

        [Serializable]
        public class Rpt_ReportQueryRunDataTable : TypedTable<Rpt_ReportQueryRunRow>
        {
            public Rpt_ReportQueryRunDataTable() : base("Rpt_ReportQueryRun")
            {
                AddColumn("ReportQueryRunID", typeof(long), true);
                AddColumn("ReportQueryID", typeof(long));
                AddColumn("EndedOn", typeof(DateTime));
                AddColumn("ReportName", typeof(string));
            }
        }

        public class Rpt_ReportLogRow : TypedRow
        {
            public Rpt_ReportLogRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ReportLogID
            {
                // Each property's column name string must match its AddColumn call exactly, since
                // Get and Set address the column by that name.
                get { return Get<long>("ReportLogID"); }
                set { Set("ReportLogID", value); }
            }

            public string CreatedByProcess
            {
                get { return Get<string>("CreatedByProcess"); }
                set { Set("CreatedByProcess", value); }
            }

            public long ReportQueryID
            {
                get { return Get<long>("ReportQueryID"); }
                set { Set("ReportQueryID", value); }
            }

            public string StatusText
            {
                get { return Get<string>("StatusText"); }
                set { Set("StatusText", value); }
            }
        }

        public class Rpt_ReportQueryRunRow : TypedRow
        {
            public Rpt_ReportQueryRunRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ReportQueryRunID
            {
                get { return Get<long>("ReportQueryRunID"); }
                set { Set("ReportQueryRunID", value); }
            }

            public long ReportQueryID
            {
                get { return Get<long>("ReportQueryID"); }
                set { Set("ReportQueryID", value); }
            }

            public DateTime EndedOn
            {
                get { return Get<DateTime>("EndedOn"); }
                set { Set("EndedOn", value); }
            }

            public string ReportName
            {
                get { return Get<string>("ReportName"); }
                set { Set("ReportName", value); }
            }
        }
    }
}
