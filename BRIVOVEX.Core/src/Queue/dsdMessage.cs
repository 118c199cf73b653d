using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue
{
    /// <summary>
    /// The messages a queue listener hands to its processor (IListener.GetMessages, IProcessor.ProcessMessages); the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdMessage : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdMessage()
        {
            InitializeDerivedDataSet();
        }

        protected dsdMessage(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdMessage";
        }
    }
}
