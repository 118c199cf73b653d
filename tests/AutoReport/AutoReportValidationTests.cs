/*
 * Builds one auto-report with a parameter, a query, two e-mail deliveries and an FTP delivery,
 * then runs the whole-report validation and checks which columns it flags and in what order. It
 * then re-runs the zip-file name check after an edit and confirms that the check clears both the
 * row's column error and its validation entry.
 */
using System;
using System.Linq;
using BRIVOVEX.Core.AutoReport;
using Xunit;

namespace BRIVOVEX.Tests.AutoReport
{
    /// <summary>
    /// AutoReportValidationClient: the whole-report check the editor runs on open and after a row
    /// is deleted, and a single column check as the editor runs it after an edit.
    /// </summary>
    public class AutoReportValidationTests
    {
        [Fact]
        public void ValidateFlagsEachBrokenRuleOnItsColumnAndSkipsDeletedRows()
        {
            var ds = new dsdAutoReport();
            var d = new DateTime(2020, 1, 1);
            var report = ds.Rpt_Report.AddRpt_ReportRow(3, -1, "", "", "ops@x.example", "", "", "", true, d.AddDays(9), d, false, d, d, true, "", false, "", "", d, false);
            ds.Rpt_ReportParameter.AddRpt_ReportParameterRow(report, "", "1", true);
            ds.Rpt_ReportQuery.AddRpt_ReportQueryRow(report, "Excel", new byte[0], "", "", "", "", 0, "", ".xlsx", false);
            ds.Rpt_ReportDeliveryEmail.AddRpt_ReportDeliveryEmailRow(report, "ops@x.example", "a@x.example, b@x.example", "", "", "Run", "", true, false);
            ds.Rpt_ReportDeliveryFTP.AddRpt_ReportDeliveryFTPRow(report, "ftp.x.example", 0, "u", "p", "", false, false, "", true);
            ds.Rpt_ReportDeliveryEmail.AddRpt_ReportDeliveryEmailRow(report, "", "", "", "", "", "", false, false);
            // AcceptChanges comes first so that Delete only marks the second e-mail row as Deleted
            // instead of removing an Added row outright; the expected list shows that the empty
            // deleted row adds no entries.
            ds.AcceptChanges();
            ds.Rpt_ReportDeliveryEmail[1].Delete();

            var validation = new AutoReportValidationClient().Validate(ds, false);

            // The sequence pins the order of the checks, report columns first and then the
            // parameter and query columns.
            Assert.Equal(new[] { "ActiveTo", "Name", "ScheduleID", "ZipfileName", "ParameterName", "SQLQuery", "TempSuffix" },
                validation.ValidationRef.Select(x => x.ColumnName));

            var client = new AutoReportValidationClient();
            // Once the zip-file name comes from SQL, the single-column check passes, clears the
            // error it set earlier and drops its entry from the validation set.
            report.IsZipfileSql = true;
            Assert.True(client.ValidateReport_IsOutputZipfile(report, validation));
            Assert.Equal("", report.GetColumnError("ZipfileName"));
            Assert.DoesNotContain(validation.ValidationRef, x => x.ColumnName == "ZipfileName");
            // Six Validation rows remain, the same count as the ValidationRef entries left after
            // ZipfileName is removed.
            Assert.Equal(6, validation.Validation.Count);
        }
    }
}
