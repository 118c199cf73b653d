/*
 * Holds one ad hoc report definition in four tables: the report row keyed by the identity
 * AdhocReportID, and its columns, roles and security paths, each tied back by an AdhocReportID
 * column through a named relation. The public constructor builds tables and relations through
 * InitializeDerivedDataSet; the serialization constructor adds none of its own. The typed Add
 * methods take a parent AdhocReportRow and copy its AdhocReportID into the child, and the row
 * classes read columns by name through Get and Set and walk relations by the same names used when
 * adding them.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport
{
    /// <summary>
    /// One ad hoc report definition being edited (AdhocDefinitionData.Data): the report, its columns,
    /// the roles that may use it and its security paths.
    /// </summary>
    [Serializable]
    public class dsdAdhocReport : DataSet
    {
        /// <summary>
        /// Backs the overridden SchemaSerializationMode; IncludeSchema by default, so serializing
        /// writes the table layout along with the rows.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAdhocReport()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Deserialization path: it skips InitializeDerivedDataSet, so tables and relations are not
        /// created by this constructor.
        /// </summary>
        protected dsdAdhocReport(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAdhocReport";
            // Tables must be added before the relations, which reach them through the AdhocReport
            // and child table properties; in the other order those properties return null and
            // Relations.Add fails.
            Tables.Add(new AdhocReportDataTable());
            Tables.Add(new AdhocReportColumnDataTable());
            Tables.Add(new AdhocReportRoleDataTable());
            Tables.Add(new AdhocReportSecurityPathDataTable());
            // Adding a relation by name and two columns also creates a unique constraint on
            // AdhocReport.AdhocReportID and a foreign key on each child, so a child's
            // AdhocReportID must be null or an existing report ID, and by default deleting a
            // report row deletes its children.
            Relations.Add("FK_AdhocReport_AdhocReportColumn", AdhocReport.Columns["AdhocReportID"], AdhocReportColumn.Columns["AdhocReportID"]);
            // These names are the keys that GetAdhocReportColumnRows and
            // AdhocReportColumnRow.AdhocReportRow pass to Children and Parent; renaming one means
            // renaming it there too.
            Relations.Add("FK_AdhocReport_AdhocReportRole", AdhocReport.Columns["AdhocReportID"], AdhocReportRole.Columns["AdhocReportID"]);
            Relations.Add("FK_AdhocReport_AdhocReportSecurityPath", AdhocReport.Columns["AdhocReportID"], AdhocReportSecurityPath.Columns["AdhocReportID"]);
        }

        public AdhocReportDataTable AdhocReport
        {
            get { return (AdhocReportDataTable)Tables["AdhocReport"]; }
        }

        public AdhocReportColumnDataTable AdhocReportColumn
        {
            get { return (AdhocReportColumnDataTable)Tables["AdhocReportColumn"]; }
        }

        public AdhocReportRoleDataTable AdhocReportRole
        {
            get { return (AdhocReportRoleDataTable)Tables["AdhocReportRole"]; }
        }

        public AdhocReportSecurityPathDataTable AdhocReportSecurityPath
        {
            get { return (AdhocReportSecurityPathDataTable)Tables["AdhocReportSecurityPath"]; }
        }

        [Serializable]
        public class AdhocReportDataTable : TypedTable<AdhocReportRow>
        {
            public AdhocReportDataTable() : base("AdhocReport")
            {
                // AdhocReportID is added first with AddIdentity; AddAdhocReportRow relies on that
                // position by passing null as the first value.
                AddIdentity("AdhocReportID");
                AddColumn("AdhocReportTypeID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("RootLogicalTableName", typeof(string));
                AddColumn("IgnoreProfileSecurity", typeof(bool));
            }

            public AdhocReportRow AddAdhocReportRow(long AdhocReportTypeID, string Name, string Description, string RootLogicalTableName, bool IgnoreProfileSecurity)
            {
                // Values follow the column order of the constructor, so reordering the columns
                // there shifts these arguments into the wrong columns.
                return AddRow(null, AdhocReportTypeID, Name, Description, RootLogicalTableName, IgnoreProfileSecurity);
            }
        }

        public class AdhocReportRow : TypedRow
        {
            public AdhocReportRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// A value already used by another report row fails the unique constraint the relations
            /// put on this column.
            /// </summary>
            public long AdhocReportID
            {
                get { return Get<long>("AdhocReportID"); }
                set { Set("AdhocReportID", value); }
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

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public string RootLogicalTableName
            {
                get { return Get<string>("RootLogicalTableName"); }
                set { Set("RootLogicalTableName", value); }
            }

            public bool IgnoreProfileSecurity
            {
                get { return Get<bool>("IgnoreProfileSecurity"); }
                set { Set("IgnoreProfileSecurity", value); }
            }

            public AdhocReportColumnRow[] GetAdhocReportColumnRows()
            {
                // The result is an array taken at call time; column rows added afterwards are not
                // in it.
                return Children<AdhocReportColumnRow>("FK_AdhocReport_AdhocReportColumn");
            }
        }

        [Serializable]
        public class AdhocReportColumnDataTable : TypedTable<AdhocReportColumnRow>
        {
            public AdhocReportColumnDataTable() : base("AdhocReportColumn")
            {
                // The identity comes first here too, so AddAdhocReportColumnRow passes null for it
                // and the parent's ID second.
                AddIdentity("AdhocReportColumnID");
                AddColumn("AdhocReportID", typeof(long));
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("FieldName", typeof(string));
                AddColumn("DisplayOrder", typeof(int));
                AddColumn("IsRequired", typeof(bool));
                AddColumn("IsSearchable", typeof(bool));
                AddColumn("IsDisplayable", typeof(bool));
                // Each alternate text column follows the bool paired with it, both in this column
                // list and in the Add method's arguments.
                AddColumn("UseAlternateTitle", typeof(bool));
                AddColumn("AlternateTitle", typeof(string));
                AddColumn("UseAlternateDescription", typeof(bool));
                AddColumn("AlternateDescription", typeof(string));
                AddColumn("RelationPath", typeof(string));
            }

            public AdhocReportColumnRow AddAdhocReportColumnRow(AdhocReportRow parentAdhocReportRowByFK_AdhocReport_AdhocReportColumn, string LogicalTableName, string FieldName, int DisplayOrder, bool IsRequired, bool IsSearchable, bool IsDisplayable, bool UseAlternateTitle, string AlternateTitle, bool UseAlternateDescription, string AlternateDescription, string RelationPath)
            {
                // A null parent gives a null AdhocReportID through ?., which the foreign key
                // accepts, leaving a column row tied to no report; otherwise the parent's ID is
                // copied.
                return AddRow(null, parentAdhocReportRowByFK_AdhocReport_AdhocReportColumn?.AdhocReportID, LogicalTableName, FieldName, DisplayOrder, IsRequired, IsSearchable, IsDisplayable, UseAlternateTitle, AlternateTitle, UseAlternateDescription, AlternateDescription, RelationPath);
            }
        }

        public class AdhocReportColumnRow : TypedRow
        {
            public AdhocReportColumnRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportColumnID
            {
                get { return Get<long>("AdhocReportColumnID"); }
                set { Set("AdhocReportColumnID", value); }
            }

            public long AdhocReportID
            {
                get { return Get<long>("AdhocReportID"); }
                // Changing it moves the column to another report, and the foreign key requires
                // that ID to exist in AdhocReport.
                set { Set("AdhocReportID", value); }
            }

            public string LogicalTableName
            {
                get { return Get<string>("LogicalTableName"); }
                set { Set("LogicalTableName", value); }
            }

            public string FieldName
            {
                get { return Get<string>("FieldName"); }
                set { Set("FieldName", value); }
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

            public AdhocReportRow AdhocReportRow
            {
                // Uses the same relation name as GetAdhocReportColumnRows, so both directions
                // follow AdhocReportID.
                get { return Parent<AdhocReportRow>("FK_AdhocReport_AdhocReportColumn"); }
            }
        }

        [Serializable]
        public class AdhocReportRoleDataTable : TypedTable<AdhocReportRoleRow>
        {
            public AdhocReportRoleDataTable() : base("AdhocReportRole")
            {
                // No identity and no key of its own: a role row is only its AdhocReportID and
                // RoleName, and nothing here stops the same role being added twice for one report.
                AddColumn("AdhocReportID", typeof(long));
                AddColumn("RoleName", typeof(string));
            }

            public AdhocReportRoleRow AddAdhocReportRoleRow(AdhocReportRow parentAdhocReportRowByFK_AdhocReport_AdhocReportRole, string RoleName)
            {
                // The parent's ID, or null, comes first and RoleName second, matching the two
                // columns in order.
                return AddRow(parentAdhocReportRowByFK_AdhocReport_AdhocReportRole?.AdhocReportID, RoleName);
            }
        }

        public class AdhocReportRoleRow : TypedRow
        {
            public AdhocReportRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportID
            {
                get { return Get<long>("AdhocReportID"); }
                set { Set("AdhocReportID", value); }
            }

            public string RoleName
            {
                get { return Get<string>("RoleName"); }
                set { Set("RoleName", value); }
            }
        }

        [Serializable]
        public class AdhocReportSecurityPathDataTable : TypedTable<AdhocReportSecurityPathRow>
        {
            public AdhocReportSecurityPathDataTable() : base("AdhocReportSecurityPath")
            {
                // Like roles, security paths have no identity; each row pairs a LogicalTableName
                // with a RelationPath under one report's ID.
                AddColumn("AdhocReportID", typeof(long));
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("RelationPath", typeof(string));
            }

            public AdhocReportSecurityPathRow AddAdhocReportSecurityPathRow(AdhocReportRow parentAdhocReportRowByFK_AdhocReport_AdhocReportSecurityPath, string LogicalTableName, string RelationPath)
            {
                // A null parent leaves AdhocReportID null, as in the other Add methods; otherwise
                // the parent's ID is copied.
                return AddRow(parentAdhocReportRowByFK_AdhocReport_AdhocReportSecurityPath?.AdhocReportID, LogicalTableName, RelationPath);
            }
        }

        public class AdhocReportSecurityPathRow : TypedRow
        {
            public AdhocReportSecurityPathRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportID
            {
                // Setting a new ID moves the path to another report, which must exist under the
                // foreign key.
                get { return Get<long>("AdhocReportID"); }
                set { Set("AdhocReportID", value); }
            }

            public string LogicalTableName
            {
                get { return Get<string>("LogicalTableName"); }
                set { Set("LogicalTableName", value); }
            }

            public string RelationPath
            {
                get { return Get<string>("RelationPath"); }
                set { Set("RelationPath", value); }
            }
        }
    }
}
