/*
 * Defines a typed DataSet of four tables built in InitializeDerivedDataSet from nested TypedTable
 * subclasses, with one DataRelation tying UserProfile rows to their User row through UserID. Each
 * nested TypedRow subclass maps columns to properties through Get and Set by column name, and
 * UserRow follows the relation by its name to reach its profile rows. Table, column and relation
 * names are plain strings repeated across constructors, accessors and rows, so renaming one means
 * changing every copy.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Session
{
    /// <summary>
    /// The server's view of one session: its token, its user with the user's profiles, and the session's named properties.
    /// </summary>
    [Serializable]
    public class dsdSessionInfo : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSessionInfo()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSessionInfo(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSessionInfo";
            // User and UserProfile must be in Tables before the relation below, because its
            // columns are read through the User and UserProfile accessors, which return null while
            // those tables are absent.
            Tables.Add(new SessionDataTable());
            Tables.Add(new UserDataTable());
            Tables.Add(new UserProfileDataTable());
            Tables.Add(new SessionPropertyDataTable());
            // Relations.Add with two columns also creates constraints: UserID becomes unique in
            // User, and a UserProfile row whose non-null UserID matches no User row is rejected
            // while EnforceConstraints is on. The default foreign key rules cascade, so deleting a
            // User row deletes its UserProfile rows.
            Relations.Add("FK_User_UserProfile", User.Columns["UserID"], UserProfile.Columns["UserID"]);
        }

        public SessionDataTable Session
        {
            // Returns null rather than throwing if the name in SessionDataTable's constructor no
            // longer matches this string.
            get { return (SessionDataTable)Tables["Session"]; }
        }

        public UserDataTable User
        {
            get { return (UserDataTable)Tables["User"]; }
        }

        public UserProfileDataTable UserProfile
        {
            get { return (UserProfileDataTable)Tables["UserProfile"]; }
        }

        public SessionPropertyDataTable SessionProperty
        {
            get { return (SessionPropertyDataTable)Tables["SessionProperty"]; }
        }

        [Serializable]
        public class SessionDataTable : TypedTable<SessionRow>
        {
            public SessionDataTable() : base("Session")
            {
                // Token is this table's only column.
                AddColumn("Token", typeof(string));
            }
        }

        [Serializable]
        public class UserDataTable : TypedTable<UserRow>
        {
            public UserDataTable() : base("User")
            {
                AddColumn("UserID", typeof(long), true);
                AddColumn("Username", typeof(string));
                AddColumn("Name", typeof(string));
                // The user's own ProfileID sits beside the UserProfile rows, which can list
                // several ProfileIDs for the same UserID.
                AddColumn("ProfileID", typeof(long));
            }
        }

        [Serializable]
        public class UserProfileDataTable : TypedTable<UserProfileRow>
        {
            public UserProfileDataTable() : base("UserProfile")
            {
                AddColumn("UserID", typeof(long));
                AddColumn("ProfileID", typeof(long));
            }
        }

        [Serializable]
        public class SessionPropertyDataTable : TypedTable<SessionPropertyRow>
        {
            public SessionPropertyDataTable() : base("SessionProperty")
            {
                // Each property is a pair of strings, name and value, with no typed conversion of
                // the value.
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
            }
        }

        public class SessionRow : TypedRow
        {
            public SessionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Token
            {
                get { return Get<string>("Token"); }
                set { Set("Token", value); }
            }
        }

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

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            /// <summary>
            /// Asks for this row's children under FK_User_UserProfile, the relation added in
            /// InitializeDerivedDataSet; with UserProfile rows (UserID, ProfileID) of (5, 1), (5,
            /// 3) and (6, 2), that relation links a User row with UserID 5 to the first two.
            /// </summary>
            public UserProfileRow[] GetUserProfileRows()
            {
                return Children<UserProfileRow>("FK_User_UserProfile");
            }
        }

        public class UserProfileRow : TypedRow
        {
            public UserProfileRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Only ProfileID is typed here; the UserID column, which the relation matches on, is
            /// read and written by column name.
            /// </summary>
            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }
        }

        public class SessionPropertyRow : TypedRow
        {
            public SessionPropertyRow(DataRowBuilder builder) : base(builder)
            {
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
