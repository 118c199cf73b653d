/*
 * Holds user accounts with their profiles and each profile's system roles and properties as one
 * serializable DataSet. InitializeDerivedDataSet adds the four tables and relates User to
 * UserProfile by UserID, and UserProfile to both child tables by UserProfileID. A user, its
 * profiles and their details therefore travel and merge as one unit, as UserManager does on
 * Create, Open and Save. The Add…Row methods take a parent row and copy its key into the child.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.User
{
    /// <summary>
    /// One or more user accounts with their profiles, each profile's system roles and properties.
    /// </summary>
    [Serializable]
    public class dsdUser : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdUser()
        {
            InitializeDerivedDataSet();
        }

        protected dsdUser(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Tables must be added before the relations, because the relations reach their columns
        /// through the typed properties, which return null until the named table is in the
        /// collection.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdUser";
            Tables.Add(new UserDataTable());
            Tables.Add(new UserProfileDataTable());
            Tables.Add(new UserProfileSystemRoleDataTable());
            Tables.Add(new UserProfilePropertyDataTable());
            // DataRelationCollection.Add with a name and two columns also creates a unique
            // constraint on the parent column and a foreign key on the child. While constraints
            // are enforced, each UserProfile.UserID must match a User row and User.UserID values
            // must differ. The foreign key's default cascade carries a change of parent key, such
            // as replacing the -1 that UserManager.Create gives a new user, into that user's
            // profile rows.
            Relations.Add("FK_User_UserProfile", User.Columns["UserID"], UserProfile.Columns["UserID"]);
            Relations.Add("FK_UserProfile_UserProfileSystemRole", UserProfile.Columns["UserProfileID"], UserProfileSystemRole.Columns["UserProfileID"]);
            Relations.Add("FK_UserProfile_UserProfileProperty", UserProfile.Columns["UserProfileID"], UserProfileProperty.Columns["UserProfileID"]);
        }

        public UserDataTable User
        {
            get { return (UserDataTable)Tables["User"]; }
        }

        public UserProfileDataTable UserProfile
        {
            get { return (UserProfileDataTable)Tables["UserProfile"]; }
        }

        public UserProfileSystemRoleDataTable UserProfileSystemRole
        {
            get { return (UserProfileSystemRoleDataTable)Tables["UserProfileSystemRole"]; }
        }

        public UserProfilePropertyDataTable UserProfileProperty
        {
            get { return (UserProfilePropertyDataTable)Tables["UserProfileProperty"]; }
        }

        [Serializable]
        public class UserDataTable : TypedTable<UserRow>
        {
            public UserDataTable() : base("User")
            {
                // UserManager.Create puts -1 here for a user the server has not saved yet;
                // UserProfile rows hold the same value through FK_User_UserProfile.
                AddColumn("UserID", typeof(long), true);
                AddColumn("Username", typeof(string));
                AddColumn("Password", typeof(string));
                AddColumn("FirstName", typeof(string));
                AddColumn("MiddleName", typeof(string));
                AddColumn("ProperName", typeof(string));
                AddColumn("EmailAddress", typeof(string));
                AddColumn("IsEnabled", typeof(bool));
                AddColumn("IsDefaultGroupUser", typeof(bool));
                // Kept as text. Create writes GridProfileID.ToString(), which is an empty string
                // when GridProfileID is null, and ppUser's long.TryParse then leaves 0, so an
                // unset profile reads as profile 0.
                AddColumn("ProfileID", typeof(string));
                AddColumn("AddedDate", typeof(DateTime));
                AddColumn("IsADAuthenticated", typeof(bool));
                AddColumn("ADServer", typeof(string));
                AddColumn("PasswordLastChanged", typeof(DateTime));
                AddColumn("TempPasswordExpire", typeof(DateTime));
                AddColumn("InvalidPasswordCount", typeof(int));
                AddColumn("PasswordSalt", typeof(string));
                AddColumn("ForcePasswordChange", typeof(bool));
                AddColumn("WorkspaceTerminal", typeof(string));
                AddColumn("ContactIP", typeof(string));
                AddColumn("ContactPhone", typeof(string));
                AddColumn("IsDisabled", typeof(bool));
                AddColumn("DisableContext", typeof(string));
                AddColumn("DisableReason", typeof(string));
                AddColumn("IsSystemGenerated", typeof(bool));
                AddColumn("Name", typeof(string));
                AddColumn("IsDeleted", typeof(bool));
            }

            /// <summary>
            /// Arguments map to columns by position. The 25 parameters fill the first 25 columns in
            /// declaration order, so a column inserted before IsSystemGenerated shifts every later
            /// value. Name and IsDeleted come after it and get no argument.
            /// </summary>
            public UserRow AddUserRow(long UserID, string Username, string Password, string FirstName, string MiddleName, string ProperName,
                string EmailAddress, bool IsEnabled, bool IsDefaultGroupUser, string ProfileID, DateTime AddedDate, bool IsADAuthenticated,
                string ADServer, DateTime PasswordLastChanged, DateTime TempPasswordExpire, int InvalidPasswordCount, string PasswordSalt,
                bool ForcePasswordChange, string WorkspaceTerminal, string ContactIP, string ContactPhone, bool IsDisabled,
                string DisableContext, string DisableReason, bool IsSystemGenerated)
            {
                return AddRow(UserID, Username, Password, FirstName, MiddleName, ProperName, EmailAddress, IsEnabled, IsDefaultGroupUser,
                    ProfileID, AddedDate, IsADAuthenticated, ADServer, PasswordLastChanged, TempPasswordExpire, InvalidPasswordCount,
                    PasswordSalt, ForcePasswordChange, WorkspaceTerminal, ContactIP, ContactPhone, IsDisabled, DisableContext,
                    DisableReason, IsSystemGenerated);
            }
        }

        [Serializable]
        public class UserProfileDataTable : TypedTable<UserProfileRow>
        {
            public UserProfileDataTable() : base("UserProfile")
            {
                // UserProfileID is the parent key of both FK_UserProfile relations, so it must be
                // unique in this table; AddUserProfileRow passes null for it.
                AddIdentity("UserProfileID");
                AddColumn("UserID", typeof(long));
                AddColumn("ProfileID", typeof(string));
            }

            public UserProfileRow AddUserProfileRow(UserRow parentUserRowByFK_User_UserProfile, string ProfileID)
            {
                // The child's UserID is copied from the parent row when the call is made. Create
                // passes user.ProfileID, so a new user's first profile carries the same text as
                // the user row; ppUser's add button passes an empty string.
                return AddRow(null, parentUserRowByFK_User_UserProfile.UserID, ProfileID);
            }
        }

        [Serializable]
        public class UserProfileSystemRoleDataTable : TypedTable<UserProfileSystemRoleRow>
        {
            public UserProfileSystemRoleDataTable() : base("UserProfileSystemRole")
            {
                AddColumn("UserProfileID", typeof(long), true);
                AddColumn("SystemRoleKey", typeof(string), true);
            }

            public UserProfileSystemRoleRow AddUserProfileSystemRoleRow(UserProfileRow parentUserProfileRowByFK_UserProfile_UserProfileSystemRole, string SystemRoleKey)
            {
                // There is no identity column in this table, so no leading null: the first value
                // is the parent's UserProfileID read through its indexer, the second the role key.
                return AddRow(parentUserProfileRowByFK_UserProfile_UserProfileSystemRole["UserProfileID"], SystemRoleKey);
            }
        }

        [Serializable]
        public class UserProfilePropertyDataTable : TypedTable<UserProfilePropertyRow>
        {
            public UserProfilePropertyDataTable() : base("UserProfileProperty")
            {
                AddIdentity("UserProfilePropertyID");
                AddColumn("UserProfileID", typeof(long));
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
                AddColumn("Inherit", typeof(bool));
            }

            public UserProfilePropertyRow AddUserProfilePropertyRow(UserProfileRow parentUserProfileRowByFK_UserProfile_UserProfileProperty, string PropertyName, string PropertyValue, bool Inherit)
            {
                // The null fills UserProfilePropertyID; the other values follow the declared order
                // UserProfileID, PropertyName, PropertyValue, Inherit.
                return AddRow(null, parentUserProfileRowByFK_UserProfile_UserProfileProperty["UserProfileID"], PropertyName, PropertyValue, Inherit);
            }
        }

        /// <summary>
        /// Only UserID, Username, Name, Password, ProfileID and IsDeleted have typed accessors; the
        /// other 21 columns are reached through the row's string indexer.
        /// </summary>
        public class UserRow : TypedRow
        {
            public UserRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long UserID
            {
                get { return Get<long>("UserID"); }
                set { Set("UserID", value); }
            }

            public string Username
            {
                get { return Get<string>("Username"); }
                set { Set("Username", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            /// <summary>
            /// ppUser writes a value from Security.HashPassword here only for a user that has not
            /// been saved yet; for a saved user it leaves this column alone.
            /// </summary>
            public string Password
            {
                get { return Get<string>("Password"); }
                set { Set("Password", value); }
            }

            public string ProfileID
            {
                get { return Get<string>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public bool IsDeleted
            {
                get { return Get<bool>("IsDeleted"); }
                set { Set("IsDeleted", value); }
            }

            /// <summary>
            /// Set is handed null for the column. UserManager.Create calls all three right after
            /// AddUserRow, which required false for IsADAuthenticated and DateTime.Now for both
            /// dates, to replace those values.
            /// </summary>
            public void SetIsADAuthenticatedNull()
            {
                Set("IsADAuthenticated", null);
            }

            public void SetPasswordLastChangedNull()
            {
                Set("PasswordLastChanged", null);
            }

            public void SetTempPasswordExpireNull()
            {
                Set("TempPasswordExpire", null);
            }
        }

        public class UserProfileRow : TypedRow
        {
            public UserProfileRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class UserProfileSystemRoleRow : TypedRow
        {
            public UserProfileSystemRoleRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class UserProfilePropertyRow : TypedRow
        {
            public UserProfilePropertyRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
