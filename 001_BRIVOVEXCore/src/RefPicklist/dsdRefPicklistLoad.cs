using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// Every reference pick list and context holding a code (IRefPicklist.GetAllContextsByCode); no
    /// caller reads its content.
    /// </summary>
    [Serializable]
    public class dsdRefPicklistLoad : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdRefPicklistLoad()
        {
            InitializeDerivedDataSet();
        }

        protected dsdRefPicklistLoad(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdRefPicklistLoad";
        }
    }
}
