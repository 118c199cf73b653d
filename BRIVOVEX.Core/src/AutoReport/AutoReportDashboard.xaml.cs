/*
 * Lists automated reports in a grid and offers create, open, copy, delete, history, rerun and
 * save-output actions through ribbon buttons and hotkeys. Button clicks and hotkeys both route to
 * the same private action methods. Create, open and copy are handed to DispatchLauncher.Launch,
 * while delete, history and rerun are called directly. Every action except create reads
 * grid.GetSelectedRows() and does nothing when no row is selected. The administration group is
 * enabled only while at least one row is selected.
 */
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// Interaction logic for AutoReportDashboard.xaml
    /// </summary>
    public partial class AutoReportDashboard : UserControl, IDashboard
    {
        /// <summary>
        /// Holds the ribbon once it has been taken out of grd; it stays null until GetHeaderContent
        /// first runs.
        /// </summary>
        private System.Windows.FrameworkElement _header = null;
        private HotkeyCommands _hotkey = new HotkeyCommands();

        public HotkeyCommands HotKeys
        {
            get { return _hotkey; }
        }

        public AutoReportDashboard()
        {
            InitializeComponent();
            // Each hotkey handler calls the same action as its matching button, so an action
            // behaves the same whichever way it is triggered.
            _hotkey.NewHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyNew_Execute);
            _hotkey.OpenHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyOpen_Execute);
            _hotkey.CopyHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyCopy_Execute);
            _hotkey.DeleteHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyDelete_Execute);
            // The chained assignment gives the hotkey flag and the button's enabled state the same
            // value.
            cmdNew.IsEnabled = _hotkey.EnableNewHotkey = true;
            cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = true;
            cmdCopy.IsEnabled = _hotkey.EnableCopyHotkey = true;
            cmdDelete.IsEnabled = _hotkey.EnableDeleteHotkey = true;
            // This sets the starting state of the administration group; grid_SelectedRowsChanged
            // keeps it current afterward.
            grpAdministration.IsEnabled = grid.GetSelectedRows().Count() > 0;
            this.Loaded += new RoutedEventHandler(AutoReportDashboard_Loaded);
        }

        private void AutoReportDashboard_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself after the first load, so it runs only once. Removing it
            // through a new delegate works because delegates compare equal by target and method.
            this.Loaded -= new RoutedEventHandler(AutoReportDashboard_Loaded);
        }

        public FrameworkElement GetHeaderContent()
        {
            // A WPF element can have only one parent, so the ribbon is removed from grd before it
            // is handed out as header content. The null check makes later calls return the same
            // element without removing it again.
            if (_header == null)
            {
                _header = ribbonView;
                grd.Children.Remove(ribbonView);
            }
            return _header;
        }

        public FrameworkElement GetContent()
        {
            // This makes sure the ribbon is detached before the control itself is placed, even if
            // the host never asked for the header.
            GetHeaderContent();
            return this;
        }

        public int DisplayOrder
        {
            get { return int.MaxValue; }
        }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(new FrameworkElement[] { parent });
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }

        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(CreateAutoReport), true);
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(OpenAutoReport), true);
        }

        private void cmdCopy_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(CopyAutoReport), true);
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteAutoReport();
        }

        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            DispatchLauncher.Launch(new Action(OpenAutoReport), true);
        }

        private void cmdHistory_Click(object sender, RoutedEventArgs e)
        {
            ShowAutoReportHistory();
        }

        private void cmdRerun_Click(object sender, RoutedEventArgs e)
        {
            RunAutoReport();
        }

        private void HotkeyNew_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(CreateAutoReport), true);
        }

        private void HotkeyOpen_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(OpenAutoReport), true);
        }

        private void HotkeyCopy_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(CopyAutoReport), true);
        }

        private void HotkeyDelete_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteAutoReport();
        }

        private void HotkeyHistory_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            ShowAutoReportHistory();
        }

        private void HotkeyRerun_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            RunAutoReport();
        }

        private void CreateAutoReport()
        {
            try
            {
                // The wait cursor is set inside the try, so the finally block restores it even if
                // Create throws.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                AutoReportManager autoReportManager = new AutoReportManager();
                autoReportManager.Create();
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void OpenAutoReport()
        {
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                DataRow[] rows = grid.GetSelectedRows();
                // Returning here still runs the finally block, so the cursor is reset.
                if (rows.Length == 0) return;
                // Each selected row is opened separately with its own manager, so selecting three
                // rows opens three reports.
                foreach (DataRow row in rows)
                {
                    AutoReportManager autoReportManager = new AutoReportManager();
                    autoReportManager.Open(false, new object[] { row["Rpt_Report_ReportID"] });
                }
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void CopyAutoReport()
        {
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                DataRow[] rows = grid.GetSelectedRows();
                if (rows.Length == 0) return;
                foreach (DataRow row in rows)
                {
                    AutoReportManager autoReportManager = new AutoReportManager();
                    // Each selected row is copied with its own manager, in selection order.
                    autoReportManager.Copy(new object[] { row["Rpt_Report_ReportID"] });
                }
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void DeleteAutoReport()
        {
            try
            {
                DataRow[] rows = grid.GetSelectedRows();
                if (rows.Length == 0) return;
                // The confirmation comes before the wait cursor is set, so the dialog shows a
                // normal cursor, and declining leaves every report untouched.
                if (MsgBox.Show("Are you sure you wish to delete the selected automated reports?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.No) return;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                foreach (DataRow row in rows)
                {
                    AutoReportManager autoReportManager = new AutoReportManager();
                    autoReportManager.Delete(new object[] { row["Rpt_Report_ReportID"] });
                }
                // The grid is refreshed once, after all deletes. If a Delete throws, the remaining
                // rows are skipped and no refresh happens, but the cursor is still reset.
                grid.RefreshGrid(false);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void ShowAutoReportHistory()
        {
            // The popup is built before the selection check, so it is created even when nothing is
            // selected, but it is shown only when a row exists.
            ppAutoReportHistory popup = new ppAutoReportHistory();
            DataRow[] rows = grid.GetSelectedRows();
            if (rows.Length == 0) return;
            // Only the first selected row is used, and any other selected rows are ignored.
            popup.AutoReportID = Convert.ToInt64(rows[0]["Rpt_Report_ReportID"]);
            popup.ShowDialog();
        }

        private void RunAutoReport()
        {
            IAutoReport call = WCF.Create<IAutoReport>();
            DataRow[] rows = grid.GetSelectedRows();
            if (rows.Length == 0) return;
            // As with history, only the first selected report is sent. The confirmation is shown
            // after the service call returns.
            call.RunAutoReport(Cache.SessionToken, Convert.ToInt64(rows[0]["Rpt_Report_ReportID"]));
            MsgBox.Show("The report has been queued and should be run shortly.", "Auto Report Queued", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            DataRow[] rows = grid.GetSelectedRows();
            if (rows.Length == 0) return;
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "Select a folder to save the reports from the selected query run:";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    IAutoReport call = WCF.Create<IAutoReport>();
                    // Admin data for the first selected report is loaded for the window from one
                    // day ago up to now.
                    dsdAutoReportAdmin autoReportAdmin = call.LoadAdminData(Cache.SessionToken, Convert.ToInt64(rows[0]["Rpt_Report_ReportID"]), DateTime.Now.AddDays(-1), DateTime.Now);
                    // The view keeps only log rows from that process and sorts them newest first,
                    // so row 0 holds the highest matching ReportLogID.
                    DataView reportLog = new DataView(autoReportAdmin.Rpt_ReportLog, "CreatedByProcess = 'DG35AutoReportListener'", "ReportLogID DESC", DataViewRowState.CurrentRows);
                    // If the window holds no such entry, nothing is saved, and the finally block
                    // still resets the cursor.
                    if (reportLog.Count == 0) return;
                    // Assigning RowFilter replaces the CreatedByProcess filter. The loop then sees
                    // every log row, from any process, whose ID is at least that of the newest
                    // listener entry. For example, if the newest listener entry is 512 and another
                    // process logged 515, both 512 and 515 are processed.
                    reportLog.RowFilter = "ReportLogID >= " + reportLog.ToTable().Rows[0]["ReportLogID"].ToString();
                    foreach (DataRow reportLogRow in reportLog.ToTable().Rows)
                    {
                        DateTime dateCreated = (DateTime)reportLogRow["CreatedOn"];
                        // The query run must share the log's ReportQueryID and end strictly within
                        // 300 ms either side of the log's CreatedOn. For example, a log at
                        // 10:00:00.500 matches EndedOn between 10:00:00.200 and 10:00:00.800. The
                        // first such run is taken.
                        dsdAutoReportAdmin.Rpt_ReportQueryRunRow queryRunRow = autoReportAdmin.Rpt_ReportQueryRun.Where(x => x.ReportQueryID == (long)reportLogRow["ReportQueryID"] && x.EndedOn > dateCreated.AddMilliseconds(-300) && x.EndedOn < dateCreated.AddMilliseconds(300)).FirstOrDefault();
                        // When no run matches, the ID becomes -1, so the check below skips that
                        // log row.
                        long reportQueryRunID = queryRunRow == null ? -1 : queryRunRow.ReportQueryRunID;
                        if (reportQueryRunID > 0)
                        {
                            dsdAutoReportQueryRun autoReportQueryRun = call.LoadQueryRunData(Cache.SessionToken, reportQueryRunID);
                            // The output bytes of the loaded run are wrapped in a stream for
                            // Files.CreateFileFromStream.
                            MemoryStream ms = new MemoryStream(autoReportQueryRun.Rpt_ReportQueryRun[0].ReportOutput);
                            // A file with the same report name already in the chosen folder is
                            // deleted first, so the new output takes its place.
                            if (File.Exists(dlg.SelectedPath + "\\" + queryRunRow.ReportName))
                                File.Delete(dlg.SelectedPath.TrimEnd('\\') + "\\" + queryRunRow.ReportName);
                            BRIVOVEX.Core.Utility.Files.CreateFileFromStream(dlg.SelectedPath, queryRunRow.ReportName, ms);
                        }
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void grid_SelectedRowsChanged(object sender, EventArgs e)
        {
            // This is re-evaluated on every selection change, so the administration buttons follow
            // the current selection.
            grpAdministration.IsEnabled = grid.GetSelectedRows().Count() > 0;
        }
    }
}
