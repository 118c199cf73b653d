/*
 * Defines a typed DataSet of profiles and their permissions, built on the TypedTable and TypedRow
 * helpers. InitializeDerivedDataSet adds the Profile table, then ProfilePermission, then a
 * relation from Profile.ProfileID to ProfilePermission.ProfileID, built through the typed
 * accessors. Rows come in through AddProfileRow and AddProfilePermissionRow. Both pass null for
 * each table's first column, the one AddIdentity creates, and the permission row takes its
 * ProfileID from a parent row. Each row class reads and writes its cells by column name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// Profiles: each with its type, its parent profile and its flags, and the permissions granted to it.
    /// </summary>
    [Serializable]
    public class dsdProfile : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdProfile()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Deserialization constructor: false tells the DataSet base not to construct the schema
        /// itself, and the body adds nothing.
        /// </summary>
        protected dsdProfile(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdProfile";
            Tables.Add(new ProfileDataTable());
            Tables.Add(new ProfilePermissionDataTable());
            // Must follow both Tables.Add calls, since the accessors it uses look the tables up by
            // name. This Relations.Add overload also creates constraints: ProfileID must be unique
            // in Profile, and each non-null ProfilePermission.ProfileID must match an existing
            // Profile row. Adding a permission for profile 7 therefore fails unless profile 7 is
            // already present.
            Relations.Add("FK_Profile_ProfilePermission", Profile.Columns["ProfileID"], ProfilePermission.Columns["ProfileID"]);
        }

        public ProfileDataTable Profile
        {
            get { return (ProfileDataTable)Tables["Profile"]; }
        }

        public ProfilePermissionDataTable ProfilePermission
        {
            get { return (ProfilePermissionDataTable)Tables["ProfilePermission"]; }
        }

        [Serializable]
        public class ProfileDataTable : TypedTable<ProfileRow>
        {
            public ProfileDataTable() : base("Profile")
            {
                // The ProfileID column comes from AddIdentity, not AddColumn; AddProfileRow passes
                // null in its slot instead of a value.
                AddIdentity("ProfileID");
                AddColumn("ParentProfileID", typeof(long));
                AddColumn("ProfileTypeID", typeof(short));
                AddColumn("Name", typeof(string));
                AddColumn("IsDeleted", typeof(bool));
                AddColumn("IsEnabled", typeof(bool));
                AddColumn("CreatedByUserID", typeof(long));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("ModifiedOn", typeof(DateTime));
            }

            public ProfileRow AddProfileRow(long ParentProfileID, short ProfileTypeID, string Name, bool IsDeleted, bool IsEnabled, long CreatedByUserID, DateTime CreatedOn, DateTime ModifiedOn)
            {
                // The remaining values follow the constructor's column order, from ParentProfileID
                // in the second position through ModifiedOn in the ninth.
                return AddRow(null, ParentProfileID, ProfileTypeID, Name, IsDeleted, IsEnabled, CreatedByUserID, CreatedOn, ModifiedOn);
            }
        }

        [Serializable]
        public class ProfilePermissionDataTable : TypedTable<ProfilePermissionRow>
        {
            public ProfilePermissionDataTable() : base("ProfilePermission")
            {
                AddIdentity("ProfilePermissionID");
                AddColumn("ProfileID", typeof(long));
                AddColumn("PermissionKey", typeof(string));
            }

            public ProfilePermissionRow AddProfilePermissionRow(ProfileRow parentProfileRowByFK_Profile_ProfilePermission, string PermissionKey)
            {
                // The null-conditional gives null when no parent row is passed, so null goes in
                // for ProfileID. Otherwise the parent's ProfileID is used, which the relation
                // requires to exist in Profile.
                return AddRow(null, parentProfileRowByFK_Profile_ProfilePermission?.ProfileID, PermissionKey);
            }
        }

        /// <summary>
        /// Typed access to all nine Profile columns, each keyed by the column name string used in
        /// the table constructor; a name that does not match the constructor's would not find its
        /// column.
        /// </summary>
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

            public long ParentProfileID
            {
                get { return Get<long>("ParentProfileID"); }
                set { Set("ParentProfileID", value); }
            }

            public short ProfileTypeID
            {
                get { return Get<short>("ProfileTypeID"); }
                set { Set("ProfileTypeID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public bool IsDeleted
            {
                get { return Get<bool>("IsDeleted"); }
                set { Set("IsDeleted", value); }
            }

            public bool IsEnabled
            {
                get { return Get<bool>("IsEnabled"); }
                set { Set("IsEnabled", value); }
            }

            public long CreatedByUserID
            {
                get { return Get<long>("CreatedByUserID"); }
                set { Set("CreatedByUserID", value); }
            }

            public DateTime CreatedOn
            {
                get { return Get<DateTime>("CreatedOn"); }
                set { Set("CreatedOn", value); }
            }

            public DateTime ModifiedOn
            {
                get { return Get<DateTime>("ModifiedOn"); }
                set { Set("ModifiedOn", value); }
            }
        }

        /// <summary>
        /// ProfileID here is the child end of FK_Profile_ProfilePermission, so setting it to a
        /// value absent from Profile breaks that constraint.
        /// </summary>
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

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }
        }
    }
}
