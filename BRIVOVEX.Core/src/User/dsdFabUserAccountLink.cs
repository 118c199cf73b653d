/*
 * Holds the FabUserAccountLink table as a serializable DataSet. The constructor runs
 * InitializeDerivedDataSet, which names the set and adds the table, and the typed property then
 * finds that table by the same name. Rows are appended through AddFabUserAccountLinkRow, which
 * hands its values to the base AddRow in the order the columns are declared. They are read and
 * written through FabUserAccountLinkRow's named accessors, which go through the base Get and Set.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.User
{
    /// <summary>
    /// One user's linked module accounts as the account-link window shows and edits them (IUser.LoadUserAccounts).
    /// </summary>
    [Serializable]
    public class dsdFabUserAccountLink : DataSet
    {
        /// <summary>
        /// Starts as IncludeSchema; the override below only stores and returns whatever value is
        /// assigned, so each instance keeps its own mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdFabUserAccountLink()
        {
            InitializeDerivedDataSet();
        }

        protected dsdFabUserAccountLink(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdFabUserAccountLink";
            Tables.Add(new FabUserAccountLinkDataTable());
        }

        public FabUserAccountLinkDataTable FabUserAccountLink
        {
            // The string must equal the name given to the table's base constructor.
            // DataTableCollection's indexer returns null for an unknown name, so a mismatch makes
            // this property return null instead of throwing.
            get { return (FabUserAccountLinkDataTable)Tables["FabUserAccountLink"]; }
        }

        [Serializable]
        public class FabUserAccountLinkDataTable : TypedTable<FabUserAccountLinkRow>
        {
            public FabUserAccountLinkDataTable() : base("FabUserAccountLink")
            {
                // UserAccountLinkID is declared first, which is why AddFabUserAccountLinkRow
                // passes null in the first slot.
                AddIdentity("UserAccountLinkID");
                AddColumn("ModuleKey", typeof(string));
                AddColumn("Name", typeof(string));
                AddColumn("Filer", typeof(string));
                AddColumn("UserName", typeof(string));
                AddColumn("Password", typeof(string));
                AddColumn("LastLoginDate", typeof(DateTime));
                AddColumn("Email", typeof(string));
                AddColumn("IsEnabled", typeof(bool));
                AddColumn("ImageUrl", typeof(string));
            }

            public FabUserAccountLinkRow AddFabUserAccountLinkRow(string ModuleKey, string Name, string Filer, string UserName, string Password, DateTime LastLoginDate, string Email, bool IsEnabled)
            {
                // Values follow the declared column order after the null for the identity column,
                // for example ModuleKey goes to the second column and IsEnabled to the ninth;
                // ImageUrl, the last column, gets no argument here.
                return AddRow(null, ModuleKey, Name, Filer, UserName, Password, LastLoginDate, Email, IsEnabled);
            }
        }

        /// <summary>
        /// Each accessor reads or writes the column of the same name through Get and Set. Email and
        /// IsEnabled have no accessor and are reached through the row's string indexer.
        /// </summary>
        public class FabUserAccountLinkRow : TypedRow
        {
            public FabUserAccountLinkRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long UserAccountLinkID
            {
                get { return Get<long>("UserAccountLinkID"); }
                set { Set("UserAccountLinkID", value); }
            }

            public string ModuleKey
            {
                get { return Get<string>("ModuleKey"); }
                set { Set("ModuleKey", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string Filer
            {
                get { return Get<string>("Filer"); }
                set { Set("Filer", value); }
            }

            public string UserName
            {
                get { return Get<string>("UserName"); }
                set { Set("UserName", value); }
            }

            public string Password
            {
                get { return Get<string>("Password"); }
                set { Set("Password", value); }
            }

            public DateTime LastLoginDate
            {
                get { return Get<DateTime>("LastLoginDate"); }
                set { Set("LastLoginDate", value); }
            }

            public string ImageUrl
            {
                get { return Get<string>("ImageUrl"); }
                set { Set("ImageUrl", value); }
            }
        }
    }
}
