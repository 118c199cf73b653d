/*
 * Declares a typed DataSet that InitializeDerivedDataSet only names. It defines no tables or
 * relations of its own, and like the other dictionary sets it serializes with its schema included
 * unless SchemaSerializationMode is changed.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.DataDictionary
{
    /// <summary>
    /// The dictionary prefix found by logical name (IDataDictionary.LoadDictionaryPrefixByLogicalName);
    /// no caller reads its content.
    /// </summary>
    [Serializable]
    public class dsdDictionaryPrefix : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdDictionaryPrefix()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDictionaryPrefix(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Sets the DataSet name and nothing else, so a new instance is empty.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDictionaryPrefix";
        }
    }
}
