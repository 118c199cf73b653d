/*
 * Defines a typed DataSet that holds no tables of its own: the public constructor only sets its
 * name through InitializeDerivedDataSet.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// The extended profile record of IProfile.LoadProfileEx and SaveProfileEx; the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdProfileEx : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdProfileEx()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// false keeps the DataSet base from constructing the schema from the stream.
        /// </summary>
        protected dsdProfileEx(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // Sets only the name, so a new instance has an empty Tables collection.
            DataSetName = "dsdProfileEx";
        }
    }
}
