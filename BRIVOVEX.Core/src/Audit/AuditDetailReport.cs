using DevExpress.XtraReports.UI;

namespace BRIVOVEX.Core.Audit
{
    /// <summary>
    /// The printed audit trail of a record: a report over the AuditDetail table of the
    /// dsdAuditDetails data set it is given as DataSource.
    /// </summary>
    public class AuditDetailReport : XtraReport
    {
        public AuditDetailReport()
        {
            DataMember = "AuditDetail";
        }
    }
}
