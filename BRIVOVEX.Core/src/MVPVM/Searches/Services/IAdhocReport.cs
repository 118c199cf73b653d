/*
 * Extends BRIVOVEX.Core.AdhocReport.IAdhocReport with two lookups keyed by report name: all
 * templates, and the report details.
 */
using System;
using System.ServiceModel;
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.MVPVM.Searches.Services
{
    public interface IAdhocReport : BRIVOVEX.Core.AdhocReport.IAdhocReport
    {
        dsdAdhocReportTemplate GetAllTemplates(String Token, string AdhocReportName);

        dsdAdhocReportDetails GetReportDetailsByName(string Token, string AdhocReportName);
    }
}
