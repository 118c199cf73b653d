using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue
{
    /// <summary>
    /// The running queues that IQueueManagement lists, starts, shuts down and updates; the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdSimpleQueue : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSimpleQueue()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSimpleQueue(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSimpleQueue";
        }
    }
}
