/*
 * Declares a DataSet subclass that only sets its own name; a new instance starts with an empty
 * Tables collection and no relations.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Session
{
    /// <summary>
    /// A set of session properties sent to the server in one call (ISession.SaveSessionProperties).
    /// </summary>
    [Serializable]
    public class dsdSessionProperty : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSessionProperty()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSessionProperty(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// Stores the mode in the field, which starts at IncludeSchema, so serialization writes the
        /// table schema along with the data unless a caller picks ExcludeSchema.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSessionProperty";
        }
    }
}
