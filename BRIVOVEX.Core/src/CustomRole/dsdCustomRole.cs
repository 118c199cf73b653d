/*
 * Typed ADO.NET data set for custom roles, built on the TypedTable and TypedRow helpers. Three
 * tables are chained by two named relations: custom role to its system role rows, and system role
 * row to its permission rows. CustomRoleManager edits one role in it and adds child rows whose
 * parent ID it copies from the parent row. Rows are read and written through typed properties that
 * name their columns as strings.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.CustomRole
{
    /// <summary>
    /// Custom roles of a profile: the system roles each one takes and, per system role, the permissions chosen.
    /// </summary>
    [Serializable]
    public class dsdCustomRole : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so the schema goes along with serialized data unless a caller
        /// changes the mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdCustomRole()
        {
            InitializeDerivedDataSet();
        }

        protected dsdCustomRole(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Tables first, then relations, since the relations reach their columns through the typed
        /// accessors, which give null for a table not yet added.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdCustomRole";
            Tables.Add(new CustomRoleDataTable());
            Tables.Add(new CustomRoleSystemRoleDataTable());
            Tables.Add(new CustomRoleSystemRolePermissionDataTable());
            // Creates a unique constraint on CustomRole.CustomRoleID and a foreign key with
            // cascading rules. With constraints on, a system role row must carry the ID of an
            // existing custom role, and deleting the custom role deletes its system role rows.
            Relations.Add("FK_CustomRole_CustomRoleSystemRole", CustomRole.Columns["CustomRoleID"], CustomRoleSystemRole.Columns["CustomRoleID"]);
            // Same rule one level down: deleting system role row 12 deletes every permission row
            // whose CustomRoleSystemRoleID is 12.
            Relations.Add("FK_CustomRoleSystemRole_CustomRoleSystemRolePermission", CustomRoleSystemRole.Columns["CustomRoleSystemRoleID"], CustomRoleSystemRolePermission.Columns["CustomRoleSystemRoleID"]);
        }

        public CustomRoleDataTable CustomRole
        {
            get { return (CustomRoleDataTable)Tables["CustomRole"]; }
        }

        public CustomRoleSystemRoleDataTable CustomRoleSystemRole
        {
            get { return (CustomRoleSystemRoleDataTable)Tables["CustomRoleSystemRole"]; }
        }

        public CustomRoleSystemRolePermissionDataTable CustomRoleSystemRolePermission
        {
            get { return (CustomRoleSystemRolePermissionDataTable)Tables["CustomRoleSystemRolePermission"]; }
        }

        [Serializable]
        public class CustomRoleDataTable : TypedTable<CustomRoleRow>
        {
            public CustomRoleDataTable() : base("CustomRole")
            {
                // The ID that system role rows point at; CustomRoleManager copies it into each new
                // child row before adding that row.
                AddIdentity("CustomRoleID");
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("ProfileID", typeof(long));
            }

            /// <summary>
            /// Hand out the DataColumn objects themselves, for callers that need a column rather
            /// than a row value.
            /// </summary>
            public DataColumn CustomRoleIDColumn
            {
                get { return Columns["CustomRoleID"]; }
            }

            public DataColumn NameColumn
            {
                get { return Columns["Name"]; }
            }

            public DataColumn DescriptionColumn
            {
                get { return Columns["Description"]; }
            }
        }

        [Serializable]
        public class CustomRoleSystemRoleDataTable : TypedTable<CustomRoleSystemRoleRow>
        {
            public CustomRoleSystemRoleDataTable() : base("CustomRoleSystemRole")
            {
                // CustomRoleSystemRoleID is the parent column for permission rows, CustomRoleID
                // links back to the role, and SystemRoleKey names the system role the custom role
                // takes.
                AddIdentity("CustomRoleSystemRoleID");
                AddColumn("CustomRoleID", typeof(long));
                AddColumn("SystemRoleKey", typeof(string));
            }
        }

        [Serializable]
        public class CustomRoleSystemRolePermissionDataTable : TypedTable<CustomRoleSystemRolePermissionRow>
        {
            public CustomRoleSystemRolePermissionDataTable() : base("CustomRoleSystemRolePermission")
            {
                AddIdentity("CustomRoleSystemRolePermissionID");
                AddColumn("CustomRoleSystemRoleID", typeof(long));
                // A permission row holds its own SystemRoleKey in addition to its link to the
                // system role row. Nothing here checks that the two keys agree; callers stamp
                // both.
                AddColumn("SystemRoleKey", typeof(string));
                AddColumn("PermissionKey", typeof(string));
            }
        }

        public class CustomRoleRow : TypedRow
        {
            public CustomRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long CustomRoleID
            {
                get { return Get<long>("CustomRoleID"); }
                set { Set("CustomRoleID", value); }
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

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }
        }

        public class CustomRoleSystemRoleRow : TypedRow
        {
            public CustomRoleSystemRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long CustomRoleSystemRoleID
            {
                get { return Get<long>("CustomRoleSystemRoleID"); }
                set { Set("CustomRoleSystemRoleID", value); }
            }

            public long CustomRoleID
            {
                get { return Get<long>("CustomRoleID"); }
                set { Set("CustomRoleID", value); }
            }

            public string SystemRoleKey
            {
                get { return Get<string>("SystemRoleKey"); }
                set { Set("SystemRoleKey", value); }
            }

            /// <summary>
            /// Permission rows of this system role, found through the relation named in
            /// InitializeDerivedDataSet; the string must stay the same as there.
            /// </summary>
            public CustomRoleSystemRolePermissionRow[] GetCustomRoleSystemRolePermissionRows()
            {
                return Children<CustomRoleSystemRolePermissionRow>("FK_CustomRoleSystemRole_CustomRoleSystemRolePermission");
            }
        }

        public class CustomRoleSystemRolePermissionRow : TypedRow
        {
            public CustomRoleSystemRolePermissionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long CustomRoleSystemRolePermissionID
            {
                get { return Get<long>("CustomRoleSystemRolePermissionID"); }
                set { Set("CustomRoleSystemRolePermissionID", value); }
            }

            public long CustomRoleSystemRoleID
            {
                get { return Get<long>("CustomRoleSystemRoleID"); }
                set { Set("CustomRoleSystemRoleID", value); }
            }

            public string SystemRoleKey
            {
                get { return Get<string>("SystemRoleKey"); }
                set { Set("SystemRoleKey", value); }
            }

            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }
        }
    }
}
