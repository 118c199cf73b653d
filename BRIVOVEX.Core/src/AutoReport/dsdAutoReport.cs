/*
 * Defines a typed DataSet for one automated report: a Rpt_Report master table plus parameter,
 * query, e-mail delivery and FTP delivery child tables, each joined to the master by ReportID
 * through a named relation. The public constructor calls InitializeDerivedDataSet, which adds the
 * five tables and then the four relations, and the table accessors find each table by name. Each
 * nested table class declares its columns in order in its constructor. Its Add...Row helper passes
 * values to AddRow in that same order, with null first for the identity column. The nested row
 * classes expose chosen columns as typed properties over Get and Set.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// An automated report (Rpt_Report: profile, schedule, active period, zip and error-mail
    /// settings) with its parameters, queries and e-mail and FTP deliveries.
    /// </summary>
    [Serializable]
    public class dsdAutoReport : DataSet
    {
        /// <summary>
        /// Backs the SchemaSerializationMode override. Starting at IncludeSchema means serialized
        /// copies carry their table and column definitions unless a caller switches the mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAutoReport()
        {
            // Builds the tables and relations at construction; without this call the accessor
            // properties would find no tables and return null.
            InitializeDerivedDataSet();
        }

        protected dsdAutoReport(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Tables must be added before the relations, because each Relations.Add reads columns
        /// through the table accessors, which look tables up by name. In the reverse order
        /// Tables[...] would return null and reading Columns would throw a NullReferenceException.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAutoReport";
            // The name each table passes to its base constructor, here "Rpt_Report", must match
            // the string its accessor looks up, or the accessor gets null.
            Tables.Add(new Rpt_ReportDataTable());
            Tables.Add(new Rpt_ReportParameterDataTable());
            Tables.Add(new Rpt_ReportQueryDataTable());
            Tables.Add(new Rpt_ReportDeliveryEmailDataTable());
            Tables.Add(new Rpt_ReportDeliveryFTPDataTable());
            // Adding a relation from a name and two columns also creates a unique constraint on
            // Rpt_Report.ReportID and a foreign-key constraint on the child column. With
            // constraints enforced, a child row whose ReportID matches no parent row is rejected.
            // By default, changing or deleting a parent row cascades to its children.
            Relations.Add("FK_Rpt_Report_Rpt_ReportParameter", Rpt_Report.Columns["ReportID"], Rpt_ReportParameter.Columns["ReportID"]);
            Relations.Add("FK_Rpt_Report_Rpt_ReportQuery", Rpt_Report.Columns["ReportID"], Rpt_ReportQuery.Columns["ReportID"]);
            Relations.Add("FK_Rpt_Report_Rpt_ReportDeliveryEmail", Rpt_Report.Columns["ReportID"], Rpt_ReportDeliveryEmail.Columns["ReportID"]);
            Relations.Add("FK_Rpt_Report_Rpt_ReportDeliveryFTP", Rpt_Report.Columns["ReportID"], Rpt_ReportDeliveryFTP.Columns["ReportID"]);
        }

        public Rpt_ReportDataTable Rpt_Report
        {
            // The cast applies to the result of a name lookup, so a missing table yields null here
            // rather than an exception.
            get { return (Rpt_ReportDataTable)Tables["Rpt_Report"]; }
        }

        public Rpt_ReportParameterDataTable Rpt_ReportParameter
        {
            get { return (Rpt_ReportParameterDataTable)Tables["Rpt_ReportParameter"]; }
        }

        public Rpt_ReportQueryDataTable Rpt_ReportQuery
        {
            get { return (Rpt_ReportQueryDataTable)Tables["Rpt_ReportQuery"]; }
        }

        public Rpt_ReportDeliveryEmailDataTable Rpt_ReportDeliveryEmail
        {
            get { return (Rpt_ReportDeliveryEmailDataTable)Tables["Rpt_ReportDeliveryEmail"]; }
        }

        public Rpt_ReportDeliveryFTPDataTable Rpt_ReportDeliveryFTP
        {
            get { return (Rpt_ReportDeliveryFTPDataTable)Tables["Rpt_ReportDeliveryFTP"]; }
        }

        [Serializable]
        public class Rpt_ReportDataTable : TypedTable<Rpt_ReportRow>
        {
            /// <summary>
            /// Columns are added in the order AddRow receives its values: ReportID first, then the
            /// twenty-one data columns in the order AddRpt_ReportRow lists its parameters.
            /// Inserting a column in the middle would shift every later value.
            /// </summary>
            public Rpt_ReportDataTable() : base("Rpt_Report")
            {
                AddIdentity("ReportID");
                AddColumn("ProfileID", typeof(long));
                AddColumn("ScheduleID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("ErrorEmailFrom", typeof(string));
                AddColumn("ErrorEmailTo", typeof(string));
                AddColumn("ErrorEmailSubject", typeof(string));
                AddColumn("ErrorEmailBody", typeof(string));
                AddColumn("IsEnabled", typeof(bool));
                AddColumn("ActiveFrom", typeof(DateTime));
                AddColumn("ActiveTo", typeof(DateTime));
                AddColumn("IsRunning", typeof(bool));
                AddColumn("LastRunOn", typeof(DateTime));
                AddColumn("LastCompletedOn", typeof(DateTime));
                AddColumn("IsOutputZipfile", typeof(bool));
                AddColumn("ZipfileName", typeof(string));
                AddColumn("IsZipfileSql", typeof(bool));
                AddColumn("ZipfileNameQuery", typeof(string));
                AddColumn("ZipfileConnectionString", typeof(string));
                AddColumn("LastErrorReportedOn", typeof(DateTime));
                AddColumn("SendBlankReports", typeof(bool));
            }

            /// <summary>
            /// Passes null for ReportID followed by all 21 values, so every column gets a value.
            /// Because the DateTime parameters cannot be null, a report with no ActiveTo must be
            /// added with some date and then cleared with SetActiveToNull.
            /// </summary>
            public Rpt_ReportRow AddRpt_ReportRow(long ProfileID, long ScheduleID, string Name, string Description, string ErrorEmailFrom, string ErrorEmailTo, string ErrorEmailSubject, string ErrorEmailBody, bool IsEnabled, DateTime ActiveFrom, DateTime ActiveTo, bool IsRunning, DateTime LastRunOn, DateTime LastCompletedOn, bool IsOutputZipfile, string ZipfileName, bool IsZipfileSql, string ZipfileNameQuery, string ZipfileConnectionString, DateTime LastErrorReportedOn, bool SendBlankReports)
            {
                return AddRow(null, ProfileID, ScheduleID, Name, Description, ErrorEmailFrom, ErrorEmailTo, ErrorEmailSubject, ErrorEmailBody, IsEnabled, ActiveFrom, ActiveTo, IsRunning, LastRunOn, LastCompletedOn, IsOutputZipfile, ZipfileName, IsZipfileSql, ZipfileNameQuery, ZipfileConnectionString, LastErrorReportedOn, SendBlankReports);
            }
        }

        [Serializable]
        public class Rpt_ReportParameterDataTable : TypedTable<Rpt_ReportParameterRow>
        {
            public Rpt_ReportParameterDataTable() : base("Rpt_ReportParameter")
            {
                // Same layout as the other child tables: the identity first, then ReportID as the
                // child end of its relation, then the table's own fields.
                AddIdentity("ReportParameterID");
                AddColumn("ReportID", typeof(long));
                AddColumn("ParameterName", typeof(string));
                AddColumn("ParameterValue", typeof(string));
                AddColumn("IsPassedToQuery", typeof(bool));
            }

            public Rpt_ReportParameterRow AddRpt_ReportParameterRow(Rpt_ReportRow parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportParameter, string ParameterName, string ParameterValue, bool IsPassedToQuery)
            {
                // Reads ReportID from the parent row rather than taking an id, so the child is
                // tied to whatever id the parent holds at this moment, and a null parent throws
                // before anything is added. The values are null for ReportParameterID, then
                // ReportID and the three parameter fields.
                return AddRow(null, parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportParameter.ReportID, ParameterName, ParameterValue, IsPassedToQuery);
            }
        }

        [Serializable]
        public class Rpt_ReportQueryDataTable : TypedTable<Rpt_ReportQueryRow>
        {
            public Rpt_ReportQueryDataTable() : base("Rpt_ReportQuery")
            {
                // Twelve values per row: the identity, ReportID, then ten query fields, and
                // AddRpt_ReportQueryRow must keep this order.
                AddIdentity("ReportQueryID");
                AddColumn("ReportID", typeof(long));
                AddColumn("ReportOutputTypeKey", typeof(string));
                // Holds raw template bytes in one cell; the row's IsTemplateDataNull tells whether
                // any template was stored.
                AddColumn("TemplateData", typeof(byte[]));
                AddColumn("SheetName", typeof(string));
                AddColumn("SheetCell", typeof(string));
                AddColumn("SQLQuery", typeof(string));
                AddColumn("SQLQueryConnectString", typeof(string));
                AddColumn("SQLQueryTimeoutSeconds", typeof(int));
                AddColumn("FilePrefix", typeof(string));
                AddColumn("FileSuffix", typeof(string));
                AddColumn("UseUniqueFilename", typeof(bool));
            }

            public Rpt_ReportQueryRow AddRpt_ReportQueryRow(Rpt_ReportRow parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportQuery, string ReportOutputTypeKey, byte[] TemplateData, string SheetName, string SheetCell, string SQLQuery, string SQLQueryConnectString, int SQLQueryTimeoutSeconds, string FilePrefix, string FileSuffix, bool UseUniqueFilename)
            {
                // Values mirror the constructor's order. Swapping SheetName and SheetCell, both
                // strings, would still compile and silently store each in the other's column.
                return AddRow(null, parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportQuery.ReportID, ReportOutputTypeKey, TemplateData, SheetName, SheetCell, SQLQuery, SQLQueryConnectString, SQLQueryTimeoutSeconds, FilePrefix, FileSuffix, UseUniqueFilename);
            }
        }

        [Serializable]
        public class Rpt_ReportDeliveryEmailDataTable : TypedTable<Rpt_ReportDeliveryEmailRow>
        {
            public Rpt_ReportDeliveryEmailDataTable() : base("Rpt_ReportDeliveryEmail")
            {
                // Ten values per row: the identity, ReportID, then eight delivery fields.
                AddIdentity("ReportDeliveryEmailID");
                AddColumn("ReportID", typeof(long));
                AddColumn("FromAddress", typeof(string));
                AddColumn("ToAddress", typeof(string));
                AddColumn("CCAddress", typeof(string));
                AddColumn("BCCAddress", typeof(string));
                AddColumn("Subject", typeof(string));
                AddColumn("Body", typeof(string));
                AddColumn("AttachReport", typeof(bool));
                AddColumn("IsBodyHtml", typeof(bool));
            }

            public Rpt_ReportDeliveryEmailRow AddRpt_ReportDeliveryEmailRow(Rpt_ReportRow parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportDeliveryEmail, string FromAddress, string ToAddress, string CCAddress, string BCCAddress, string Subject, string Body, bool AttachReport, bool IsBodyHtml)
            {
                // The parent row supplies ReportID, so the new row joins
                // FK_Rpt_Report_Rpt_ReportDeliveryEmail without a separate id argument.
                return AddRow(null, parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportDeliveryEmail.ReportID, FromAddress, ToAddress, CCAddress, BCCAddress, Subject, Body, AttachReport, IsBodyHtml);
            }
        }

        [Serializable]
        public class Rpt_ReportDeliveryFTPDataTable : TypedTable<Rpt_ReportDeliveryFTPRow>
        {
            public Rpt_ReportDeliveryFTPDataTable() : base("Rpt_ReportDeliveryFTP")
            {
                // Eleven values per row: the identity, ReportID, then nine connection and transfer
                // settings.
                AddIdentity("ReportDeliveryFTPID");
                AddColumn("ReportID", typeof(long));
                AddColumn("Host", typeof(string));
                AddColumn("Port", typeof(int));
                AddColumn("Username", typeof(string));
                AddColumn("Password", typeof(string));
                AddColumn("Folder", typeof(string));
                AddColumn("OverwriteExistingFile", typeof(bool));
                AddColumn("UsePassiveTransfer", typeof(bool));
                AddColumn("TempSuffix", typeof(string));
                AddColumn("UseTempPutMethod", typeof(bool));
            }

            public Rpt_ReportDeliveryFTPRow AddRpt_ReportDeliveryFTPRow(Rpt_ReportRow parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportDeliveryFTP, string Host, int Port, string Username, string Password, string Folder, bool OverwriteExistingFile, bool UsePassiveTransfer, string TempSuffix, bool UseTempPutMethod)
            {
                // Takes ReportID from the parent row like the other helpers, and the int Port
                // parameter means each delivery is added with a number rather than null.
                return AddRow(null, parentRpt_ReportRowByFK_Rpt_Report_Rpt_ReportDeliveryFTP.ReportID, Host, Port, Username, Password, Folder, OverwriteExistingFile, UsePassiveTransfer, TempSuffix, UseTempPutMethod);
            }
        }

        /// <summary>
        /// Gives typed access to one Rpt_Report row but only to some columns. Of the nullable
        /// dates, only ActiveFrom and ActiveTo can be both tested and cleared here.
        /// </summary>
        public class Rpt_ReportRow : TypedRow
        {
            /// <summary>
            /// Receives the DataRowBuilder a DataTable supplies when it creates a row. Callers
            /// cannot construct a DataRowBuilder, so rows come from the table, not from new.
            /// </summary>
            public Rpt_ReportRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ReportID
            {
                // The child Add helpers copy whatever this returns into their ReportID column, so
                // a change here after children exist is what the relation's cascade acts on.
                get { return Get<long>("ReportID"); }
                set { Set("ReportID", value); }
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public long ScheduleID
            {
                get { return Get<long>("ScheduleID"); }
                set { Set("ScheduleID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string ErrorEmailFrom
            {
                get { return Get<string>("ErrorEmailFrom"); }
                set { Set("ErrorEmailFrom", value); }
            }

            public string ErrorEmailTo
            {
                get { return Get<string>("ErrorEmailTo"); }
                set { Set("ErrorEmailTo", value); }
            }

            public DateTime ActiveFrom
            {
                // A DateTime cannot hold null, so callers test IsActiveFromNull first when the
                // column may be empty.
                get { return Get<DateTime>("ActiveFrom"); }
                set { Set("ActiveFrom", value); }
            }

            public DateTime ActiveTo
            {
                get { return Get<DateTime>("ActiveTo"); }
                set { Set("ActiveTo", value); }
            }

            public bool IsOutputZipfile
            {
                get { return Get<bool>("IsOutputZipfile"); }
                set { Set("IsOutputZipfile", value); }
            }

            public string ZipfileName
            {
                get { return Get<string>("ZipfileName"); }
                set { Set("ZipfileName", value); }
            }

            public bool IsZipfileSql
            {
                get { return Get<bool>("IsZipfileSql"); }
                set { Set("IsZipfileSql", value); }
            }

            public string ZipfileNameQuery
            {
                // Pairs with IsZipfileNameQueryNull, which lets callers tell an unset query apart
                // before reading it.
                get { return Get<string>("ZipfileNameQuery"); }
                set { Set("ZipfileNameQuery", value); }
            }

            public bool IsActiveFromNull()
            {
                return IsNull("ActiveFrom");
            }

            public bool IsActiveToNull()
            {
                return IsNull("ActiveTo");
            }

            public bool IsZipfileNameQueryNull()
            {
                return IsNull("ZipfileNameQuery");
            }

            /// <summary>
            /// The DateTime setters cannot express null, so these methods are the only way in this
            /// class to empty the date columns. LastErrorReportedOn has no property, so it can be
            /// cleared here but not read through this class.
            /// </summary>
            public void SetActiveFromNull()
            {
                Set("ActiveFrom", null);
            }

            public void SetActiveToNull()
            {
                Set("ActiveTo", null);
            }

            public void SetLastErrorReportedOnNull()
            {
                Set("LastErrorReportedOn", null);
            }
        }

        public class Rpt_ReportParameterRow : TypedRow
        {
            public Rpt_ReportParameterRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// ParameterName is the only column given a property; ReportID, ParameterValue and
            /// IsPassedToQuery are written only through AddRpt_ReportParameterRow in this code.
            /// </summary>
            public string ParameterName
            {
                get { return Get<string>("ParameterName"); }
                set { Set("ParameterName", value); }
            }
        }

        /// <summary>
        /// Exposes the output type, template, query text, timeout and suffix. SheetName, SheetCell,
        /// the connection string, FilePrefix and UseUniqueFilename have no property and are set
        /// through AddRpt_ReportQueryRow.
        /// </summary>
        public class Rpt_ReportQueryRow : TypedRow
        {
            public Rpt_ReportQueryRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ReportOutputTypeKey
            {
                get { return Get<string>("ReportOutputTypeKey"); }
                set { Set("ReportOutputTypeKey", value); }
            }

            public byte[] TemplateData
            {
                get { return Get<byte[]>("TemplateData"); }
                set { Set("TemplateData", value); }
            }

            public string SQLQuery
            {
                get { return Get<string>("SQLQuery"); }
                set { Set("SQLQuery", value); }
            }

            public int SQLQueryTimeoutSeconds
            {
                // The timeout is a whole number of seconds, stored as an int.
                get { return Get<int>("SQLQueryTimeoutSeconds"); }
                set { Set("SQLQueryTimeoutSeconds", value); }
            }

            public string FileSuffix
            {
                get { return Get<string>("FileSuffix"); }
                set { Set("FileSuffix", value); }
            }

            public bool IsTemplateDataNull()
            {
                return IsNull("TemplateData");
            }
        }

        /// <summary>
        /// Exposes the four address columns only. Subject, Body, AttachReport and IsBodyHtml are
        /// set through AddRpt_ReportDeliveryEmailRow in this code.
        /// </summary>
        public class Rpt_ReportDeliveryEmailRow : TypedRow
        {
            public Rpt_ReportDeliveryEmailRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string FromAddress
            {
                get { return Get<string>("FromAddress"); }
                set { Set("FromAddress", value); }
            }

            public string ToAddress
            {
                get { return Get<string>("ToAddress"); }
                set { Set("ToAddress", value); }
            }

            public string CCAddress
            {
                get { return Get<string>("CCAddress"); }
                set { Set("CCAddress", value); }
            }

            public string BCCAddress
            {
                get { return Get<string>("BCCAddress"); }
                set { Set("BCCAddress", value); }
            }
        }

        /// <summary>
        /// Exposes host, port, username and the temporary-file settings. Password, Folder and the
        /// overwrite and passive-transfer flags are set only through AddRpt_ReportDeliveryFTPRow in
        /// this code.
        /// </summary>
        public class Rpt_ReportDeliveryFTPRow : TypedRow
        {
            public Rpt_ReportDeliveryFTPRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Host
            {
                get { return Get<string>("Host"); }
                set { Set("Host", value); }
            }

            public int Port
            {
                get { return Get<int>("Port"); }
                set { Set("Port", value); }
            }

            public string Username
            {
                get { return Get<string>("Username"); }
                set { Set("Username", value); }
            }

            /// <summary>
            /// TempSuffix and UseTempPutMethod are separate columns, and neither setter checks the
            /// other, so a suffix can be stored while the flag is false.
            /// </summary>
            public string TempSuffix
            {
                get { return Get<string>("TempSuffix"); }
                set { Set("TempSuffix", value); }
            }

            public bool UseTempPutMethod
            {
                get { return Get<bool>("UseTempPutMethod"); }
                set { Set("UseTempPutMethod", value); }
            }
        }
    }
}
