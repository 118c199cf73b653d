/*
 * WCF service contract: one operation returns a dsdReportSelection of ad hoc reports, and the
 * other takes such a selection plus a destination schema string and returns a MemoryStream.
 */
using System.ServiceModel;
using System.IO;
namespace BRIVOVEX.Core.ReportMigration
{
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/ReportMigration/IReportMigration")]
    [BRIVOVEX.Core.Utility.WCF("Core/ReportMigration.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface IReportMigration
    {
        [OperationContract]
        dsdReportSelection GetAdhocReportList(string Token);
        [OperationContract]
        MemoryStream GetMigrationScript(string Token, dsdReportSelection SelectedReports, string DestinationSchema);
    }
}
