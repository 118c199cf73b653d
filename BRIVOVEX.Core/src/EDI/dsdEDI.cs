/*
 * Defines the typed DataSet for electronic transmissions as one EDI_EDI table keyed by EDIID,
 * holding an optional parent EDIID, a queue ID, the raw bytes, queue and delivery times, and
 * creation details. EDI_EDIRow gives typed get and set access to some columns and a SetXNull
 * method for each optional one; no relation links a row to its parent.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.EDI
{
    /// <summary>
    /// Electronic transmissions (IEDI): one EDI_EDI row per transmission, with its raw data and its queue and delivery times.
    /// </summary>
    [Serializable]
    public class dsdEDI : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdEDI()
        {
            InitializeDerivedDataSet();
        }

        protected dsdEDI(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdEDI";
            Tables.Add(new EDI_EDIDataTable());
        }

        public EDI_EDIDataTable EDI_EDI
        {
            get { return (EDI_EDIDataTable)Tables["EDI_EDI"]; }
        }

        [Serializable]
        public class EDI_EDIDataTable : TypedTable<EDI_EDIRow>
        {
            public EDI_EDIDataTable() : base("EDI_EDI")
            {
                AddIdentity("EDIID");
                // ParentEDIID has the same long type as EDIID, but no DataRelation in this set
                // ties the two, so the set itself does not check that the parent row exists.
                AddColumn("ParentEDIID", typeof(long));
                AddColumn("QueueID", typeof(long));
                AddColumn("RawData", typeof(byte[]));
                // QueuedOn, DeliveredOn and QueueAfter can each be cleared with its SetXNull
                // method below; of the three only QueueAfter also has a typed property.
                AddColumn("QueuedOn", typeof(DateTime));
                AddColumn("DeliveredOn", typeof(DateTime));
                AddColumn("QueueAfter", typeof(DateTime));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("CreatedBy", typeof(string));
                AddColumn("ClientVersion", typeof(string));
            }
        }

        public class EDI_EDIRow : TypedRow
        {
            public EDI_EDIRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long EDIID
            {
                get { return Get<long>("EDIID"); }
                set { Set("EDIID", value); }
            }

            public byte[] RawData
            {
                // Typed as byte[], a reference type, so the property can read and write whole
                // arrays; SetRawDataNull clears the cell.
                get { return Get<byte[]>("RawData"); }
                set { Set("RawData", value); }
            }

            public DateTime QueueAfter
            {
                // DateTime is a value type, so this property cannot hand back or accept an absent
                // value; use SetQueueAfterNull to clear the column.
                get { return Get<DateTime>("QueueAfter"); }
                set { Set("QueueAfter", value); }
            }

            public DateTime CreatedOn
            {
                get { return Get<DateTime>("CreatedOn"); }
                set { Set("CreatedOn", value); }
            }

            public string CreatedBy
            {
                get { return Get<string>("CreatedBy"); }
                set { Set("CreatedBy", value); }
            }

            public string ClientVersion
            {
                get { return Get<string>("ClientVersion"); }
                set { Set("ClientVersion", value); }
            }

            /// <summary>
            /// Each SetXNull method passes null to Set for one column. ParentEDIID, QueueID,
            /// QueuedOn and DeliveredOn have no typed property here, so these methods are the only
            /// typed way this row offers to change them.
            /// </summary>
            public void SetParentEDIIDNull()
            {
                Set("ParentEDIID", null);
            }

            public void SetQueueIDNull()
            {
                Set("QueueID", null);
            }

            public void SetRawDataNull()
            {
                Set("RawData", null);
            }

            public void SetQueuedOnNull()
            {
                Set("QueuedOn", null);
            }

            public void SetDeliveredOnNull()
            {
                Set("DeliveredOn", null);
            }

            public void SetQueueAfterNull()
            {
                Set("QueueAfter", null);
            }
        }
    }
}
