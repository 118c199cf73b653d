/*
 * Typed ADO.NET data set for a BIE flowchart, built on the TypedTable and TypedRow helpers.
 * Construction adds four tables and then three named relations. Table accessors look tables up by
 * name, row properties read and write columns by name, and Parent and Children follow relations by
 * name, so each string has to match where it is declared. Step rows reach their step type and
 * their property rows through relations, while the True and False links between steps are plain
 * GUID strings that nothing here resolves.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.BIE
{
    /// <summary>
    /// A BIE flowchart: its header (with the diagram layout), its steps linked to each other by the
    /// GUIDs of their diagram shapes (True and False links), each step's named properties, and the
    /// step types that say which assembly and class run a step.
    /// </summary>
    [Serializable]
    public class dsdSteps : DataSet
    {
        /// <summary>
        /// Backs the SchemaSerializationMode override. It starts at IncludeSchema, so serializing
        /// the data set writes its schema along with the rows unless a caller sets another mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Builds the whole schema, so a new instance already has every table and relation and the
        /// typed accessors return non-null tables.
        /// </summary>
        public dsdSteps()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSteps(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Tables must be added before relations. Each relation reaches its columns through the
        /// typed accessors, which look tables up by name and give null for a table not yet added.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSteps";
            Tables.Add(new BIEFlowchartDataTable());
            Tables.Add(new BIEStepTypeDataTable());
            Tables.Add(new BIEFlowchartStepDataTable());
            Tables.Add(new BIEFlowchartStepPropertyDataTable());
            // Adding a relation from two columns also creates a unique constraint on the parent
            // column and a foreign key on the child column. While EnforceConstraints is true, a
            // step's BIEFlowchartKey must be null or match a BIEFlowchart row, and a key may
            // appear in only one header row.
            Relations.Add("FK_BIEFlowchart_BIEFlowchartStep", BIEFlowchart.Columns["BIEFlowchartKey"], BIEFlowchartStep.Columns["BIEFlowchartKey"]);
            // Same rule for step types: a step with StepTypeKey "A" is rejected until a
            // BIEStepType row with key "A" is in the table, so step types have to be loaded before
            // steps.
            Relations.Add("FK_BIEStepType_BIEFlowchartStep", BIEStepType.Columns["BIEStepTypeKey"], BIEFlowchartStep.Columns["StepTypeKey"]);
            // The foreign key created here has cascading delete and update rules by default.
            // Deleting a step row deletes its property rows, and a changed BIEFlowchartStepID is
            // copied into them.
            Relations.Add("FK_BIEFlowchartStep_BIEFlowchartStepProperty", BIEFlowchartStep.Columns["BIEFlowchartStepID"], BIEFlowchartStepProperty.Columns["BIEFlowchartStepID"]);
        }

        /// <summary>
        /// Each accessor casts the table found under the name its class passes to the base
        /// constructor; if the two names differ, the accessor returns null.
        /// </summary>
        public BIEFlowchartDataTable BIEFlowchart
        {
            get { return (BIEFlowchartDataTable)Tables["BIEFlowchart"]; }
        }

        public BIEStepTypeDataTable BIEStepType
        {
            get { return (BIEStepTypeDataTable)Tables["BIEStepType"]; }
        }

        public BIEFlowchartStepDataTable BIEFlowchartStep
        {
            get { return (BIEFlowchartStepDataTable)Tables["BIEFlowchartStep"]; }
        }

        public BIEFlowchartStepPropertyDataTable BIEFlowchartStepProperty
        {
            get { return (BIEFlowchartStepPropertyDataTable)Tables["BIEFlowchartStepProperty"]; }
        }

        [Serializable]
        public class BIEFlowchartDataTable : TypedTable<BIEFlowchartRow>
        {
            public BIEFlowchartDataTable() : base("BIEFlowchart")
            {
                AddColumn("BIEFlowchartKey", typeof(string), true);
                AddColumn("ProfileID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("DiagramData", typeof(string));
                AddColumn("Schema", typeof(string));
                AddColumn("ModuleKey", typeof(string));
                AddColumn("PermissionKey", typeof(string));
            }
        }

        /// <summary>
        /// Maps a BIEStepTypeKey to the AssemblyFile and ClassName pair; step rows refer to it
        /// through StepTypeKey.
        /// </summary>
        [Serializable]
        public class BIEStepTypeDataTable : TypedTable<BIEStepTypeRow>
        {
            public BIEStepTypeDataTable() : base("BIEStepType")
            {
                AddColumn("BIEStepTypeKey", typeof(string), true);
                AddColumn("AssemblyFile", typeof(string));
                AddColumn("ClassName", typeof(string));
            }
        }

        /// <summary>
        /// BIEFlowchartStepID from AddIdentity is the parent column for property rows;
        /// BIEFlowchartKey and StepTypeKey are the child columns of the other two relations.
        /// </summary>
        [Serializable]
        public class BIEFlowchartStepDataTable : TypedTable<BIEFlowchartStepRow>
        {
            public BIEFlowchartStepDataTable() : base("BIEFlowchartStep")
            {
                AddIdentity("BIEFlowchartStepID");
                AddColumn("BIEFlowchartKey", typeof(string));
                AddColumn("StepTypeKey", typeof(string));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("TechnicalDescription", typeof(string));
                // These two columns and GUID take part in no relation or constraint, so nothing
                // here checks that a True or False value names the GUID of another step row; an
                // empty or unmatched value is simply stored.
                AddColumn("TrueFlowchartStepGUID", typeof(string));
                AddColumn("FalseFlowchartStepGUID", typeof(string));
                AddColumn("GUID", typeof(string));
            }

            /// <summary>
            /// Values go to AddRow in the column order set by the constructor: ID, flowchart key,
            /// step type key, Name, Description, TechnicalDescription, True GUID, False GUID, GUID.
            /// The ID is passed as null, and a null parent row leaves its key null, which the
            /// relations accept.
            /// </summary>
            public BIEFlowchartStepRow AddBIEFlowchartStepRow(BIEFlowchartRow parentBIEFlowchartRowByFK_BIEFlowchart_BIEFlowchartStep, BIEStepTypeRow parentBIEStepTypeRowByFK_BIEStepType_BIEFlowchartStep, string Name, string Description, string TechnicalDescription, string TrueFlowchartStepGUID, string FalseFlowchartStepGUID, string GUID)
            {
                return AddRow(null,
                    parentBIEFlowchartRowByFK_BIEFlowchart_BIEFlowchartStep == null ? null : parentBIEFlowchartRowByFK_BIEFlowchart_BIEFlowchartStep.BIEFlowchartKey,
                    parentBIEStepTypeRowByFK_BIEStepType_BIEFlowchartStep == null ? null : parentBIEStepTypeRowByFK_BIEStepType_BIEFlowchartStep.BIEStepTypeKey,
                    Name, Description, TechnicalDescription, TrueFlowchartStepGUID, FalseFlowchartStepGUID, GUID);
            }
        }

        [Serializable]
        public class BIEFlowchartStepPropertyDataTable : TypedTable<BIEFlowchartStepPropertyRow>
        {
            public BIEFlowchartStepPropertyDataTable() : base("BIEFlowchartStepProperty")
            {
                // The relation to the step table needs this long column to have the same type as
                // the step table's BIEFlowchartStepID column.
                AddColumn("BIEFlowchartStepID", typeof(long), true);
                AddColumn("Name", typeof(string), true);
                AddColumn("Value", typeof(string));
            }

            /// <summary>
            /// Reads the ID straight from the parent row, so the parent must not be null. With
            /// constraints on, that step ID must already exist in BIEFlowchartStep for the new row
            /// to be accepted.
            /// </summary>
            public BIEFlowchartStepPropertyRow AddBIEFlowchartStepPropertyRow(BIEFlowchartStepRow parentBIEFlowchartStepRowByFK_BIEFlowchartStep_BIEFlowchartStepProperty, string Name, string Value)
            {
                return AddRow(parentBIEFlowchartStepRowByFK_BIEFlowchartStep_BIEFlowchartStepProperty.BIEFlowchartStepID, Name, Value);
            }
        }

        public class BIEFlowchartRow : TypedRow
        {
            public BIEFlowchartRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string BIEFlowchartKey
            {
                get { return Get<string>("BIEFlowchartKey"); }
                set { Set("BIEFlowchartKey", value); }
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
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

            public string DiagramData
            {
                get { return Get<string>("DiagramData"); }
                set { Set("DiagramData", value); }
            }

            public string Schema
            {
                get { return Get<string>("Schema"); }
                set { Set("Schema", value); }
            }
        }

        public class BIEStepTypeRow : TypedRow
        {
            public BIEStepTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string BIEStepTypeKey
            {
                get { return Get<string>("BIEStepTypeKey"); }
                set { Set("BIEStepTypeKey", value); }
            }

            public string AssemblyFile
            {
                get { return Get<string>("AssemblyFile"); }
                set { Set("AssemblyFile", value); }
            }

            public string ClassName
            {
                get { return Get<string>("ClassName"); }
                set { Set("ClassName", value); }
            }
        }

        public class BIEFlowchartStepRow : TypedRow
        {
            public BIEFlowchartStepRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long BIEFlowchartStepID
            {
                get { return Get<long>("BIEFlowchartStepID"); }
                set { Set("BIEFlowchartStepID", value); }
            }

            public string StepTypeKey
            {
                get { return Get<string>("StepTypeKey"); }
                set { Set("StepTypeKey", value); }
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

            public string TrueFlowchartStepGUID
            {
                get { return Get<string>("TrueFlowchartStepGUID"); }
                set { Set("TrueFlowchartStepGUID", value); }
            }

            public string FalseFlowchartStepGUID
            {
                get { return Get<string>("FalseFlowchartStepGUID"); }
                set { Set("FalseFlowchartStepGUID", value); }
            }

            public string GUID
            {
                get { return Get<string>("GUID"); }
                set { Set("GUID", value); }
            }

            /// <summary>
            /// Follows FK_BIEStepType_BIEFlowchartStep by name, so the string must match the one in
            /// InitializeDerivedDataSet.
            /// </summary>
            public BIEStepTypeRow BIEStepTypeRow
            {
                get { return Parent<BIEStepTypeRow>("FK_BIEStepType_BIEFlowchartStep"); }
            }

            /// <summary>
            /// Returns the property rows whose BIEFlowchartStepID equals this step's ID, found
            /// through the named relation; for example, step 7 with properties "Table" and "Filter"
            /// yields those two rows.
            /// </summary>
            public BIEFlowchartStepPropertyRow[] GetBIEFlowchartStepPropertyRows()
            {
                return Children<BIEFlowchartStepPropertyRow>("FK_BIEFlowchartStep_BIEFlowchartStepProperty");
            }
        }

        public class BIEFlowchartStepPropertyRow : TypedRow
        {
            public BIEFlowchartStepPropertyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string Value
            {
                get { return Get<string>("Value"); }
                set { Set("Value", value); }
            }

            /// <summary>
            /// Reverse of GetBIEFlowchartStepPropertyRows over the same relation name.
            /// </summary>
            public BIEFlowchartStepRow BIEFlowchartStepRow
            {
                get { return Parent<BIEFlowchartStepRow>("FK_BIEFlowchartStep_BIEFlowchartStepProperty"); }
            }
        }
    }
}
