/*
 * Defines a typed DataSet with a single table, SystemMessageEventType, that lists the event names
 * a system message can be tied to, one EventName per row. The constructor builds that table
 * through InitializeDerivedDataSet, and the set has no relations.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// Reference lists for system messages: the event types a message can be attached to.
    /// </summary>
    [Serializable]
    public class dsdSystemMessageReferenceData : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSystemMessageReferenceData()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSystemMessageReferenceData(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Called from the public constructor, so each instance made with new has its one table
        /// before any code reads SystemMessageEventType.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSystemMessageReferenceData";
            Tables.Add(new SystemMessageEventTypeDataTable());
        }

        public SystemMessageEventTypeDataTable SystemMessageEventType
        {
            get { return (SystemMessageEventTypeDataTable)Tables["SystemMessageEventType"]; }
        }

        [Serializable]
        public class SystemMessageEventTypeDataTable : TypedTable<SystemMessageEventTypeRow>
        {
            public SystemMessageEventTypeDataTable() : base("SystemMessageEventType")
            {
                // EventName is the table's only column, so a row here holds nothing but the name.
                AddColumn("EventName", typeof(string), true);
            }
        }

        public class SystemMessageEventTypeRow : TypedRow
        {
            public SystemMessageEventTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string EventName
            {
                get { return Get<string>("EventName"); }
                set { Set("EventName", value); }
            }
        }
    }
}
