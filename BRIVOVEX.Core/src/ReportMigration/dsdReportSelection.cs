/*
 * Defines a two-table set of ad hoc reports and their templates, joined by AdhocReportID. The
 * default constructor adds both tables and then the relation between them, and the typed table and
 * row classes read and write the columns by name. A template row belongs to the report whose
 * AdhocReportID it carries, for example report 12 with templates "A" and "B", where IsDefault is
 * true on "B".
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.ReportMigration
{
    /// <summary>
    /// The ad hoc reports and their templates offered for migration (IReportMigration); IsDefault marks
    /// a template chosen for the script.
    /// </summary>
    [Serializable]
    public class dsdReportSelection : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdReportSelection()
        {
            InitializeDerivedDataSet();
        }

        protected dsdReportSelection(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdReportSelection";
            Tables.Add(new AdhocReportDataTable());
            Tables.Add(new AdhocReportTemplateDataTable());
            // Both tables must already be in Tables, since AdhocReport and AdhocReportTemplate
            // look them up by name. Relations.Add with two columns also creates constraints:
            // AdhocReportID must be unique in AdhocReport, and a template whose AdhocReportID
            // matches no report is rejected while constraints are enforced; by default, deleting a
            // report also deletes its templates.
            Relations.Add("AdhocReport_AdhocReportTemplate", AdhocReport.Columns["AdhocReportID"], AdhocReportTemplate.Columns["AdhocReportID"]);
        }

        public AdhocReportDataTable AdhocReport
        {
            get { return (AdhocReportDataTable)Tables["AdhocReport"]; }
        }

        public AdhocReportTemplateDataTable AdhocReportTemplate
        {
            get { return (AdhocReportTemplateDataTable)Tables["AdhocReportTemplate"]; }
        }

        [Serializable]
        public class AdhocReportDataTable : TypedTable<AdhocReportRow>
        {
            public AdhocReportDataTable() : base("AdhocReport")
            {
                // The parent key of the relation and the only column here given the true flag;
                // both ID columns are long, which the relation requires.
                AddColumn("AdhocReportID", typeof(long), true);
                AddColumn("ReportName", typeof(string));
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

            public string ReportName
            {
                get { return Get<string>("ReportName"); }
                set { Set("ReportName", value); }
            }
        }

        [Serializable]
        public class AdhocReportTemplateDataTable : TypedTable<AdhocReportTemplateRow>
        {
            public AdhocReportTemplateDataTable() : base("AdhocReportTemplate")
            {
                // The child side of the relation: the foreign key does not require it to be
                // unique, so several templates can carry one report's ID.
                AddColumn("AdhocReportID", typeof(long));
                AddColumn("TemplateName", typeof(string));
                AddColumn("IsDefault", typeof(bool));
            }
        }

        public class AdhocReportTemplateRow : TypedRow
        {
            public AdhocReportTemplateRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportID
            {
                get { return Get<long>("AdhocReportID"); }
                set { Set("AdhocReportID", value); }
            }

            public string TemplateName
            {
                get { return Get<string>("TemplateName"); }
                set { Set("TemplateName", value); }
            }

            public bool IsDefault
            {
                get { return Get<bool>("IsDefault"); }
                set { Set("IsDefault", value); }
            }
        }
    }
}
