/*
 * Defines a typed DataSet with one table, Module, in which each row describes a module: its
 * dashboard title, the assembly and class that supply its dashboard, a permission key, two
 * account-link flags and three SQL script texts. The public constructor runs
 * InitializeDerivedDataSet to add the table. ModuleRow reads and writes each column by name
 * through TypedRow's Get and Set, so every property's string must match a column added in
 * ModuleDataTable.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Module
{
    /// <summary>
    /// Module definitions keyed by ModuleKey: dashboard, permission, account-link rules and session SQL scripts.
    /// </summary>
    [Serializable]
    public class dsdModule : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdModule()
        {
            InitializeDerivedDataSet();
        }

        protected dsdModule(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// IncludeSchema by default, so a serialized copy carries the table's column definitions
        /// along with its rows.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdModule";
            Tables.Add(new ModuleDataTable());
        }

        public ModuleDataTable Module
        {
            // Casts the table registered under "Module"; the name must equal the one
            // ModuleDataTable passes to its base constructor.
            get { return (ModuleDataTable)Tables["Module"]; }
        }

        [Serializable]
        public class ModuleDataTable : TypedTable<ModuleRow>
        {
            public ModuleDataTable() : base("Module")
            {
                AddColumn("ModuleKey", typeof(string), true);
                AddColumn("DashboardTitle", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("PermissionKey", typeof(string));
                // DashboardAssembly and DashboardClass are stored as separate strings; the data
                // set does not check that they name a loadable type.
                AddColumn("DashboardAssembly", typeof(string));
                AddColumn("DashboardClass", typeof(string));
                // The two account-link flags are separate bool columns, and nothing in the table
                // ties AllowMultipleAccountLinks to RequiresUserAccountLink, so any combination of
                // the two can be stored.
                AddColumn("RequiresUserAccountLink", typeof(bool));
                AddColumn("AllowMultipleAccountLinks", typeof(bool));
                // TickSql, ActivateSql and DeactivateSql hold SQL text as plain strings; the data
                // set stores them without parsing or checking them.
                AddColumn("TickSql", typeof(string));
                AddColumn("ActivateSql", typeof(string));
                AddColumn("DeactivateSql", typeof(string));
            }
        }

        public class ModuleRow : TypedRow
        {
            public ModuleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ModuleKey
            {
                get { return Get<string>("ModuleKey"); }
                set { Set("ModuleKey", value); }
            }

            public string DashboardTitle
            {
                get { return Get<string>("DashboardTitle"); }
                set { Set("DashboardTitle", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }

            public string DashboardAssembly
            {
                get { return Get<string>("DashboardAssembly"); }
                set { Set("DashboardAssembly", value); }
            }

            public string DashboardClass
            {
                get { return Get<string>("DashboardClass"); }
                set { Set("DashboardClass", value); }
            }

            public bool RequiresUserAccountLink
            {
                get { return Get<bool>("RequiresUserAccountLink"); }
                set { Set("RequiresUserAccountLink", value); }
            }

            public bool AllowMultipleAccountLinks
            {
                get { return Get<bool>("AllowMultipleAccountLinks"); }
                set { Set("AllowMultipleAccountLinks", value); }
            }

            public string TickSql
            {
                get { return Get<string>("TickSql"); }
                set { Set("TickSql", value); }
            }

            public string ActivateSql
            {
                get { return Get<string>("ActivateSql"); }
                set { Set("ActivateSql", value); }
            }

            public string DeactivateSql
            {
                get { return Get<string>("DeactivateSql"); }
                set { Set("DeactivateSql", value); }
            }
        }
    }
}
