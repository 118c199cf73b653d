/*
 * Design-time IAdhocReport that serves fixed in-memory data instead of calling a service. The
 * template lookups and GetReportDetailsByName build a fresh typed dataset on every call and ignore
 * their Token and name arguments, so every caller sees the same rows whatever it asks for. Because
 * each result is a new object, a caller may edit or fill the returned tables without changing what
 * later calls return. GetAllSearchTemplates and GetAllTemplates share one source, so changing the
 * rows in GetAllTemplates changes both.
 */
using BRIVOVEX.Core.AdhocReport;
using System;
using System.Collections.Generic;
using ADR = BRIVOVEX.Core.AdhocReport;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    public class AdhocReportDesignService : IAdhocReport 
    {
        #region IAdhocReport Members

        /// <summary>
        /// The search screens read their design-time templates here: the same three as
        /// GetAllTemplates.
        /// </summary>
        public dsdAdhocReportTemplate GetAllSearchTemplates(string Token, string AdhocReportName)
        {
            // Delegating keeps both entry points on one set of rows; Token and AdhocReportName
            // pass through unused.
            return GetAllTemplates(Token, AdhocReportName);
        }

        public dsdAdhocReportTemplate GetAllTemplates(string Token, string AdhocReportName)
        {
            // The new dataset's AdhocReportTemplate table starts empty, so each result holds
            // exactly the three rows added below.
            var data = new dsdAdhocReportTemplate();
            // The rows differ only in id, name, description and the sixth argument, which is true
            // for the first row alone; rows keep insertion order, so Design 1 comes first.
            data.AdhocReportTemplate.AddAdhocReportTemplateRow(-1, 31, 1, "Design 1", "Design time adhoc report template 1", true, 0);
            data.AdhocReportTemplate.AddAdhocReportTemplateRow(-2, 31, 1, "Design 2", "Design time adhoc report template 2", false, 0);
            data.AdhocReportTemplate.AddAdhocReportTemplateRow(-3, 31, 1, "Design 3", "Design time adhoc report template 3", false, 0);
            return data;

        }

        public void AddToWatchList(string Token, string TableKeyName, long ID)
        {
            throw new NotImplementedException();
        }

        public void DeleteDefinition(string Token, long AdhocReportID)
        {
            throw new NotImplementedException();
        }

        public void DeleteTemplate(string Token, long AdhocReportTemplateID)
        {
            throw new NotImplementedException();
        }

        public ADHOCAVAILFIELDDATA GetAllAvailableFields(string Token, string RootTableName)
        {
            throw new NotImplementedException();
        }

        public ADHOCAVAILFIELDDATA GetAvailableFields(string Token, string AdhocReportName)
        {
            throw new NotImplementedException();
        }

        public dsdAdhocReportReference GetReferenceData(string Token)
        {
            throw new NotImplementedException();
        }

        public dsdAdhocReportDetails GetReportDetails(string Token, long AdhocReportID)
        {
            throw new NotImplementedException();
        }

        public dsdAdhocReportDetails GetReportDetailsByName(string Token, string AdhocReportName)
        {
            // A single row is returned for any report name, so the name argument cannot select a
            // different report here.
            var data = new dsdAdhocReportDetails();
            data.AdhocReport.AddAdhocReportRow(1, "ACIShipmentDashboardEDI", "ACI Shipment Dashboard", "EMan_viewACIShipmentEDI");
            return data;

        }

        public dsdAdhocReportTemplate GetReportTemplateByName(string Token, string AdhocReportTemplateName)
        {
            throw new NotImplementedException();
        }

        public dsdAdhocReportTemplateList GetTemplateList(string Token, string AdhocReportName)
        {
            throw new NotImplementedException();
        }

        public dsdAdhocReportTemplateList GetTemplateListAll(string Token, long AdhocReportTypeID)
        {
            throw new NotImplementedException();
        }

        public AdhocDefinitionData LoadDefinition(string Token, bool ReadOnly, long AdhocReportID)
        {
            throw new NotImplementedException();
        }

        public AdhocTemplateData LoadTemplate(string Token, bool ReadOnly, long AdhocReportTemplateID)
        {
            throw new NotImplementedException();

        }

        public void RemoveFromWatchList(string Token, string TableKeyName, long ID)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataSet RunReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null)
        {
            throw new NotImplementedException();
        }

        public Byte[] RunReportAsPDF(string Token, string AdhocReportTemplateName, string Filter, Dictionary<string, string> FilterParameters)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataSet RunSmartReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null)
        {
            throw new NotImplementedException();
        }

        public AdhocDefinitionData SaveDefinition(string Token, dsdAdhocReport Data, string LockToken, bool UnlockAfterSave)
        {
            throw new NotImplementedException();
        }

        public AdhocTemplateData SaveTemplate(string Token, dsdAdhocReportTemplate Data, string LockToken, bool UnlockAfterSave)
        {
            throw new NotImplementedException();
        }

        public void UnlockDefinition(string Token, string LockToken)
        {
            throw new NotImplementedException();
        }

        public void UnlockTemplate(string Token, string LockToken)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
