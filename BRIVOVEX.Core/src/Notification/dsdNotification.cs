/*
 * Defines a typed DataSet with one table, NFY_NotificationMetadata, in which each row is one named
 * property of a notification. A property can carry text in PropertyValue, bytes in PropertyData,
 * or both, since the table sets no rule between the two columns. The public constructor adds the
 * table through InitializeDerivedDataSet, and the row class reads and writes columns by name
 * through TypedRow's Get and Set.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Notification
{
    /// <summary>
    /// A notification message: its named metadata values (smtpserver, to, attachment0 ...), binary data for attachments.
    /// </summary>
    [Serializable]
    public class dsdNotification : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdNotification()
        {
            InitializeDerivedDataSet();
        }

        protected dsdNotification(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdNotification";
            Tables.Add(new NFY_NotificationMetadataDataTable());
        }

        public NFY_NotificationMetadataDataTable NFY_NotificationMetadata
        {
            // Casts the table found under NFY_NotificationMetadata; the string must equal the name
            // the table class passes to its base constructor.
            get { return (NFY_NotificationMetadataDataTable)Tables["NFY_NotificationMetadata"]; }
        }

        [Serializable]
        public class NFY_NotificationMetadataDataTable : TypedTable<NFY_NotificationMetadataRow>
        {
            public NFY_NotificationMetadataDataTable() : base("NFY_NotificationMetadata")
            {
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
                // PropertyData is a byte[] column, so attachment content travels inside the data
                // set with the text properties.
                AddColumn("PropertyData", typeof(byte[]));
            }
        }

        public class NFY_NotificationMetadataRow : TypedRow
        {
            public NFY_NotificationMetadataRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// PropertyName says what the row holds; the value itself lives in PropertyValue or
            /// PropertyData.
            /// </summary>
            public string PropertyName
            {
                get { return Get<string>("PropertyName"); }
                set { Set("PropertyName", value); }
            }

            public string PropertyValue
            {
                get { return Get<string>("PropertyValue"); }
                set { Set("PropertyValue", value); }
            }

            public byte[] PropertyData
            {
                get { return Get<byte[]>("PropertyData"); }
                set { Set("PropertyData", value); }
            }
        }
    }
}
