/*
 * Defines the typed DataSet that holds one system message for editing: a SystemMessage table and
 * two child tables, SystemMessageEvent and SystemMessageRole, linked to it by SystemMessageID. The
 * constructor builds the schema through InitializeDerivedDataSet. The typed properties fetch each
 * table back by name, so the name a table passes to its base constructor must match the name its
 * property looks up. Child rows are added through helpers that copy the ID from a parent row, and
 * the two relations tie those IDs to existing messages.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// One system message as its editor works on it: the text as RTF and HTML, its modification
    /// time, and the events and roles attached to it.
    /// </summary>
    [Serializable]
    public class dsdSystemMessage : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema; the override below stores whatever a caller sets, with no
        /// check.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSystemMessage()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSystemMessage(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Tables go in before the relations, because each relation reads its columns through the
        /// typed properties; in the other order those properties would return null and the Columns
        /// lookup would throw. Relations.Add with two columns also creates constraints:
        /// SystemMessageID becomes unique in SystemMessage, and child rows need a matching parent
        /// while constraints are enforced. The foreign keys cascade by default, so deleting a
        /// message row also deletes its event and role rows.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSystemMessage";
            Tables.Add(new SystemMessageDataTable());
            Tables.Add(new SystemMessageEventDataTable());
            Tables.Add(new SystemMessageRoleDataTable());
            Relations.Add("FK_SystemMessage_SystemMessageEvent", SystemMessage.Columns["SystemMessageID"], SystemMessageEvent.Columns["SystemMessageID"]);
            Relations.Add("FK_SystemMessage_SystemMessageRole", SystemMessage.Columns["SystemMessageID"], SystemMessageRole.Columns["SystemMessageID"]);
        }

        /// <summary>
        /// Casts the table found under the name that SystemMessageDataTable passes to its base
        /// constructor; a rename on only one side makes this return null.
        /// </summary>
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
                AddIdentity("SystemMessageID");
                AddColumn("Message", typeof(string));
                AddColumn("HtmlMessage", typeof(string));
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

            /// <summary>
            /// Only the parent's SystemMessageID is copied into the new row, read at call time,
            /// followed by EventName in column order. For example, a parent whose SystemMessageID
            /// is 7 gives a child row whose SystemMessageID is 7. A null parent throws before
            /// anything is added.
            /// </summary>
            public SystemMessageEventRow AddSystemMessageEventRow(SystemMessageRow parentSystemMessageRowByFK_SystemMessage_SystemMessageEvent, string EventName)
            {
                return AddRow(parentSystemMessageRowByFK_SystemMessage_SystemMessageEvent.SystemMessageID, EventName);
            }
        }

        [Serializable]
        public class SystemMessageRoleDataTable : TypedTable<SystemMessageRoleRow>
        {
            public SystemMessageRoleDataTable() : base("SystemMessageRole")
            {
                AddColumn("SystemMessageID", typeof(long));
                AddColumn("RoleName", typeof(string));
            }

            /// <summary>
            /// Works like AddSystemMessageEventRow: the parent's SystemMessageID is followed by
            /// RoleName, in the column order set in the constructor.
            /// </summary>
            public SystemMessageRoleRow AddSystemMessageRoleRow(SystemMessageRow parentSystemMessageRowByFK_SystemMessage_SystemMessageRole, string RoleName)
            {
                return AddRow(parentSystemMessageRowByFK_SystemMessage_SystemMessageRole.SystemMessageID, RoleName);
            }
        }

        /// <summary>
        /// Each property reads and writes through Get and Set by column name, so renaming a column
        /// means changing the table constructor and this row class together.
        /// </summary>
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

            public string HtmlMessage
            {
                get { return Get<string>("HtmlMessage"); }
                set { Set("HtmlMessage", value); }
            }

            public DateTime ModifiedOn
            {
                get { return Get<DateTime>("ModifiedOn"); }
                set { Set("ModifiedOn", value); }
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

            public string RoleName
            {
                get { return Get<string>("RoleName"); }
                set { Set("RoleName", value); }
            }
        }
    }
}
