/*
 * Declares a DataSet subclass whose setup only names it, so a new instance starts with no tables
 * or relations.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Session
{
    /// <summary>
    /// The modules available to a user or a release (ISession.GetAvailableModules).
    /// </summary>
    [Serializable]
    public class dsdModuleInfo : DataSet
    {
        /// <summary>
        /// IncludeSchema by default, so a serialized copy carries whatever table definitions the
        /// instance holds at that moment.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdModuleInfo()
        {
            InitializeDerivedDataSet();
        }

        protected dsdModuleInfo(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // Sets only DataSetName; the Tables collection stays empty here.
            DataSetName = "dsdModuleInfo";
        }
    }
}
