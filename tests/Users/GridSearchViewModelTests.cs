using System;
using System.Collections.ObjectModel;
using System.Linq;
using BRIVOVEX.Core.MVPVM.Searches;
using BRIVOVEX.Tests.AdhocReport;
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
            FakeAdhocReport.Reset();
            var vm = new GridSearchViewModel(new FakeAdhocReport());
            var shipments = new MenuItemVM { Header = "Shipments", AdhocReportName = "ShipmentReport", Module = "ABI" };
            var entries = new MenuItemVM { Header = "Entries", AdhocReportName = "EntryReport", Module = "ABI" };
            var filings = new MenuItemVM { Header = "Filings", AdhocReportName = "FilingReport", Module = "ISF" };
            vm.AllMenuItems = new ObservableCollection<MenuItemVM> { shipments, entries, filings };
            var group = new GroupVM { GroupName = "ABI" };

            vm.SelectedGroup = group;
            vm.SelectedGroup = group;

            Assert.Equal(new[] { "ShipmentReport", "EntryReport" }, FakeAdhocReport.SearchRequests);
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
    }
}
