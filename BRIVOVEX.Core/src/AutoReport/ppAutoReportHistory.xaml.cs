/*
 * Shows the automated-report run history for one report over a chosen date range. The caller must
 * set AutoReportID before the window loads, or it closes at once. Clicking Show Reports fetches
 * the admin dataset from the service and shares it with the other handlers through _data. The top
 * grid lists runs, and selecting one narrows _logDataView to that run's log rows. Save and Resend
 * act on that selection.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.AutoReport
{
    public partial class ppAutoReportHistory : Window
    {
        // Private Declarations
        private dsdAutoReportAdmin _data = null;
        /// <summary>
        /// Secondary view over the same log table. SelectionChanged rebuilds its filter, and the
        /// "ReportLogID = -1" filter yields no rows.
        /// </summary>
        private DataView _logDataView = null;

        // Public Constructors
        public ppAutoReportHistory()
        {
            InitializeComponent();

            // Sentinel value so that the Loaded check catches a caller that never assigned an ID.
            this.AutoReportID = -1;
            this.Loaded += ppAutoReportHistory_Loaded;
        }

        // Public Properties
        public long AutoReportID { get; set; }

        // Private Event Handlers
        void ppAutoReportHistory_Loaded(object sender, RoutedEventArgs e)
        {
            // Defaults the range to the last 30 days. Nothing is fetched until Show Reports is
            // clicked.
            dtStart.SelectedDate = DateTime.Now.AddDays(-30);
            dtEnd.SelectedDate = DateTime.Now;

            if (this.AutoReportID <= 0)
            {
                System.Windows.MessageBox.Show("ERROR: Automated Report ID is not set!");
                this.Close();
            }
        }


        // Private Methods
        private void LoadReportData()
        {
            var svc = WCF.Create<IAutoReport>();

            if (dtStart.SelectedDate == null || dtEnd.SelectedDate == null) {
                System.Windows.MessageBox.Show("You must select a start and end date before showing the automated report run list.", "Missing Dates", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }

            // Replaces the whole dataset on every load. The selection handler and Save read run
            // and log rows from this copy.
            _data = svc.LoadAdminData(Cache.SessionToken, this.AutoReportID, dtStart.SelectedDate.Value, dtEnd.SelectedDate.Value);

            // The run list holds only log rows written by the listener or the resend process,
            // newest first.
            var dt = new DataView(_data.Rpt_ReportLog, "CreatedByProcess = 'DG35AutoReportListener' OR CreatedByProcess = 'AutoReportResend'", "ReportLogID DESC", DataViewRowState.CurrentRows);
            _logDataView = new DataView(_data.Rpt_ReportLog, "ReportLogID = -1", "ReportLogID", DataViewRowState.CurrentRows);

            DataSetHelper.SetDataSource((System.Windows.Data.CollectionViewSource)this.FindResource("cvsHistory"), dt);
            DataSetHelper.SetDataSource((System.Windows.Data.CollectionViewSource)this.FindResource("cvsLogData"), _logDataView);

            RunLog.SelectedItem = null;
        }


        // Form Events
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "Select a folder to save the reports from the selected query run:";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var svc = WCF.Create<IAutoReport>();
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                try
                {
                    foreach (DataRow dr in _logDataView.ToTable().Rows)
                    {
                        DateTime dt = (DateTime)dr["CreatedOn"];
                        // Pairs a log row with its query run by query ID and an end time within
                        // 300 ms either side. For example, a log created at 10:00:00.500 matches a
                        // run that ended after 10:00:00.200 and before 10:00:00.800.
                        var row = _data.Rpt_ReportQueryRun.Where(x => x.ReportQueryID == (long)dr["ReportQueryID"] && x.EndedOn > dt.AddMilliseconds(-300) && x.EndedOn < dt.AddMilliseconds(300)).FirstOrDefault();
                        long id = row == null ? -1 : row.ReportQueryRunID;
                        // Log rows with no matching run are skipped, so nothing is written for
                        // them.
                        if (id > 0) {
                            var data = svc.LoadQueryRunData(Cache.SessionToken, id);

                            var fs = new System.IO.MemoryStream(data.Rpt_ReportQueryRun[0].ReportOutput);
                            // An existing file with the report's name is deleted before the new
                            // output is written.
                            if (System.IO.File.Exists(dlg.SelectedPath + "\\" + row.ReportName))
                                System.IO.File.Delete(dlg.SelectedPath.TrimEnd('\\') + "\\" + row.ReportName);
                            Files.CreateFileFromStream(dlg.SelectedPath, row.ReportName, fs);
                        }
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void cmdResend_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            try
            {
                var svc = WCF.Create<IAutoReport>();

                // Only the first selected run is resent. The button is enabled only while a
                // selection exists.
                var row = ((DataRowView)grdReportHistory.SelectedItems[0]).Row;

                svc.ResendAutoReport(Cache.SessionToken, this.AutoReportID, (long)row["ReportLogID"]);

                // Reloading picks up the new log entry created by the resend and clears the
                // selection.
                LoadReportData();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void grdReportHistory_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (grdReportHistory.SelectedItems.Count > 0)
            {
                DataRow dr = ((DataRowView)grdReportHistory.SelectedItems[0]).Row;
                // Finds the next run, meaning the smallest listener or resend ReportLogID above
                // the selected one, to bound this run's log rows.
                var pr = _data.Rpt_ReportLog.Where(x => (x.CreatedByProcess == "DG35AutoReportListener" || x.CreatedByProcess == "AutoReportResend") && x.ReportLogID > (long)dr["ReportLogID"]).OrderBy(x => x.ReportLogID).FirstOrDefault();

                // Example: if the selected run is 100 and the next run is 105, the filter is
                // "ReportLogID >= 100 AND ReportLogID < 105". The newest run has no next run, so
                // its range stays open-ended.
                _logDataView.RowFilter = "ReportLogID >= " + dr["ReportLogID"].ToString();
                if (pr != null)
                    _logDataView.RowFilter += " AND ReportLogID < " + pr.ReportLogID.ToString();

                cmdSave.IsEnabled = true;
                cmdResend.IsEnabled = true;
            }
            else
            {
                _logDataView.RowFilter = "ReportLogID = -1";
                cmdSave.IsEnabled = false;
                cmdResend.IsEnabled = false;
            }
        }

        private void btnShowReports_Click(object sender, RoutedEventArgs e)
        {
            LoadReportData();
        }
    }
}
