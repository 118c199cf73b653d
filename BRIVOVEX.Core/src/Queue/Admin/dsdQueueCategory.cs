/*
 * Holds queue categories and their queues in a DataSet that declares no tables; the default
 * constructor only names the set, leaving Tables empty until tables are added or loaded.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// Queue categories and their queues (IQueueAdmin.LoadQueueCategory, SaveQueueCategory, GetQueueCategoryList); the client reads none of its tables.
    /// </summary>
    [Serializable]
    public class dsdQueueCategory : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdQueueCategory()
        {
            InitializeDerivedDataSet();
        }

        protected dsdQueueCategory(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // The set name, which also names the root element when the set is written as XML.
            DataSetName = "dsdQueueCategory";
        }
    }
}
