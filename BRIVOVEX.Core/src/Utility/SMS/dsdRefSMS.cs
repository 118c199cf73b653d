/*
 * A data set with no tables of its own that only sets its name when built; its schema
 * serialization mode is kept in a settable field.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Utility.SMS
{
    /// <summary>
    /// The SMS reference data returned by ISMS.GetSMSReference; no caller reads its content.
    /// </summary>
    [Serializable]
    public class dsdRefSMS : DataSet
    {
        /// <summary>
        /// Starts as IncludeSchema, so the set is serialized with its schema unless a caller sets
        /// another mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdRefSMS()
        {
            InitializeDerivedDataSet();
        }

        protected dsdRefSMS(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdRefSMS";
        }
    }
}
