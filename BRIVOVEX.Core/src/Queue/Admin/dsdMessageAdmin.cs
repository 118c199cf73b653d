/*
 * Typed DataSet with the single table Q_Message. Its row class exposes only MessageID, which the
 * Messages window reads from selected grid rows to reprocess them. The state and timestamp columns
 * are reached by name, and the table accessor finds the table by the name its constructor passes
 * to the base class.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// A queue's messages as the Messages window lists them (IQueueAdmin.LoadQueueMessages, LoadMessage):
    /// one Q_Message row per message, with its state (MessageStates) and its created and last processed times.
    /// </summary>
    [Serializable]
    public class dsdMessageAdmin : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdMessageAdmin()
        {
            InitializeDerivedDataSet();
        }

        protected dsdMessageAdmin(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdMessageAdmin";
            Tables.Add(new Q_MessageDataTable());
        }

        public Q_MessageDataTable Q_Message
        {
            get { return (Q_MessageDataTable)Tables["Q_Message"]; }
        }

        [Serializable]
        public class Q_MessageDataTable : TypedTable<Q_MessageRow>
        {
            public Q_MessageDataTable() : base("Q_Message")
            {
                // Only MessageID is added with the third argument set to true.
                AddColumn("MessageID", typeof(long), true);
                AddColumn("QueueID", typeof(long));
                // Stored as a byte, so the state must fit in 0 to 255.
                AddColumn("MessageState", typeof(byte));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("LastProcessedOn", typeof(DateTime));
            }
        }

        public class Q_MessageRow : TypedRow
        {
            public Q_MessageRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Messages casts each selected grid row to this type to read this ID, so the grid must
            /// be bound to this table.
            /// </summary>
            public long MessageID
            {
                get { return Get<long>("MessageID"); }
                set { Set("MessageID", value); }
            }
        }
    }
}
