/*
 * Defines the lighter typed DataSet of system messages that a session reads. Each SystemMessage
 * row carries the RTF text and the modification time, and SystemMessageEvent and SystemMessageRole
 * rows link to it by SystemMessageID. Unlike the editing set, it has no HTML column. Its message
 * rows reach their children through GetSystemMessageEventRows and GetSystemMessageRoleRows, which
 * follow the two relations by name. The constructor builds the tables, then the relations, through
 * InitializeDerivedDataSet.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// System messages as the session receives them: the RTF text with the events that show it and
    /// the roles that see it.
    /// </summary>
    [Serializable]
    public class dsdSystemMessageSimple : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSystemMessageSimple()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSystemMessageSimple(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Uses the same order as the editing set: tables first, then relations. The relations make
        /// SystemMessageID unique among messages and cascade deletes to the event and role rows.
        /// The relation names here are also the keys the row accessors pass to Children.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSystemMessageSimple";
            Tables.Add(new SystemMessageDataTable());
            Tables.Add(new SystemMessageEventDataTable());
            Tables.Add(new SystemMessageRoleDataTable());
            Relations.Add("FK_SystemMessage_SystemMessageEvent", SystemMessage.Columns["SystemMessageID"], SystemMessageEvent.Columns["SystemMessageID"]);
            Relations.Add("FK_SystemMessage_SystemMessageRole", SystemMessage.Columns["SystemMessageID"], SystemMessageRole.Columns["SystemMessageID"]);
        }

        public SystemMessageDataTable SystemMessage
        {
            get { return (SystemMessageDataTable)Tables["SystemMessage"]; }
        }

        public SystemMessageEventDataTable SystemMessageEvent
        {
            get { return (SystemMessageEventDataTable)Tables["SystemMessageEvent"]; }
        }

        public SystemMessageRoleDataTable SystemMessageRole
        {
            get { return (SystemMessageRoleDataTable)Tables["SystemMessageRole"]; }
        }

        [Serializable]
        public class SystemMessageDataTable : TypedTable<SystemMessageRow>
        {
            public SystemMessageDataTable() : base("SystemMessage")
            {
                // SystemMessageID is added as a plain long column, not through AddIdentity as it
                // is in the editing set.
                AddColumn("SystemMessageID", typeof(long), true);
                AddColumn("Message", typeof(string));
                AddColumn("ModifiedOn", typeof(DateTime));
            }
        }

        [Serializable]
        public class SystemMessageEventDataTable : TypedTable<SystemMessageEventRow>
        {
            public SystemMessageEventDataTable() : base("SystemMessageEvent")
            {
                AddColumn("SystemMessageID", typeof(long));
                AddColumn("EventName", typeof(string));
            }
        }

        [Serializable]
        public class SystemMessageRoleDataTable : TypedTable<SystemMessageRoleRow>
        {
            public SystemMessageRoleDataTable() : base("SystemMessageRole")
            {
                // The only column is the link to the message: a role row in this set carries no
                // role name, and SystemMessageRoleRow below has no properties.
                AddColumn("SystemMessageID", typeof(long));
            }
        }

        public class SystemMessageRow : TypedRow
        {
            public SystemMessageRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long SystemMessageID
            {
                get { return Get<long>("SystemMessageID"); }
                set { Set("SystemMessageID", value); }
            }

            public string Message
            {
                get { return Get<string>("Message"); }
                set { Set("Message", value); }
            }

            public DateTime ModifiedOn
            {
                get { return Get<DateTime>("ModifiedOn"); }
                set { Set("ModifiedOn", value); }
            }

            /// <summary>
            /// Returns the event rows whose SystemMessageID matches this row's. The string must
            /// equal the relation name added in InitializeDerivedDataSet for the lookup to resolve.
            /// </summary>
            public SystemMessageEventRow[] GetSystemMessageEventRows()
            {
                return Children<SystemMessageEventRow>("FK_SystemMessage_SystemMessageEvent");
            }

            public SystemMessageRoleRow[] GetSystemMessageRoleRows()
            {
                return Children<SystemMessageRoleRow>("FK_SystemMessage_SystemMessageRole");
            }
        }

        public class SystemMessageEventRow : TypedRow
        {
            public SystemMessageEventRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string EventName
            {
                get { return Get<string>("EventName"); }
                set { Set("EventName", value); }
            }
        }

        public class SystemMessageRoleRow : TypedRow
        {
            public SystemMessageRoleRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
