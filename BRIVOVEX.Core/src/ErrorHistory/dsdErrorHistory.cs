/*
 * Defines dsdErrorHistory as a DataSet named in InitializeDerivedDataSet with no tables declared,
 * so its shape comes wholly from whatever data or schema is loaded into it, and it keeps its
 * schema serialization mode in a field.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.ErrorHistory
{
    /// <summary>
    /// A logged error as IErrorHistory.LoadError returns it; the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdErrorHistory : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdErrorHistory()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Empty body; unlike the public constructor it does not call InitializeDerivedDataSet.
        /// </summary>
        protected dsdErrorHistory(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdErrorHistory";
        }
    }
}
