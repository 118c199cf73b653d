/*
 * Defines dsdDeploymentRef2 like the other reference set: a named DataSet with no tables declared,
 * a deserialization constructor that adds nothing, and a SchemaSerializationMode held in a field.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// Reference data of the second deployment service (IDeployment2.GetReferenceData); the client reads no table of it.
    /// </summary>
    [Serializable]
    public class dsdDeploymentRef2 : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdDeploymentRef2()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDeploymentRef2(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Only sets DataSetName; with no Tables.Add here, the set's tables are whatever a caller
        /// or DataSet deserialization puts in.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDeploymentRef2";
        }
    }
}
