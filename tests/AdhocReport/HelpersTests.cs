/*
 * Runs the Helpers picklist and report-detail calls against FakeAdhocReport, which the constructor
 * registers for IAdhocReport through Fakes.Use. The fake writes the last run call, template and
 * top count into static fields, and the tests read those fields to see what Helpers sent. The
 * TemplateCalls and DetailCalls counters show whether Helpers called the service or answered from
 * its cache. Reset clears all of this state before each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.AdhocReport
{
    /// <summary>
    /// The picklist and report helpers that the pickers and previews run through, with the report
    /// service swapped for FakeAdhocReport.
    /// </summary>
    public class HelpersTests
    {
        /// <summary>
        /// xUnit builds a new instance for each Fact, so this registration and Reset run before
        /// every test. Without the reset, static counters and the last recorded call would carry
        /// over from earlier tests.
        /// </summary>
        public HelpersTests()
        {
            Fakes.Use(typeof(IAdhocReport), typeof(FakeAdhocReport));
            FakeAdhocReport.Reset();
        }

        [Fact]
        public void PicklistTemplateIsTheUsersOwnThenCached()
        {
            // The fake returns three templates: System (profile and user null), Shared (profile 3)
            // and Mine (user 7). The test expects only Mine to come back.
            var template = Helpers.LoadPicklistTemplate("PickA");

            // The user's template wins over the profile's and the system's; the others are dropped.
            Assert.Equal(1, template.AdhocReportTemplate.Count);
            Assert.Equal("Mine", template.AdhocReportTemplate[0].Name);
            // The fake accepts its changes before returning, and the test expects the set to show
            // no pending changes even after two rows were dropped.
            Assert.False(template.HasChanges());

            Helpers.LoadPicklistTemplate("PickA");
            // A second load of the same picklist does not reach the service, so TemplateCalls
            // stays at 1.
            Assert.Equal(1, FakeAdhocReport.TemplateCalls);

            // A second argument picks the template with that name, here the profile's. A name that
            // matches no template throws ArgumentException.
            Assert.Equal("Shared", Helpers.LoadPicklistTemplate("PickA", "Shared").AdhocReportTemplate[0].Name);
            Assert.Throws<ArgumentException>(() => Helpers.LoadPicklistTemplate("PickA", "Nobody's"));
        }

        [Fact]
        public void PicklistDataWithoutSearchRunsTheTemplateAsItIs()
        {
            // With no search or filter, Helpers returns the fake's Result object itself. It is run
            // through RunReport with top count 0, and the user's root filter is sent unchanged.
            DataSet data = Helpers.LoadPicklistData("PickB", false);

            Assert.Same(FakeAdhocReport.Result, data);
            Assert.Equal("RunReport", FakeAdhocReport.LastCall);
            Assert.Equal(0, FakeAdhocReport.LastTopCount);
            Assert.Equal("[Party.Code] <> 'X'", FakeAdhocReport.LastTemplate.AdhocReportTemplateFilter[0].FilterData);
        }

        [Fact]
        public void SearchBecomesSmartFiltersAndReplacesTheFilter()
        {
            // Each value is read as a column: a plain name gets the quick search,
            // "IsDeleted=false" becomes an equals filter with value "0", and "Code$x$A" becomes a
            // type-12 filter on Code with value "A". The keys are not checked.
            var columns = new Dictionary<string, string> { { "a", "Name" }, { "b", "IsDeleted=false" }, { "c", "Code$x$A" } };

            // The text splits into three terms. The quoted phrase "big box" stays whole and the
            // comma is dropped. Both "red" terms are kept, and the expected order is big box, red,
            // red.
            Helpers.LoadPicklistData("PickC", false, "red, \"big box\" red", "Party", columns);

            var sent = FakeAdhocReport.LastTemplate;
            Assert.Equal("RunSmartReport", FakeAdhocReport.LastCall);
            // A search switches the run to RunSmartReport with top count 500 and removes the
            // template's root filter.
            Assert.Equal(500, FakeAdhocReport.LastTopCount);
            Assert.Equal(0, sent.AdhocReportTemplateFilter.Count);

            var quick = sent.AdhocReportTemplateSmartFilter.Where(x => x.IsQuickSearch).ToArray();
            Assert.Equal(new[] { "big box", "red", "red" }, quick.Select(x => x.Value1));
            // Every quick-search term uses filter type 8 on the plain column, under the table name
            // given as the fourth argument.
            Assert.True(quick.All(x => x.AdhocReportFilterTypeID == 8 && x.FieldName == "Name" && x.LogicalTableName == "Party"));

            var equal = sent.AdhocReportTemplateSmartFilter.Single(x => x.AdhocReportFilterTypeID == 1);
            Assert.Equal("IsDeleted", equal.FieldName);
            Assert.Equal("0", equal.Value1);

            var inList = sent.AdhocReportTemplateSmartFilter.Single(x => x.AdhocReportFilterTypeID == 12);
            Assert.Equal("Code", inList.FieldName);
            Assert.Equal("A", inList.Value1);

            // The cached template is left as it was.
            Assert.Equal(0, Helpers.LoadPicklistTemplate("PickC").AdhocReportTemplateSmartFilter.Count);
        }

        [Fact]
        public void FilterReplacesTheRootFilterAndCarriesItsParameters()
        {
            // A filter string with parameters replaces the user's root filter. Each parameter
            // value is stored in the ParamValue column of an AdhocReportTemplateParam row.
            Helpers.LoadPicklistData("PickD", false, "[Party.Name] = @n", new Dictionary<string, string> { { "@n", "Acme" } });

            var sent = FakeAdhocReport.LastTemplate;
            Assert.Equal("RunReport", FakeAdhocReport.LastCall);
            Assert.Equal("[Party.Name] = @n", sent.AdhocReportTemplateFilter.Single().FilterData);
            Assert.Equal("Acme", sent.AdhocReportTemplateParam.Single()["ParamValue"]);
        }

        [Fact]
        public void ReportDetailsAreCachedByIdAndNameUnlessEmpty()
        {
            // The fake gives no details for 404, and the second call for it reaches the service
            // again (DetailCalls 2). So an empty result is not cached.
            Assert.Equal(0, Helpers.GetReportDetails(404, false).AdhocReport.Count);
            Helpers.GetReportDetails(404, false);
            Assert.Equal(2, FakeAdhocReport.DetailCalls);

            Assert.Equal("Report77", Helpers.GetReportDetails(77, false).AdhocReport[0].Name);
            // The fake's by-name lookup would report ID 1 and does not count calls. Getting 77
            // here shows the answer came from the entry cached under ID 77, and the later ID
            // lookup leaves DetailCalls at 3.
            Assert.Equal(77, Helpers.GetReportDetails("Report77", false).AdhocReport[0].AdhocReportID);
            Helpers.GetReportDetails(77, false);
            Assert.Equal(3, FakeAdhocReport.DetailCalls);

            // Passing true makes Helpers call the service even though 77 is cached, which raises
            // DetailCalls to 4.
            Helpers.GetReportDetails(77, true);
            Assert.Equal(4, FakeAdhocReport.DetailCalls);
        }
    }

    /// <summary>
    /// A report service with a system, a profile and a user template per report (the user's has a
    /// filter on the root table), report details for every ID but 404 ("Report" and the ID, root
    /// table Party), and one fixed result for every run, which records what it was asked to run; for the
    /// search workspace, two saved searches per report and its details by name.
    /// </summary>
    public class FakeAdhocReport : IAdhocReport
    {
        /// <summary>
        /// The tests never hold the instance Helpers uses, so the fake keeps everything it records
        /// in static fields.
        /// </summary>
        public static int TemplateCalls, DetailCalls, LastTopCount;
        public static string LastCall;
        public static dsdAdhocReportTemplate LastTemplate;
        public static DataSet Result;
        public static List<string> SearchRequests = new List<string>();

        public static void Reset()
        {
            TemplateCalls = DetailCalls = LastTopCount = 0;
            LastCall = null;
            LastTemplate = null;
            SearchRequests.Clear();
            Result = new DataSet();
            // Every run returns this same object, so Assert.Same can show that Helpers passes a
            // result through without copying it.
            Result.Tables.Add("Party").Columns.Add("Name");
        }

        /// <summary>
        /// Each call builds a fresh set of three templates. The null profile and user IDs mark
        /// which level each template belongs to, and only Mine carries a root filter, on Party.
        /// </summary>
        public dsdAdhocReportTemplate GetAllTemplates(string Token, string AdhocReportName)
        {
            TemplateCalls++;
            var data = new dsdAdhocReportTemplate();
            var system = data.AdhocReportTemplate.AddAdhocReportTemplateRow(31, 0, 0, "System", "", false, 0);
            system.SetProfileIDNull();
            system.SetUserIDNull();
            var shared = data.AdhocReportTemplate.AddAdhocReportTemplateRow(31, 3, 0, "Shared", "", false, 0);
            shared.SetUserIDNull();
            var mine = data.AdhocReportTemplate.AddAdhocReportTemplateRow(31, 0, 7, "Mine", "", false, 0);
            mine.SetProfileIDNull();
            data.AdhocReportTemplateFilter.AddAdhocReportTemplateFilterRow(mine, "Party", "[Party.Code] <> 'X'", "", "");
            // Accepting the changes makes the returned rows start out unchanged, which the
            // HasChanges assertion depends on.
            data.AcceptChanges();
            return data;
        }

        public dsdAdhocReportDetails GetReportDetails(string Token, long AdhocReportID)
        {
            DetailCalls++;
            var data = new dsdAdhocReportDetails();
            // ID 404 is the one report with no details, so callers can see what happens on an
            // empty result.
            if (AdhocReportID != 404)
                data.AdhocReport.AddAdhocReportRow(AdhocReportID, "Report" + AdhocReportID, "", "Party");
            return data;
        }

        /// <summary>
        /// Records each requested name in SearchRequests and returns two templates named after it;
        /// only the first has the flag set to true.
        /// </summary>
        public dsdAdhocReportTemplate GetAllSearchTemplates(string Token, string AdhocReportName)
        {
            SearchRequests.Add(AdhocReportName);
            var data = new dsdAdhocReportTemplate();
            data.AdhocReportTemplate.AddAdhocReportTemplateRow(1, 0, 0, AdhocReportName + " 1", "", true, 0);
            data.AdhocReportTemplate.AddAdhocReportTemplateRow(1, 0, 0, AdhocReportName + " 2", "", false, 0);
            return data;
        }

        public dsdAdhocReportDetails GetReportDetailsByName(string Token, string AdhocReportName)
        {
            var data = new dsdAdhocReportDetails();
            // Always reports ID 1 and an empty root table, and is not counted in DetailCalls.
            data.AdhocReport.AddAdhocReportRow(1, AdhocReportName, "", "");
            return data;
        }

        public DataSet RunReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null)
        {
            return Run("RunReport", AdhocTemplateData, TopCount);
        }

        public DataSet RunSmartReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null)
        {
            return Run("RunSmartReport", AdhocTemplateData, TopCount);
        }

        /// <summary>
        /// Both run methods come through here, so LastCall tells which one Helpers chose.
        /// </summary>
        private static DataSet Run(string call, dsdAdhocReportTemplate template, int topCount)
        {
            LastCall = call;
            LastTemplate = template;
            LastTopCount = topCount;
            return Result;
        }

        /// <summary>
        /// The remaining members throw NotSupportedException, so any test whose code reaches one of
        /// them fails.
        /// </summary>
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
        public dsdAdhocReportTemplateList GetTemplateList(string Token, string AdhocReportName) { throw new NotSupportedException(); }
        public dsdAdhocReportTemplateList GetTemplateListAll(string Token, long AdhocReportTypeID) { throw new NotSupportedException(); }
        public dsdAdhocReportTemplate GetReportTemplateByName(string Token, string AdhocReportTemplateName) { throw new NotSupportedException(); }
        public byte[] RunReportAsPDF(string Token, string AdhocReportTemplateName, string Filter, Dictionary<string, string> FilterParameters) { throw new NotSupportedException(); }
        public void AddToWatchList(string Token, string TableKeyName, long ID) { throw new NotSupportedException(); }
        public void RemoveFromWatchList(string Token, string TableKeyName, long ID) { throw new NotSupportedException(); }
    }
}
