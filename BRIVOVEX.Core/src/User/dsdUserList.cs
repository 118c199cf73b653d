/*
 * Holds user lists as a serializable DataSet; the default constructor only sets DataSetName and
 * adds no tables, so the tables come from the data that fills it.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.User
{
    /// <summary>
    /// The user list returned by IUser.GetUserList and GetActiveUserList.
    /// </summary>
    [Serializable]
    public class dsdUserList : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serializing writes the schema with the data unless a caller
        /// sets another mode through the override below.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdUserList()
        {
            InitializeDerivedDataSet();
        }

        protected dsdUserList(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdUserList";
        }
    }
}
