using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Prop
{
    /// <summary>
    /// The user's property list returned by IProp.GetUserPropertyList; no client code reads it, so it declares no tables.
    /// </summary>
    [Serializable]
    public class dsdProperty : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdProperty()
        {
            InitializeDerivedDataSet();
        }

        protected dsdProperty(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdProperty";
        }
    }
}
