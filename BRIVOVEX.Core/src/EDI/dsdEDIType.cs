/*
 * Defines dsdEDIType, a DataSet that declares no tables: the public constructor sets only its
 * name, the deserialization constructor passes false for ConstructSchema, and the schema mode sits
 * in a settable field.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.EDI
{
    /// <summary>
    /// The transmission types of IEDI.GetEDITypes; the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdEDIType : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdEDIType()
        {
            InitializeDerivedDataSet();
        }

        protected dsdEDIType(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// Defaults to IncludeSchema, so a serialized set carries its schema with its rows unless a
        /// caller sets another mode.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdEDIType";
        }
    }
}
