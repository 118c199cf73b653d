/*
 * Typed DataSet for a queue, with Q_Queue at the root and listeners and processors under it, each
 * owning name/value property rows. InitializeDerivedDataSet adds all five tables before the four
 * relations, since each relation reaches its columns through the typed accessors. Every relation
 * is created with constraints, so keys are unique in the parent table and a child's key must match
 * a parent row. QueueAdminManager's Copy relies on the constraints' default cascading update to
 * carry new parent IDs down to child rows.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// A queue definition (IQueueAdmin): the queue, its listener and processors, and the name/value
    /// properties handed to each of them.
    /// </summary>
    [Serializable]
    public class dsdQueueAdmin : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdQueueAdmin()
        {
            InitializeDerivedDataSet();
        }

        protected dsdQueueAdmin(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdQueueAdmin";
            Tables.Add(new Q_QueueDataTable());
            Tables.Add(new Q_QueueListenerDataTable());
            Tables.Add(new Q_QueueListenerPropertyDataTable());
            Tables.Add(new Q_QueueProcessorDataTable());
            Tables.Add(new Q_QueueProcessorPropertyDataTable());
            // With the default update rule of Cascade, changing a QueueID rewrites the QueueID of
            // that queue's listener rows; the other three relations behave the same way one level
            // down.
            Relations.Add("FK_QueueListener_Queue", Q_Queue.Columns["QueueID"], Q_QueueListener.Columns["QueueID"]);
            Relations.Add("FK_QueueListenerProperty_QueueListener", Q_QueueListener.Columns["QueueListenerID"], Q_QueueListenerProperty.Columns["QueueListenerID"]);
            Relations.Add("FK_QueueProcessor_Queue", Q_Queue.Columns["QueueID"], Q_QueueProcessor.Columns["QueueID"]);
            Relations.Add("FK_QueueProcessorProperty_QueueProcessor", Q_QueueProcessor.Columns["QueueProcessorID"], Q_QueueProcessorProperty.Columns["QueueProcessorID"]);
        }

        public Q_QueueDataTable Q_Queue
        {
            get { return (Q_QueueDataTable)Tables["Q_Queue"]; }
        }

        public Q_QueueListenerDataTable Q_QueueListener
        {
            get { return (Q_QueueListenerDataTable)Tables["Q_QueueListener"]; }
        }

        public Q_QueueListenerPropertyDataTable Q_QueueListenerProperty
        {
            get { return (Q_QueueListenerPropertyDataTable)Tables["Q_QueueListenerProperty"]; }
        }

        public Q_QueueProcessorDataTable Q_QueueProcessor
        {
            get { return (Q_QueueProcessorDataTable)Tables["Q_QueueProcessor"]; }
        }

        public Q_QueueProcessorPropertyDataTable Q_QueueProcessorProperty
        {
            get { return (Q_QueueProcessorPropertyDataTable)Tables["Q_QueueProcessorProperty"]; }
        }

        [Serializable]
        public class Q_QueueDataTable : TypedTable<Q_QueueRow>
        {
            public Q_QueueDataTable() : base("Q_Queue")
            {
                // The key column comes from AddIdentity rather than AddColumn, as in every table
                // of this set.
                AddIdentity("QueueID");
                AddColumn("IsEnabled", typeof(bool));
            }
        }

        [Serializable]
        public class Q_QueueListenerDataTable : TypedTable<Q_QueueListenerRow>
        {
            public Q_QueueListenerDataTable() : base("Q_QueueListener")
            {
                AddIdentity("QueueListenerID");
                // The foreign key to Q_Queue; it must match an existing QueueID.
                AddColumn("QueueID", typeof(long));
                AddColumn("EndPoint", typeof(string));
                AddColumn("ServiceFile", typeof(string));
                AddColumn("ExecOrder", typeof(int));
                AddColumn("BatchSize", typeof(int));
                AddColumn("ScheduleID", typeof(long));
                AddColumn("TimeOut", typeof(int));
                AddColumn("Frequency", typeof(int));
            }
        }

        [Serializable]
        public class Q_QueueListenerPropertyDataTable : TypedTable<Q_QueueListenerPropertyRow>
        {
            public Q_QueueListenerPropertyDataTable() : base("Q_QueueListenerProperty")
            {
                AddIdentity("QueueListenerPropertyID");
                // The foreign key to Q_QueueListener through the
                // FK_QueueListenerProperty_QueueListener relation.
                AddColumn("QueueListenerID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Value", typeof(string));
            }

            /// <summary>
            /// Passes null for the key and takes the foreign key from the parent row. A listener
            /// with QueueListenerID 4 passes (null, 4, Name, Value), and the parent is found again
            /// through Q_QueueListenerRow.
            /// </summary>
            public Q_QueueListenerPropertyRow AddQ_QueueListenerPropertyRow(Q_QueueListenerRow parentQ_QueueListenerRowByFK_QueueListenerProperty_QueueListener, string Name, string Value)
            {
                return AddRow(null, parentQ_QueueListenerRowByFK_QueueListenerProperty_QueueListener.QueueListenerID, Name, Value);
            }
        }

        [Serializable]
        public class Q_QueueProcessorDataTable : TypedTable<Q_QueueProcessorRow>
        {
            public Q_QueueProcessorDataTable() : base("Q_QueueProcessor")
            {
                AddIdentity("QueueProcessorID");
                // The foreign key to Q_Queue, like QueueID on the listener table.
                AddColumn("QueueID", typeof(long));
                AddColumn("ServiceFile", typeof(string));
            }
        }

        [Serializable]
        public class Q_QueueProcessorPropertyDataTable : TypedTable<Q_QueueProcessorPropertyRow>
        {
            public Q_QueueProcessorPropertyDataTable() : base("Q_QueueProcessorProperty")
            {
                AddIdentity("QueueProcessorPropertyID");
                // The foreign key to Q_QueueProcessor through
                // FK_QueueProcessorProperty_QueueProcessor.
                AddColumn("QueueProcessorID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Value", typeof(string));
            }

            public Q_QueueProcessorPropertyRow AddQ_QueueProcessorPropertyRow(Q_QueueProcessorRow parentQ_QueueProcessorRowByFK_QueueProcessorProperty_QueueProcessor, string Name, string Value)
            {
                // Works the same way as for listener properties: a processor with QueueProcessorID
                // 9 gives (null, 9, Name, Value), so the parent must already carry its ID.
                return AddRow(null, parentQ_QueueProcessorRowByFK_QueueProcessorProperty_QueueProcessor.QueueProcessorID, Name, Value);
            }
        }

        public class Q_QueueRow : TypedRow
        {
            public Q_QueueRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Changing this value cascades to the QueueID of the queue's listener and processor
            /// rows.
            /// </summary>
            public long QueueID
            {
                get { return Get<long>("QueueID"); }
                set { Set("QueueID", value); }
            }

            public bool IsEnabled
            {
                get { return Get<bool>("IsEnabled"); }
                set { Set("IsEnabled", value); }
            }
        }

        public class Q_QueueListenerRow : TypedRow
        {
            public Q_QueueListenerRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// QueueAdminManager shows this ID in the part title of a saved listener.
            /// </summary>
            public long QueueListenerID
            {
                get { return Get<long>("QueueListenerID"); }
                set { Set("QueueListenerID", value); }
            }

            /// <summary>
            /// Listener and processor rows both have a ServiceFile column. The other listener
            /// columns, such as EndPoint and BatchSize, have no typed property and are reached by
            /// name.
            /// </summary>
            public string ServiceFile
            {
                get { return Get<string>("ServiceFile"); }
                set { Set("ServiceFile", value); }
            }
        }

        public class Q_QueueListenerPropertyRow : TypedRow
        {
            public Q_QueueListenerPropertyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long QueueListenerPropertyID
            {
                get { return Get<long>("QueueListenerPropertyID"); }
                set { Set("QueueListenerPropertyID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public Q_QueueListenerRow Q_QueueListenerRow
            {
                // The relation name must match the one given in InitializeDerivedDataSet, because
                // the parent is looked up through that relation.
                get { return Parent<Q_QueueListenerRow>("FK_QueueListenerProperty_QueueListener"); }
            }
        }

        public class Q_QueueProcessorRow : TypedRow
        {
            public Q_QueueProcessorRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Changing this value cascades to the QueueProcessorID of the processor's property
            /// rows.
            /// </summary>
            public long QueueProcessorID
            {
                get { return Get<long>("QueueProcessorID"); }
                set { Set("QueueProcessorID", value); }
            }

            public string ServiceFile
            {
                get { return Get<string>("ServiceFile"); }
                set { Set("ServiceFile", value); }
            }
        }

        public class Q_QueueProcessorPropertyRow : TypedRow
        {
            public Q_QueueProcessorPropertyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long QueueProcessorPropertyID
            {
                get { return Get<long>("QueueProcessorPropertyID"); }
                set { Set("QueueProcessorPropertyID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public Q_QueueProcessorRow Q_QueueProcessorRow
            {
                // Uses the processor relation by name, in the same way as the listener property
                // row.
                get { return Parent<Q_QueueProcessorRow>("FK_QueueProcessorProperty_QueueProcessor"); }
            }
        }
    }
}
