using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// The reference data of the queue and queue message editors (IQueueAdmin.GetQueueReferenceData); the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdQueueReference : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdQueueReference()
        {
            InitializeDerivedDataSet();
        }

        protected dsdQueueReference(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdQueueReference";
        }
    }
}
