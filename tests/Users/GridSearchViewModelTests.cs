using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.MVPVM.Searches;
using Xunit;

namespace BRIVOVEX.Tests.Users
{
    /// <summary>
    /// The search workspace: choosing a group loads, once per menu item of that group, the report's
    /// saved searches into a tree (a report node holding one node per template).
    /// </summary>
    public class GridSearchViewModelTests
    {
        /// <summary>
        /// Under Mono a type that once failed to load stays failed in its app domain, and a test that
        /// enumerates the program's types fails the WPF-bound tab view models that the menu items
        /// name: the search runs in a fresh domain.
        /// </summary>
        [Fact]
        public void ChoosingAGroupLoadsEachOfItsReportsSearchesOnce()
        {
            AppDomain domain = AppDomain.CreateDomain("search", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(() =>
                {
                    // The assertion exceptions do not cross domains; their text does.
                    try { LoadGroup(); }
                    catch (Exception ex) { throw new InvalidOperationException(ex.ToString()); }
                });
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void LoadGroup()
        {
            var service = new FakeAdhocReport();
            var vm = new GridSearchViewModel(service);
            var shipments = new MenuItemVM { Header = "Shipments", AdhocReportName = "ShipmentReport", Module = "ABI" };
            var entries = new MenuItemVM { Header = "Entries", AdhocReportName = "EntryReport", Module = "ABI" };
            var filings = new MenuItemVM { Header = "Filings", AdhocReportName = "FilingReport", Module = "ISF" };
            vm.AllMenuItems = new ObservableCollection<MenuItemVM> { shipments, entries, filings };
            var group = new GroupVM { GroupName = "ABI" };

            vm.SelectedGroup = group;
            vm.SelectedGroup = group;

            Assert.Equal(new[] { "ShipmentReport", "EntryReport" }, service.Requests);
            Assert.Equal(new[] { shipments, entries }, group.MenuItems);
            Assert.Equal(2, group.ParentTreeItems.Count);
            Assert.Null(filings.Items);

            TreeViewVM report = Assert.Single(shipments.Items);
            Assert.True(report.IsParent);
            Assert.Equal("Shipments", report.AdhocTemplateName);
            Assert.Equal(new[] { "ShipmentReport 1", "ShipmentReport 2" }, report.Items.Select(x => x.AdhocTemplateName));
            Assert.All(report.Items, x => Assert.False(x.IsParent));
            Assert.All(report.Items, x => Assert.Equal("ShipmentReport", x.AdhocReportName));
            Assert.Equal("ShipmentReport", shipments.ReportDetails.AdhocReport[0].Name);
        }

        /// <summary>Two templates per report; every other operation is unused.</summary>
        private class FakeAdhocReport : IAdhocReport
        {
            public List<string> Requests = new List<string>();

            public dsdAdhocReportTemplate GetAllSearchTemplates(string Token, string AdhocReportName)
            {
                Requests.Add(AdhocReportName);
                var data = new dsdAdhocReportTemplate();
                data.AdhocReportTemplate.AddAdhocReportTemplateRow(1, 0, 0, AdhocReportName + " 1", "", true, 0);
                data.AdhocReportTemplate.AddAdhocReportTemplateRow(1, 0, 0, AdhocReportName + " 2", "", false, 0);
                return data;
            }

            public dsdAdhocReportDetails GetReportDetailsByName(string Token, string AdhocReportName)
            {
                var data = new dsdAdhocReportDetails();
                data.AdhocReport.AddAdhocReportRow(1, AdhocReportName, "", "");
                return data;
            }

            public AdhocDefinitionData LoadDefinition(string Token, bool ReadOnly, long AdhocReportID) { throw new NotSupportedException(); }
            public AdhocDefinitionData SaveDefinition(string Token, dsdAdhocReport Data, string LockToken, bool UnlockAfterSave) { throw new NotSupportedException(); }
            public void UnlockDefinition(string Token, string LockToken) { throw new NotSupportedException(); }
            public void DeleteDefinition(string Token, long AdhocReportID) { throw new NotSupportedException(); }
            public AdhocTemplateData LoadTemplate(string Token, bool ReadOnly, long AdhocReportTemplateID) { throw new NotSupportedException(); }
            public AdhocTemplateData SaveTemplate(string Token, dsdAdhocReportTemplate Data, string LockToken, bool UnlockAfterSave) { throw new NotSupportedException(); }
            public void UnlockTemplate(string Token, string LockToken) { throw new NotSupportedException(); }
            public void DeleteTemplate(string Token, long AdhocReportTemplateID) { throw new NotSupportedException(); }
            public dsdAdhocReportReference GetReferenceData(string Token) { throw new NotSupportedException(); }
            public ADHOCAVAILFIELDDATA GetAvailableFields(string Token, string AdhocReportName) { throw new NotSupportedException(); }
            public ADHOCAVAILFIELDDATA GetAllAvailableFields(string Token, string RootTableName) { throw new NotSupportedException(); }
            public DataSet RunSmartReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null) { throw new NotSupportedException(); }
            public DataSet RunReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null) { throw new NotSupportedException(); }
            public dsdAdhocReportTemplateList GetTemplateList(string Token, string AdhocReportName) { throw new NotSupportedException(); }
            public dsdAdhocReportTemplate GetAllTemplates(string Token, string AdhocReportName) { throw new NotSupportedException(); }
            public dsdAdhocReportTemplateList GetTemplateListAll(string Token, long AdhocReportTypeID) { throw new NotSupportedException(); }
            public dsdAdhocReportDetails GetReportDetails(string Token, long AdhocReportID) { throw new NotSupportedException(); }
            public dsdAdhocReportTemplate GetReportTemplateByName(string Token, string AdhocReportTemplateName) { throw new NotSupportedException(); }
            public byte[] RunReportAsPDF(string Token, string AdhocReportTemplateName, string Filter, Dictionary<string, string> FilterParameters) { throw new NotSupportedException(); }
            public void AddToWatchList(string Token, string TableKeyName, long ID) { throw new NotSupportedException(); }
            public void RemoveFromWatchList(string Token, string TableKeyName, long ID) { throw new NotSupportedException(); }
        }
    }
}
