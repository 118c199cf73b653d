using System.Linq;
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.AdhocReport
{
    /// <summary>
    /// ReportManager.Save accepts the editor's changes, then merges the template the service saved
    /// into the one the editor is bound to: a new template keeps its row and columns under the key
    /// the server gave it.
    /// </summary>
    public class TemplateSaveTests
    {
        [Fact]
        public void ANewTemplateKeepsItsRowAndColumnsUnderTheServersKey()
        {
            var bound = new dsdAdhocReportTemplate();
            var template = bound.AdhocReportTemplate.AddAdhocReportTemplateRow(3, 1, 1, "Orders", "", false, 0);
            bound.AdhocReportTemplateColumn.AddAdhocReportTemplateColumnRow(template, "Order", "OrderNo", 1, "", 0, "");

            var saved = (dsdAdhocReportTemplate)bound.Copy();
            saved.AdhocReportTemplate[0]["AdhocReportTemplateID"] = 900L;
            saved.AcceptChanges();

            bound.AcceptChanges();
            DataSetMerge.MergeTables(saved.AdhocReportTemplate, bound.AdhocReportTemplate);

            Assert.Same(template, bound.AdhocReportTemplate.Single());
            Assert.Equal(900L, template["AdhocReportTemplateID"]);
            Assert.Equal(900L, bound.AdhocReportTemplateColumn.Single()["AdhocReportTemplateID"]);
        }
    }
}
