using DevExpress.XtraReports.UI;

namespace BRIVOVEX.Core.AdhocReport.ReportDesigner
{
    /// <summary>
    /// The blank report that a template's saved layout (option type 3) is loaded into, to be
    /// designed, previewed, printed or exported over the template's data.
    /// </summary>
    public class DefaultReport : XtraReport
    {
    }
}
