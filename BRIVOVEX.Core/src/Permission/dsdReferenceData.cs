/*
 * Declares an empty named DataSet. InitializeDerivedDataSet only sets DataSetName and adds no
 * table, so an instance from the public constructor has no tables until data carrying its own
 * schema is loaded into it.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Permission
{
    /// <summary>
    /// The permission editor's reference lists (IPermission.LoadReferenceData); the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdReferenceData : DataSet
    {
        /// <summary>
        /// With IncludeSchema, any tables loaded into the set have their definitions serialized
        /// along with them.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdReferenceData()
        {
            InitializeDerivedDataSet();
        }

        protected dsdReferenceData(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdReferenceData";
        }
    }
}
