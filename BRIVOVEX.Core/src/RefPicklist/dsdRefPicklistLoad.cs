/*
 * Declares no tables: the default constructor only names the set, so Tables stays empty until
 * tables are added or loaded, and the schema mode starts at IncludeSchema so serialization carries
 * the schema.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// All the reference picklists and contexts of a code (IRefPicklist.GetAllContextsByCode).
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
            // Used as the root element name when the set is written as XML.
            DataSetName = "dsdRefPicklistLoad";
        }
    }
}
