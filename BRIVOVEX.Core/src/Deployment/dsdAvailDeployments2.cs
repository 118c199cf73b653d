/*
 * Declares dsdAvailDeployments2 as a DataSet with no tables of its own: the public constructor
 * only sets DataSetName through InitializeDerivedDataSet, and the deserialization constructor adds
 * nothing beyond what DataSet restores.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// The deployments open to the user (IDeployment2); the client reads no table of it.
    /// </summary>
    [Serializable]
    public class dsdAvailDeployments2 : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAvailDeployments2()
        {
            InitializeDerivedDataSet();
        }

        protected dsdAvailDeployments2(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// Keeps the mode in a field, so a mode set here, such as ExcludeSchema, is the one
        /// serialization reads; IncludeSchema is the default.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAvailDeployments2";
        }
    }
}
