/*
 * Holds ad hoc report templates as one typed DataSet made of a template table and eight detail
 * tables. Seven of the detail tables are keyed to the template by AdhocReportTemplateID, and job
 * metadata is keyed to a job by AdhocReportTemplateJobID. The constructor adds every table first
 * and then the eight relations, each created with constraints, so parent IDs are unique and child
 * rows must point at an existing parent while constraints are enforced. Each child table's Add
 * helper takes a parent row instead of a raw ID and copies that row's ID into the child. The row
 * classes use the named relations to move between parents and children.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AdhocReport
{
    /// <summary>
    /// Ad hoc report templates (AdhocTemplateData.Data, GetAllTemplates): a template with its columns and sort
    /// order, its filters (a filter expression, or smart filters field by field), its options by type
    /// (1 row limit, 2 output type, 3 report layout, 4 auto-refresh, 5 group by, 6 sort list, 8 expand
    /// groups, 11 watch list only), run parameters, roles and its auto-generation job.
    /// </summary>
    [Serializable]
    public class dsdAdhocReportTemplate : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so a serialized template set carries its layout of tables and
        /// relations with it unless a caller switches the mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAdhocReportTemplate()
        {
            // Must run once per instance. A second run would add tables whose names are already
            // present, which the Tables collection rejects.
            InitializeDerivedDataSet();
        }

        protected dsdAdhocReportTemplate(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAdhocReportTemplate";
            // Tables go in before relations. The relation calls below reach columns through the
            // table properties, which would be null for a table not yet added.
            Tables.Add(new AdhocReportTemplateDataTable());
            Tables.Add(new AdhocReportTemplateColumnDataTable());
            Tables.Add(new AdhocReportTemplateFilterDataTable());
            Tables.Add(new AdhocReportTemplateSmartFilterDataTable());
            Tables.Add(new AdhocReportTemplateOptionDataTable());
            Tables.Add(new AdhocReportTemplateParamDataTable());
            Tables.Add(new AdhocReportTemplateRoleDataTable());
            Tables.Add(new AdhocReportTemplateJobDataTable());
            Tables.Add(new AdhocReportTemplateJobMetadataDataTable());
            // Each of these seven relations makes AdhocReportTemplateID unique in the template
            // table. While constraints are enforced, every child's AdhocReportTemplateID must then
            // match a template or be null, and a second template row with an existing ID fails to
            // add.
            Relations.Add("FK_AdhocReportTemplate_AdhocReportTemplateColumn", AdhocReportTemplate.Columns["AdhocReportTemplateID"], AdhocReportTemplateColumn.Columns["AdhocReportTemplateID"]);
            Relations.Add("FK_AdhocReportTemplate_AdhocReportTemplateFilter", AdhocReportTemplate.Columns["AdhocReportTemplateID"], AdhocReportTemplateFilter.Columns["AdhocReportTemplateID"]);
            Relations.Add("FK_AdhocReportTemplate_AdhocReportTemplateSmartFilter", AdhocReportTemplate.Columns["AdhocReportTemplateID"], AdhocReportTemplateSmartFilter.Columns["AdhocReportTemplateID"]);
            Relations.Add("FK_AdhocReportTemplate_AdhocReportTemplateOption", AdhocReportTemplate.Columns["AdhocReportTemplateID"], AdhocReportTemplateOption.Columns["AdhocReportTemplateID"]);
            Relations.Add("FK_AdhocReportTemplate_AdhocReportTemplateParam", AdhocReportTemplate.Columns["AdhocReportTemplateID"], AdhocReportTemplateParam.Columns["AdhocReportTemplateID"]);
            Relations.Add("FK_AdhocReportTemplate_AdhocReportTemplateRole", AdhocReportTemplate.Columns["AdhocReportTemplateID"], AdhocReportTemplateRole.Columns["AdhocReportTemplateID"]);
            Relations.Add("FK_AdhocReportTemplate_AdhocReportTemplateJob", AdhocReportTemplate.Columns["AdhocReportTemplateID"], AdhocReportTemplateJob.Columns["AdhocReportTemplateID"]);
            // Second level: job metadata hangs under a job rather than under the template, so
            // AdhocReportTemplateJobID must be unique among job rows.
            Relations.Add("FK_AdhocReportTemplateJob_AdhocReportTemplateJobMetadata", AdhocReportTemplateJob.Columns["AdhocReportTemplateJobID"], AdhocReportTemplateJobMetadata.Columns["AdhocReportTemplateJobID"]);
        }

        public AdhocReportTemplateDataTable AdhocReportTemplate
        {
            get { return (AdhocReportTemplateDataTable)Tables["AdhocReportTemplate"]; }
        }

        public AdhocReportTemplateColumnDataTable AdhocReportTemplateColumn
        {
            get { return (AdhocReportTemplateColumnDataTable)Tables["AdhocReportTemplateColumn"]; }
        }

        public AdhocReportTemplateFilterDataTable AdhocReportTemplateFilter
        {
            get { return (AdhocReportTemplateFilterDataTable)Tables["AdhocReportTemplateFilter"]; }
        }

        public AdhocReportTemplateSmartFilterDataTable AdhocReportTemplateSmartFilter
        {
            get { return (AdhocReportTemplateSmartFilterDataTable)Tables["AdhocReportTemplateSmartFilter"]; }
        }

        public AdhocReportTemplateOptionDataTable AdhocReportTemplateOption
        {
            get { return (AdhocReportTemplateOptionDataTable)Tables["AdhocReportTemplateOption"]; }
        }

        public AdhocReportTemplateParamDataTable AdhocReportTemplateParam
        {
            get { return (AdhocReportTemplateParamDataTable)Tables["AdhocReportTemplateParam"]; }
        }

        public AdhocReportTemplateRoleDataTable AdhocReportTemplateRole
        {
            get { return (AdhocReportTemplateRoleDataTable)Tables["AdhocReportTemplateRole"]; }
        }

        public AdhocReportTemplateJobDataTable AdhocReportTemplateJob
        {
            get { return (AdhocReportTemplateJobDataTable)Tables["AdhocReportTemplateJob"]; }
        }

        public AdhocReportTemplateJobMetadataDataTable AdhocReportTemplateJobMetadata
        {
            get { return (AdhocReportTemplateJobMetadataDataTable)Tables["AdhocReportTemplateJobMetadata"]; }
        }

        [Serializable]
        public class AdhocReportTemplateDataTable : TypedTable<AdhocReportTemplateRow>
        {
            public AdhocReportTemplateDataTable() : base("AdhocReportTemplate")
            {
                // The ID column is made with AddIdentity instead of AddColumn, and
                // AddAdhocReportTemplateRow passes null into its slot, so callers never pass a
                // template ID themselves.
                AddIdentity("AdhocReportTemplateID");
                AddColumn("AdhocReportID", typeof(long));
                AddColumn("ProfileID", typeof(long));
                AddColumn("UserID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("IsDefault", typeof(bool));
                AddColumn("Unnamed1", typeof(int));
            }

            public AdhocReportTemplateRow AddAdhocReportTemplateRow(long AdhocReportID, long ProfileID, long UserID, string Name, string Description, bool IsDefault, int Unnamed1)
            {
                // Values go in column order: the leading null lines up with AdhocReportTemplateID,
                // followed by AdhocReportID through Unnamed1. ProfileID and UserID arrive as plain
                // longs here; calling SetProfileIDNull or SetUserIDNull on the returned row clears
                // them afterwards.
                return AddRow(null, AdhocReportID, ProfileID, UserID, Name, Description, IsDefault, Unnamed1);
            }
        }

        public class AdhocReportTemplateRow : TypedRow
        {
            public AdhocReportTemplateRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
            }

            public long AdhocReportID
            {
                get { return Get<long>("AdhocReportID"); }
                set { Set("AdhocReportID", value); }
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public long UserID
            {
                get { return Get<long>("UserID"); }
                set { Set("UserID", value); }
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

            public bool IsDefault
            {
                get { return Get<bool>("IsDefault"); }
                set { Set("IsDefault", value); }
            }

            public int Unnamed1
            {
                get { return Get<int>("Unnamed1"); }
                set { Set("Unnamed1", value); }
            }

            /// <summary>
            /// Clears ProfileID, a state the long property cannot express. Readers test
            /// IsProfileIDNull before reading ProfileID.
            /// </summary>
            public void SetProfileIDNull()
            {
                Set("ProfileID", null);
            }

            /// <summary>
            /// Clears UserID in the same way; pair with IsUserIDNull when reading.
            /// </summary>
            public void SetUserIDNull()
            {
                Set("UserID", null);
            }

            /// <summary>
            /// Check this before reading ProfileID, since the property returns long, which has no
            /// value for a missing cell.
            /// </summary>
            public bool IsProfileIDNull()
            {
                return IsNull("ProfileID");
            }

            public bool IsUserIDNull()
            {
                return IsNull("UserID");
            }

            /// <summary>
            /// Returns the column rows whose AdhocReportTemplateID equals this template's. Nothing
            /// here sorts them by FieldOrder or OrderByPriority, so callers sort on those when
            /// order matters.
            /// </summary>
            public AdhocReportTemplateColumnRow[] GetAdhocReportTemplateColumnRows()
            {
                return Children<AdhocReportTemplateColumnRow>("FK_AdhocReportTemplate_AdhocReportTemplateColumn");
            }

            /// <summary>
            /// Options come back as raw rows. Nothing in the schema stops two rows with the same
            /// AdhocReportOptionTypeID under one template, so code reading a single option type has
            /// to decide which row counts.
            /// </summary>
            public AdhocReportTemplateOptionRow[] GetAdhocReportTemplateOptionRows()
            {
                return Children<AdhocReportTemplateOptionRow>("FK_AdhocReportTemplate_AdhocReportTemplateOption");
            }

            /// <summary>
            /// Roles are plain RoleName strings per template, and as with options the schema does
            /// not prevent the same name appearing twice.
            /// </summary>
            public AdhocReportTemplateRoleRow[] GetAdhocReportTemplateRoleRows()
            {
                return Children<AdhocReportTemplateRoleRow>("FK_AdhocReportTemplate_AdhocReportTemplateRole");
            }
        }

        [Serializable]
        public class AdhocReportTemplateColumnDataTable : TypedTable<AdhocReportTemplateColumnRow>
        {
            public AdhocReportTemplateColumnDataTable() : base("AdhocReportTemplateColumn")
            {
                AddIdentity("AdhocReportTemplateColumnID");
                AddColumn("AdhocReportTemplateID", typeof(long));
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("FieldName", typeof(string));
                // FieldOrder and OrderByPriority are plain ints, and OrderByDirection is free
                // text. The schema checks no range or allowed value for any of them.
                AddColumn("FieldOrder", typeof(int));
                AddColumn("RelationPath", typeof(string));
                AddColumn("OrderByPriority", typeof(int));
                AddColumn("OrderByDirection", typeof(string));
            }

            public AdhocReportTemplateColumnRow AddAdhocReportTemplateColumnRow(AdhocReportTemplateRow parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateColumn, string LogicalTableName, string FieldName, int FieldOrder, string RelationPath, int OrderByPriority, string OrderByDirection)
            {
                // The ID comes from the parent row. For a template whose ID is 7, the new row gets
                // AdhocReportTemplateID 7 and shows up in that template's
                // GetAdhocReportTemplateColumnRows. With a null parent, the ?. operator passes
                // null for the ID instead of throwing, and the row then belongs to no template.
                return AddRow(null, parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateColumn?.AdhocReportTemplateID, LogicalTableName, FieldName, FieldOrder, RelationPath, OrderByPriority, OrderByDirection);
            }
        }

        public class AdhocReportTemplateColumnRow : TypedRow
        {
            public AdhocReportTemplateColumnRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateColumnID
            {
                get { return Get<long>("AdhocReportTemplateColumnID"); }
                set { Set("AdhocReportTemplateColumnID", value); }
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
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

            public int FieldOrder
            {
                get { return Get<int>("FieldOrder"); }
                set { Set("FieldOrder", value); }
            }

            public string RelationPath
            {
                get { return Get<string>("RelationPath"); }
                set { Set("RelationPath", value); }
            }

            public int OrderByPriority
            {
                get { return Get<int>("OrderByPriority"); }
                set { Set("OrderByPriority", value); }
            }

            public string OrderByDirection
            {
                get { return Get<string>("OrderByDirection"); }
                set { Set("OrderByDirection", value); }
            }

            public AdhocReportTemplateRow AdhocReportTemplateRow
            {
                // Returns the template row whose AdhocReportTemplateID equals this row's, through
                // the column relation.
                get { return Parent<AdhocReportTemplateRow>("FK_AdhocReportTemplate_AdhocReportTemplateColumn"); }
            }
        }

        [Serializable]
        public class AdhocReportTemplateFilterDataTable : TypedTable<AdhocReportTemplateFilterRow>
        {
            public AdhocReportTemplateFilterDataTable() : base("AdhocReportTemplateFilter")
            {
                AddIdentity("AdhocReportTemplateFilterID");
                AddColumn("AdhocReportTemplateID", typeof(long));
                AddColumn("LogicalTableName", typeof(string));
                // FilterData and DisplayFilterData are stored side by side as separate strings.
                // The schema links them in no way, so changing one leaves the other as it was.
                AddColumn("FilterData", typeof(string));
                AddColumn("DisplayFilterData", typeof(string));
                AddColumn("Unnamed1", typeof(string));
            }

            public AdhocReportTemplateFilterRow AddAdhocReportTemplateFilterRow(AdhocReportTemplateRow parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateFilter, string LogicalTableName, string FilterData, string DisplayFilterData, string Unnamed1)
            {
                // Same pattern as the column helper: the leading null fills
                // AdhocReportTemplateFilterID, and the parent row supplies AdhocReportTemplateID.
                return AddRow(null, parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateFilter?.AdhocReportTemplateID, LogicalTableName, FilterData, DisplayFilterData, Unnamed1);
            }
        }

        public class AdhocReportTemplateFilterRow : TypedRow
        {
            public AdhocReportTemplateFilterRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateFilterID
            {
                get { return Get<long>("AdhocReportTemplateFilterID"); }
                set { Set("AdhocReportTemplateFilterID", value); }
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
            }

            public string LogicalTableName
            {
                get { return Get<string>("LogicalTableName"); }
                set { Set("LogicalTableName", value); }
            }

            public string FilterData
            {
                get { return Get<string>("FilterData"); }
                set { Set("FilterData", value); }
            }

            public string DisplayFilterData
            {
                get { return Get<string>("DisplayFilterData"); }
                set { Set("DisplayFilterData", value); }
            }

            public string Unnamed1
            {
                get { return Get<string>("Unnamed1"); }
                set { Set("Unnamed1", value); }
            }

            public AdhocReportTemplateRow AdhocReportTemplateRow
            {
                // Resolves the owning template through the filter relation, matching on
                // AdhocReportTemplateID.
                get { return Parent<AdhocReportTemplateRow>("FK_AdhocReportTemplate_AdhocReportTemplateFilter"); }
            }
        }

        [Serializable]
        public class AdhocReportTemplateSmartFilterDataTable : TypedTable<AdhocReportTemplateSmartFilterRow>
        {
            public AdhocReportTemplateSmartFilterDataTable() : base("AdhocReportTemplateSmartFilter")
            {
                AddIdentity("AdhocReportTemplateSmartFilterID");
                AddColumn("AdhocReportTemplateID", typeof(long));
                // AdhocReportFilterTypeID is a bare long with no relation or lookup table in this
                // set, so the schema accepts any value.
                AddColumn("AdhocReportFilterTypeID", typeof(long));
                AddColumn("LogicalTableName", typeof(string));
                AddColumn("FieldName", typeof(string));
                AddColumn("Value1", typeof(string));
                AddColumn("Value2", typeof(string));
                AddColumn("InternalDescription", typeof(string));
                // UseFormula is stored next to both plain values and both formula strings. All
                // four stay in the row whatever the flag holds, because nothing here clears the
                // pair that is not in use.
                AddColumn("UseFormula", typeof(bool));
                AddColumn("Value1Formula", typeof(string));
                AddColumn("Value2Formula", typeof(string));
                // IsPrompt and PromptOrder are independent columns, and PromptOrder keeps its
                // value even on rows where IsPrompt is false.
                AddColumn("IsPrompt", typeof(bool));
                AddColumn("PromptOrder", typeof(int));
                AddColumn("RelationPath", typeof(string));
                AddColumn("IsQuickSearch", typeof(bool));
            }

            public AdhocReportTemplateSmartFilterRow AddAdhocReportTemplateSmartFilterRow(AdhocReportTemplateRow parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateSmartFilter, long AdhocReportFilterTypeID, string LogicalTableName, string FieldName, string Value1, string Value2, string InternalDescription, bool UseFormula, string Value1Formula, string Value2Formula, bool IsPrompt, int PromptOrder, string RelationPath, bool IsQuickSearch)
            {
                // Arguments line up with the column order above, after the leading null for
                // AdhocReportTemplateSmartFilterID. Swapping two string arguments, such as Value1
                // and Value2 or LogicalTableName and FieldName, still compiles but stores each
                // value in the other column.
                return AddRow(null, parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateSmartFilter?.AdhocReportTemplateID, AdhocReportFilterTypeID, LogicalTableName, FieldName, Value1, Value2, InternalDescription, UseFormula, Value1Formula, Value2Formula, IsPrompt, PromptOrder, RelationPath, IsQuickSearch);
            }
        }

        public class AdhocReportTemplateSmartFilterRow : TypedRow
        {
            public AdhocReportTemplateSmartFilterRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateSmartFilterID
            {
                get { return Get<long>("AdhocReportTemplateSmartFilterID"); }
                set { Set("AdhocReportTemplateSmartFilterID", value); }
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
            }

            public long AdhocReportFilterTypeID
            {
                get { return Get<long>("AdhocReportFilterTypeID"); }
                set { Set("AdhocReportFilterTypeID", value); }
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

            public string Value1
            {
                get { return Get<string>("Value1"); }
                set { Set("Value1", value); }
            }

            public string Value2
            {
                get { return Get<string>("Value2"); }
                set { Set("Value2", value); }
            }

            public string InternalDescription
            {
                get { return Get<string>("InternalDescription"); }
                set { Set("InternalDescription", value); }
            }

            public bool UseFormula
            {
                get { return Get<bool>("UseFormula"); }
                set { Set("UseFormula", value); }
            }

            public string Value1Formula
            {
                get { return Get<string>("Value1Formula"); }
                set { Set("Value1Formula", value); }
            }

            public string Value2Formula
            {
                get { return Get<string>("Value2Formula"); }
                set { Set("Value2Formula", value); }
            }

            public bool IsPrompt
            {
                get { return Get<bool>("IsPrompt"); }
                set { Set("IsPrompt", value); }
            }

            public int PromptOrder
            {
                get { return Get<int>("PromptOrder"); }
                set { Set("PromptOrder", value); }
            }

            public string RelationPath
            {
                get { return Get<string>("RelationPath"); }
                set { Set("RelationPath", value); }
            }

            public bool IsQuickSearch
            {
                get { return Get<bool>("IsQuickSearch"); }
                set { Set("IsQuickSearch", value); }
            }

            /// <summary>
            /// Value1 and Value2 may be empty cells, so test with these methods before treating
            /// either value as present.
            /// </summary>
            public bool IsValue1Null()
            {
                return IsNull("Value1");
            }

            public bool IsValue2Null()
            {
                return IsNull("Value2");
            }

            public AdhocReportTemplateRow AdhocReportTemplateRow
            {
                // Returns the owning template row for this smart filter, matched on
                // AdhocReportTemplateID.
                get { return Parent<AdhocReportTemplateRow>("FK_AdhocReportTemplate_AdhocReportTemplateSmartFilter"); }
            }
        }

        [Serializable]
        public class AdhocReportTemplateOptionDataTable : TypedTable<AdhocReportTemplateOptionRow>
        {
            public AdhocReportTemplateOptionDataTable() : base("AdhocReportTemplateOption")
            {
                // No ID column: an option row is identified only by its template and
                // AdhocReportOptionTypeID. OptionValue is text whatever the option type, so
                // readers convert it according to the type.
                AddColumn("AdhocReportTemplateID", typeof(long));
                AddColumn("AdhocReportOptionTypeID", typeof(long));
                AddColumn("OptionValue", typeof(string));
            }

            public AdhocReportTemplateOptionRow AddAdhocReportTemplateOptionRow(AdhocReportTemplateRow parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateOption, long AdhocReportOptionTypeID, string OptionValue)
            {
                // Unlike the tables with an identity column, this AddRow call has no leading null.
                // The first value is the parent's AdhocReportTemplateID, followed by the option
                // type and the value.
                return AddRow(parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateOption?.AdhocReportTemplateID, AdhocReportOptionTypeID, OptionValue);
            }
        }

        public class AdhocReportTemplateOptionRow : TypedRow
        {
            public AdhocReportTemplateOptionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
            }

            public long AdhocReportOptionTypeID
            {
                get { return Get<long>("AdhocReportOptionTypeID"); }
                set { Set("AdhocReportOptionTypeID", value); }
            }

            public string OptionValue
            {
                get { return Get<string>("OptionValue"); }
                set { Set("OptionValue", value); }
            }

            public AdhocReportTemplateRow AdhocReportTemplateRow
            {
                // Resolves the owning template through the option relation.
                get { return Parent<AdhocReportTemplateRow>("FK_AdhocReportTemplate_AdhocReportTemplateOption"); }
            }
        }

        [Serializable]
        public class AdhocReportTemplateParamDataTable : TypedTable<AdhocReportTemplateParamRow>
        {
            public AdhocReportTemplateParamDataTable() : base("AdhocReportTemplateParam")
            {
                // ParamName and ParamValue form free-text pairs per template. The template row has
                // no getter for them, so they are found by filtering this table on
                // AdhocReportTemplateID.
                AddColumn("AdhocReportTemplateID", typeof(long));
                AddColumn("ParamName", typeof(string));
                AddColumn("ParamValue", typeof(string));
            }

            public AdhocReportTemplateParamRow AddAdhocReportTemplateParamRow(AdhocReportTemplateRow parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateParam, string ParamName, string ParamValue)
            {
                // The first value is the parent's template ID, or null when no parent is given; no
                // identity slot precedes it.
                return AddRow(parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateParam?.AdhocReportTemplateID, ParamName, ParamValue);
            }
        }

        public class AdhocReportTemplateParamRow : TypedRow
        {
            public AdhocReportTemplateParamRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
            }

            public string ParamName
            {
                get { return Get<string>("ParamName"); }
                set { Set("ParamName", value); }
            }

            public string ParamValue
            {
                get { return Get<string>("ParamValue"); }
                set { Set("ParamValue", value); }
            }
        }

        [Serializable]
        public class AdhocReportTemplateRoleDataTable : TypedTable<AdhocReportTemplateRoleRow>
        {
            public AdhocReportTemplateRoleDataTable() : base("AdhocReportTemplateRole")
            {
                // A role row is just a template ID and a RoleName, with no ID column of its own.
                AddColumn("AdhocReportTemplateID", typeof(long));
                AddColumn("RoleName", typeof(string));
            }

            public AdhocReportTemplateRoleRow AddAdhocReportTemplateRoleRow(AdhocReportTemplateRow parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateRole, string RoleName)
            {
                // Takes the parent's AdhocReportTemplateID as the first value, the same as the
                // option and param helpers.
                return AddRow(parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateRole?.AdhocReportTemplateID, RoleName);
            }
        }

        public class AdhocReportTemplateRoleRow : TypedRow
        {
            public AdhocReportTemplateRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
            }

            public string RoleName
            {
                get { return Get<string>("RoleName"); }
                set { Set("RoleName", value); }
            }
        }

        [Serializable]
        public class AdhocReportTemplateJobDataTable : TypedTable<AdhocReportTemplateJobRow>
        {
            public AdhocReportTemplateJobDataTable() : base("AdhocReportTemplateJob")
            {
                // The job ID is set up like the template's own ID, and it is the parent key that
                // job metadata rows point at.
                AddIdentity("AdhocReportTemplateJobID");
                AddColumn("AdhocReportTemplateID", typeof(long));
                // ScheduleID, ProfileID and NotificationTypeID are plain longs with no relation in
                // this set. Only AdhocReportTemplateID ties a job to another table here.
                AddColumn("ScheduleID", typeof(long));
                AddColumn("ProfileID", typeof(long));
                AddColumn("NotificationTypeID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("CreatedBy", typeof(string));
                // CreatedDate and ModifiedDate hold whatever the caller passes. The Add helper
                // below takes both from its arguments and sets neither itself.
                AddColumn("CreatedDate", typeof(DateTime));
                AddColumn("ModifiedBy", typeof(string));
                AddColumn("ModifiedDate", typeof(DateTime));
            }

            public AdhocReportTemplateJobRow AddAdhocReportTemplateJobRow(AdhocReportTemplateRow parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateJob, long ScheduleID, long ProfileID, long NotificationTypeID, string Name, string Description, string CreatedBy, DateTime CreatedDate, string ModifiedBy, DateTime ModifiedDate)
            {
                // The leading null fills AdhocReportTemplateJobID, and the parent template
                // supplies AdhocReportTemplateID. The remaining values follow the column order
                // above, ending with ModifiedDate.
                return AddRow(null, parentAdhocReportTemplateRowByFK_AdhocReportTemplate_AdhocReportTemplateJob?.AdhocReportTemplateID, ScheduleID, ProfileID, NotificationTypeID, Name, Description, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate);
            }

            public void RemoveAdhocReportTemplateJobRow(AdhocReportTemplateJobRow row)
            {
                // DataRowCollection.Remove takes the row out at once, as a delete followed by
                // accepting the change. The job therefore does not stay behind as a pending
                // deletion for a later save to act on.
                Rows.Remove(row);
            }
        }

        public class AdhocReportTemplateJobRow : TypedRow
        {
            public AdhocReportTemplateJobRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateJobID
            {
                get { return Get<long>("AdhocReportTemplateJobID"); }
                set { Set("AdhocReportTemplateJobID", value); }
            }

            public long AdhocReportTemplateID
            {
                get { return Get<long>("AdhocReportTemplateID"); }
                set { Set("AdhocReportTemplateID", value); }
            }

            public long ScheduleID
            {
                get { return Get<long>("ScheduleID"); }
                set { Set("ScheduleID", value); }
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public long NotificationTypeID
            {
                get { return Get<long>("NotificationTypeID"); }
                set { Set("NotificationTypeID", value); }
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

            public string CreatedBy
            {
                get { return Get<string>("CreatedBy"); }
                set { Set("CreatedBy", value); }
            }

            public DateTime CreatedDate
            {
                get { return Get<DateTime>("CreatedDate"); }
                set { Set("CreatedDate", value); }
            }

            public string ModifiedBy
            {
                get { return Get<string>("ModifiedBy"); }
                set { Set("ModifiedBy", value); }
            }

            public DateTime ModifiedDate
            {
                get { return Get<DateTime>("ModifiedDate"); }
                set { Set("ModifiedDate", value); }
            }

            /// <summary>
            /// Returns the metadata rows whose AdhocReportTemplateJobID equals this job's. Property
            /// names are free text, and nothing stops one name appearing twice for the same job.
            /// </summary>
            public AdhocReportTemplateJobMetadataRow[] GetAdhocReportTemplateJobMetadataRows()
            {
                return Children<AdhocReportTemplateJobMetadataRow>("FK_AdhocReportTemplateJob_AdhocReportTemplateJobMetadata");
            }
        }

        [Serializable]
        public class AdhocReportTemplateJobMetadataDataTable : TypedTable<AdhocReportTemplateJobMetadataRow>
        {
            public AdhocReportTemplateJobMetadataDataTable() : base("AdhocReportTemplateJobMetadata")
            {
                // No ID column of its own: a metadata row is a name and value pair under one job.
                AddColumn("AdhocReportTemplateJobID", typeof(long));
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
            }

            public AdhocReportTemplateJobMetadataRow AddAdhocReportTemplateJobMetadataRow(AdhocReportTemplateJobRow parentAdhocReportTemplateJobRowByFK_AdhocReportTemplateJob_AdhocReportTemplateJobMetadata, string PropertyName, string PropertyValue)
            {
                // Copies the job's ID into the new row; a job with ID 3, for example, gets a
                // metadata row with AdhocReportTemplateJobID 3. A null job leaves that ID null, so
                // the row belongs to no job.
                return AddRow(parentAdhocReportTemplateJobRowByFK_AdhocReportTemplateJob_AdhocReportTemplateJobMetadata?.AdhocReportTemplateJobID, PropertyName, PropertyValue);
            }

            public void RemoveAdhocReportTemplateJobMetadataRow(AdhocReportTemplateJobMetadataRow row)
            {
                // Same removal as for jobs: the row leaves the table immediately, with no pending
                // deletion left behind.
                Rows.Remove(row);
            }
        }

        public class AdhocReportTemplateJobMetadataRow : TypedRow
        {
            public AdhocReportTemplateJobMetadataRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long AdhocReportTemplateJobID
            {
                get { return Get<long>("AdhocReportTemplateJobID"); }
                set { Set("AdhocReportTemplateJobID", value); }
            }

            public string PropertyName
            {
                get { return Get<string>("PropertyName"); }
                set { Set("PropertyName", value); }
            }

            public string PropertyValue
            {
                get { return Get<string>("PropertyValue"); }
                set { Set("PropertyValue", value); }
            }
        }
    }
}
