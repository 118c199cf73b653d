/*
 * Typed DataSet of two tables, ProfilePermission and Profile, joined by a relation on
 * ProfilePermissionID so that each Profile row hangs under the permission row that grants it. The
 * parameterless constructor runs InitializeDerivedDataSet. That method must add both tables before
 * creating the relation, because the relation reaches their columns through the typed accessors.
 * Rows read and write their columns by name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// The profiles granted one permission, each under the ProfilePermission row that grants it.
    /// </summary>
    [Serializable]
    public class dsdProfilesByPermission : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdProfilesByPermission()
        {
            InitializeDerivedDataSet();
        }

        protected dsdProfilesByPermission(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdProfilesByPermission";
            Tables.Add(new ProfilePermissionDataTable());
            Tables.Add(new ProfileDataTable());
            // This overload of Relations.Add creates constraints: ProfilePermissionID becomes
            // unique in ProfilePermission, and while constraints are enforced a Profile row's
            // ProfilePermissionID must match an existing permission row. For example, load
            // permission 7 first, then profiles 101 and 102 carrying ProfilePermissionID 7;
            // loading the profiles first fails.
            Relations.Add("FK_ProfilePermission_Profile", ProfilePermission.Columns["ProfilePermissionID"], Profile.Columns["ProfilePermissionID"]);
        }

        public ProfilePermissionDataTable ProfilePermission
        {
            get { return (ProfilePermissionDataTable)Tables["ProfilePermission"]; }
        }

        public ProfileDataTable Profile
        {
            get { return (ProfileDataTable)Tables["Profile"]; }
        }

        [Serializable]
        public class ProfilePermissionDataTable : TypedTable<ProfilePermissionRow>
        {
            public ProfilePermissionDataTable() : base("ProfilePermission")
            {
                AddColumn("ProfilePermissionID", typeof(long), true);
            }
        }

        [Serializable]
        public class ProfileDataTable : TypedTable<ProfileRow>
        {
            public ProfileDataTable() : base("Profile")
            {
                AddColumn("ProfileID", typeof(long), true);
                AddColumn("Name", typeof(string));
                // The foreign key to ProfilePermission; one permission row can have many Profile
                // rows under it.
                AddColumn("ProfilePermissionID", typeof(long));
            }
        }

        public class ProfilePermissionRow : TypedRow
        {
            public ProfilePermissionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ProfilePermissionID
            {
                get { return Get<long>("ProfilePermissionID"); }
                set { Set("ProfilePermissionID", value); }
            }
        }

        public class ProfileRow : TypedRow
        {
            public ProfileRow(DataRowBuilder builder) : base(builder)
            {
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

            /// <summary>
            /// Changing this value moves the profile under another permission row, which must
            /// exist.
            /// </summary>
            public long ProfilePermissionID
            {
                get { return Get<long>("ProfilePermissionID"); }
                set { Set("ProfilePermissionID", value); }
            }
        }
    }
}
