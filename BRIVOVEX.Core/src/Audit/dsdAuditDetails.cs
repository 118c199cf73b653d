/*
 * Defines a typed DataSet with one table, AuditDetail, which the public constructor builds through
 * InitializeDerivedDataSet. The table's constructor adds no columns and the row type has no
 * accessors, so this code defines no columns for it. AuditDetailReport binds to the table by the
 * name AuditDetail.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Audit
{
    /// <summary>
    /// The audit trail of a record (IAudit.GetAuditDetails), shown by AuditDetailReport.
    /// </summary>
    [Serializable]
    public class dsdAuditDetails : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAuditDetails()
        {
            InitializeDerivedDataSet();
        }

        protected dsdAuditDetails(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAuditDetails";
            Tables.Add(new AuditDetailDataTable());
        }

        public AuditDetailDataTable AuditDetail
        {
            // AuditDetailReport's DataMember names this same table, so the two strings must stay
            // in step.
            get { return (AuditDetailDataTable)Tables["AuditDetail"]; }
        }

        [Serializable]
        public class AuditDetailDataTable : TypedTable<AuditDetailRow>
        {
            public AuditDetailDataTable() : base("AuditDetail")
            {
            }
        }

        public class AuditDetailRow : TypedRow
        {
            public AuditDetailRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
