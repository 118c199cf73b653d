/*
 * Defines the typed DataSet that carries system roles and their permissions. SystemRole rows are
 * keyed by the string SystemRoleKey, and SystemRolePermission rows name a PermissionKey with
 * IsMandatory and IsVisible flags. A single relation on SystemRoleKey ties each permission to its
 * role, and GetSystemRolePermissionRows follows it from a role row. SystemRoleManager loads this
 * set through ISystemRole and binds row 0 of SystemRole to the editor.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.SystemRole
{
    /// <summary>
    /// System roles, keyed by SystemRoleKey, with the permissions each one holds.
    /// </summary>
    [Serializable]
    public class dsdSystemRole : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSystemRole()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSystemRole(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// The tables must be in place first, because the relation reads its columns through the
        /// typed properties. The relation makes SystemRoleKey unique within SystemRole and, while
        /// constraints are enforced, requires each permission's key to match a role. Its default
        /// cascade rules mean that deleting a role deletes its permissions, and changing a role's
        /// key rewrites the key in each of them.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSystemRole";
            Tables.Add(new SystemRoleDataTable());
            Tables.Add(new SystemRolePermissionDataTable());
            Relations.Add("FK_SystemRole_SystemRolePermission", SystemRole.Columns["SystemRoleKey"], SystemRolePermission.Columns["SystemRoleKey"]);
        }

        public SystemRoleDataTable SystemRole
        {
            get { return (SystemRoleDataTable)Tables["SystemRole"]; }
        }

        public SystemRolePermissionDataTable SystemRolePermission
        {
            get { return (SystemRolePermissionDataTable)Tables["SystemRolePermission"]; }
        }

        [Serializable]
        public class SystemRoleDataTable : TypedTable<SystemRoleRow>
        {
            public SystemRoleDataTable() : base("SystemRole")
            {
                AddColumn("SystemRoleKey", typeof(string), true);
                AddColumn("Name", typeof(string));
                AddColumn("ModuleKey", typeof(string));
                AddColumn("Description", typeof(string));
            }
        }

        [Serializable]
        public class SystemRolePermissionDataTable : TypedTable<SystemRolePermissionRow>
        {
            public SystemRolePermissionDataTable() : base("SystemRolePermission")
            {
                // This is the child side of the relation: a permission row keyed "R1" needs a
                // SystemRole row keyed "R1".
                AddColumn("SystemRoleKey", typeof(string), true);
                AddColumn("PermissionKey", typeof(string), true);
                AddColumn("IsMandatory", typeof(bool));
                AddColumn("IsVisible", typeof(bool));
            }
        }

        public class SystemRoleRow : TypedRow
        {
            public SystemRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string SystemRoleKey
            {
                get { return Get<string>("SystemRoleKey"); }
                set { Set("SystemRoleKey", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string ModuleKey
            {
                get { return Get<string>("ModuleKey"); }
                set { Set("ModuleKey", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            /// <summary>
            /// Returns the permission rows whose SystemRoleKey equals this role's key. The relation
            /// name must match the one added in InitializeDerivedDataSet.
            /// </summary>
            public SystemRolePermissionRow[] GetSystemRolePermissionRows()
            {
                return Children<SystemRolePermissionRow>("FK_SystemRole_SystemRolePermission");
            }
        }

        public class SystemRolePermissionRow : TypedRow
        {
            public SystemRolePermissionRow(DataRowBuilder builder) : base(builder)
            {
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

            public bool IsMandatory
            {
                get { return Get<bool>("IsMandatory"); }
                set { Set("IsMandatory", value); }
            }

            public bool IsVisible
            {
                get { return Get<bool>("IsVisible"); }
                set { Set("IsVisible", value); }
            }
        }
    }
}
