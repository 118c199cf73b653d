/*
 * Opens a preview of audit details by fetching them from the audit service for the given dataset
 * and cached session token, then binding them to a new AuditDetailReport.
 */
namespace BRIVOVEX.Core.Audit
{
    using System.Data;
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Reports;

    public static class Viewer
    {
        public static void ShowReport(DataSet data)
        {
            var Proxy = WCF.Create<IAudit>();

            var reportData = Proxy.GetAuditDetails(Cache.SessionToken, data);

            var rpt = new AuditDetailReport();

            // The whole returned dataset becomes the source, whereas RawView binds only its
            // AuditDetail table.
            rpt.DataSource = reportData;

            PreviewReport preview = new PreviewReport();
            preview.Show(rpt);

        }
    }
}
