/*
 * A DataSet shell for queue and message reference data that declares no tables; the default
 * constructor only names the set, so Tables is empty until a caller adds or loads tables.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// The queue and message reference data of IQueueAdmin.LoadQueueAndMessageReference; the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdQueueAndMessageReference : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serializing the set carries its schema along with its data.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdQueueAndMessageReference()
        {
            InitializeDerivedDataSet();
        }

        protected dsdQueueAndMessageReference(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdQueueAndMessageReference";
        }
    }
}
