/*
 * Carries permissions in one typed table, Permission, with a string PermissionKey and a Name. The
 * public constructor names the set and adds the table through InitializeDerivedDataSet, and the
 * Permission property fetches it back by name. PermissionPayload carries an instance to and from
 * IPermission. PermissionManager binds its editor to row 0 and merges the table returned by a save
 * into this one.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Permission
{
    /// <summary>
    /// Permissions, keyed by PermissionKey.
    /// </summary>
    [Serializable]
    public class dsdPermission : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdPermission()
        {
            InitializeDerivedDataSet();
        }

        protected dsdPermission(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdPermission";
            Tables.Add(new PermissionDataTable());
        }

        public PermissionDataTable Permission
        {
            get { return (PermissionDataTable)Tables["Permission"]; }
        }

        [Serializable]
        public class PermissionDataTable : TypedTable<PermissionRow>
        {
            public PermissionDataTable() : base("Permission")
            {
                // PermissionKey is the only column added with a third argument of true, and
                // FindByPermissionKey hands FindRow that value alone.
                AddColumn("PermissionKey", typeof(string), true);
                AddColumn("Name", typeof(string));
            }

            public PermissionRow FindByPermissionKey(string PermissionKey)
            {
                return FindRow(PermissionKey);
            }
        }

        public class PermissionRow : TypedRow
        {
            public PermissionRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// PermissionManager reads this key from row 0 to open the list of system roles and
            /// profiles that hold the permission.
            /// </summary>
            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }
        }
    }
}
