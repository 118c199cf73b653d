/*
 * Holds one table, UserAccountLink, in a serializable DataSet. The constructor runs
 * InitializeDerivedDataSet, which names the set and adds the table, and the UserAccountLink
 * property looks the table up by that same name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.User
{
    /// <summary>
    /// One user's links to accounts in other modules (IUser.LoadUserAccountLinks).
    /// </summary>
    [Serializable]
    public class dsdUserAccountLink : DataSet
    {
        /// <summary>
        /// Starts as IncludeSchema; the override stores whatever value is assigned.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdUserAccountLink()
        {
            InitializeDerivedDataSet();
        }

        protected dsdUserAccountLink(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdUserAccountLink";
            Tables.Add(new UserAccountLinkDataTable());
        }

        public UserAccountLinkDataTable UserAccountLink
        {
            get { return (UserAccountLinkDataTable)Tables["UserAccountLink"]; }
        }

        [Serializable]
        public class UserAccountLinkDataTable : TypedTable<UserAccountLinkRow>
        {
            /// <summary>
            /// This constructor only names the table and adds no columns, unlike the sibling tables
            /// that declare theirs here; UserAccountLinkRow likewise has no named accessors.
            /// </summary>
            public UserAccountLinkDataTable() : base("UserAccountLink")
            {
            }
        }

        public class UserAccountLinkRow : TypedRow
        {
            public UserAccountLinkRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
