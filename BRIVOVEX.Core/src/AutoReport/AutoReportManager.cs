/*
 * Drives one automated-report edit screen: it loads, creates or copies a report payload through
 * the IAutoReport service, shows it in a popup viewer with a main part, and saves it back. The
 * payload carries the report data set, a validation data set and a lock token, and Close gives the
 * lock back when one is held. While the screen is open, ColumnChanged handlers on five report
 * tables send each edited column to a matching validator on Val and then show or minimize the
 * validation window. Those handlers are detached around Save's server round-trip and attached
 * again afterwards. Open and Copy refuse to run while a payload is already loaded, and a value
 * converter at the end colours report log rows by status and query ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Runtime.Serialization;

using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

using System.Windows.Input;
using System.Windows.Media;

using dsdLoggedMessage = BRIVOVEX.Core.AutoReport.dsdAutoReportAdmin.Rpt_ReportLogRow;

namespace BRIVOVEX.Core.AutoReport
{
    public class AutoReportManager : ManagerBase, ISupportClose, ISupportOpen,
                                     ISupportCreate, ISupportDelete,
                                     ISupportSave, ISupportData<dsdAutoReport>
    {
        /// <summary>
        /// Main part shown in the viewer, bound to the first Rpt_Report row of the payload; created
        /// anew on every LaunchViewer.
        /// </summary>
        ppAutoReport _rptPart;

        /// <summary>
        /// Payload currently being edited; null until Open, Create or Copy sets it, and Open and
        /// Copy use a non-null value to refuse a second report.
        /// </summary>
        AutoReportPayload _payload = null;
        /// <summary>
        /// Reference lookups, loaded once by the first LaunchViewer and refreshed in place by
        /// RefreshReferenceData, which needs it to be already loaded.
        /// </summary>
        dsdAutoReportReference _ref = null;

        #region variables to save current values, to tell if users updates something

        /// <summary>
        /// Last stored ActiveFrom and ActiveTo values, taken when the viewer opens and updated
        /// whenever the column handler cuts a date back to midnight; they decide whether an edit
        /// needs that cut.
        /// </summary>
        DateTime _savedActiveFrom;
        DateTime _savedActiveTo;

        /// <summary>
        /// Backing field for Val, created lazily on first use.
        /// </summary>
        AutoReportValidationClient _val;

        #endregion variables to save current values, to tell if users updates something

        #region constructor

        public AutoReportManager()
        {
        }

        #endregion constructor

        #region launch viewer

        /// <summary>
        /// Builds and shows the viewer for the payload already set by Open, Create or Copy, so it
        /// needs a non-null _payload whose Rpt_Report table has at least one row; row 0 is treated
        /// as the report.
        /// </summary>
        public override void LaunchViewer()
        {
            // Collects watermark words; joined with spaces, it gives "READ ONLY" for read-only
            // opens and an empty watermark otherwise.
            var s = new List<string>();

            //Load reference data set
            if (this._ref == null)
            {
                IAutoReport c = WCF.Create<IAutoReport>();
                this._ref = c.LoadReference(Cache.SessionToken);
            }

            // A fresh viewer is built on each launch and shown the payload's validation set before
            // the part exists.
            this.Viewer = new PopupViewerLight(this);
            Viewer.SetValidationData(this._payload.ValidationDataSet, true);

            this._rptPart = new ppAutoReport();
            this._rptPart.Manager = this;
            // An Added row state marks a report that has never been saved, which is how Create and
            // Copy both reach this point.
            this._rptPart.IsNewRow = this._payload.ReportDataSet.Rpt_Report[0].RowState == DataRowState.Added;
            this._rptPart.DataContext = this._payload.ReportDataSet.Rpt_Report[0];

            Viewer.Show(this._rptPart);
            // Hands the report data set to the viewer, which uses it to track changes for the main
            // window.
            Viewer.DirtyMainWindow(this._payload.ReportDataSet);

            if (this.ReadOnly) s.Add("READ ONLY");
            Viewer.SetWatermark(string.Join(" ", s.ToArray()), null);

            this.Viewer.ResizeMainWindow();

            // Only stored reports are checked again here; new and copied ones skip this and start
            // with the empty validation set they were built with.
            if (this._payload.ReportDataSet.Rpt_Report[0].RowState != DataRowState.Added)
            {
                // v3.5.0.0 [27/2/2014] - revalidate the data set
                dsdValidation vds = this.Val.Validate(this._payload.ReportDataSet, false);
                // v1.8.4 [21/07/2013] - Bind and set rowerror for validation issues, so if users saves without doing anything, 
                // saving will just check ValidationError, rather than just blinding taking DataSet.HasChanges() as necessary validation.

                if (this._payload.ValidationDataSet == null) this._payload.ValidationDataSet = new dsdValidation();
                // Merges the fresh results into the payload's validation set so that the window
                // and the row errors reflect them before any edit.
                DataSetMerge.MergeDataSet(vds, this._payload.ValidationDataSet);
            }

            // Handlers are attached only after loading and merging, so filling the data sets
            // raises no per-column validation.
            this.Bind_AllValidationEvents();
            if (this._payload.ValidationDataSet.Validation.Count > 0)
                this.Viewer.ShowValidationWindow();
            else
                Viewer.HideValidationWindow();

            // Records the dates as they stand now, so the first edit of either one is compared
            // against the stored value; a null date leaves the saved field as it was.
            dsdAutoReport.Rpt_ReportRow r = this._payload.ReportDataSet.Rpt_Report[0];

            if (!r.IsActiveFromNull()) this._savedActiveFrom = r.ActiveFrom;
            if (!r.IsActiveToNull()) this._savedActiveTo = r.ActiveTo;
        }

        #endregion launch viewer

        #region close / open / create / copy / delete / save, inherited hooks

        /// <summary>
        /// Detaches the validation handlers, then unlocks the report on the server when this screen
        /// holds a lock; it always returns true, so closing is never vetoed here.
        /// </summary>
        public override bool Close()
        {
            this.Unbind_AllValidationEvents();

            // Unlocks only a lock this screen holds. Nothing loaded and read-only opens are
            // skipped, and new or copied reports carry an empty token.
            if (!this.ReadOnly
                && this._payload != null
                && this._payload.LockToken != null
                && this._payload.LockToken.Length > 0)
            {
                // v3.0.0 - [8/10/2013] refnew #1084 - allow RO for all pages --------
                IAutoReport c = WCF.Create<IAutoReport>();
                c.Unlock(Cache.SessionToken, this._payload.LockToken);
            }

            return true;
        }

        /// <summary>
        /// Loads a stored report by the ID in Args[0] and shows it, either read-only or locked for
        /// editing. The direct (long) cast only succeeds when the argument is a boxed long, while
        /// the read-only reload below uses Convert.ToInt64.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            // Only one report per manager: a loaded payload blocks a second Open.
            if (this._payload != null)
            {
                MsgBox.Show("Cannot open the automated report since another automated report is currently open.",
                            "Open Automated Report Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (!(Args.Count() > 0))
            {
                MsgBox.Show("No Automation Report ID supplied - cannot open an automation report.", "Open Automation Report Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                IAutoReport c = WCF.Create<IAutoReport>();

                // ReadOnly is set before the load so the flag matches what was asked for even if
                // the server later reports a lock.
                this.ReadOnly = OpenForReadOnly;
                this._payload = c.Load(Cache.SessionToken, (long)Args[0], OpenForReadOnly);

                // The server answers an editable load of a report that is locked elsewhere with a
                // validation row named "Locked"; its description is shown to the user along with
                // the choice to view the report read-only.
                if (this._payload.ValidationDataSet.Validation.Count > 0)
                {
                    foreach (dsdValidation.ValidationRow vr in this._payload.ValidationDataSet.Validation)
                        if (vr.Name == "Locked")
                        {
                            if (MsgBox.Show(vr.Description + "\r\n\r\nDo you wish to open a read-only copy of the Automated Report?"
                                , "Open as Read-Only", MessageBoxButton.YesNo, MessageBoxImage.Question)
                                == MessageBoxResult.Yes)
                            {
                                this.ReadOnly = true;
                                // The report is loaded again with the read-only flag, replacing
                                // the first payload, and ReadOnly is set to true so Close does not
                                // try to unlock.
                                this._payload = c.Load(Cache.SessionToken, Convert.ToInt64(Args[0]), true);
                            }
                            else
                                return;
                        }
                }

                // Reached on every path that does not return early, including the read-only
                // reload.
                this.LaunchViewer();
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so the wait cursor
                // is always cleared.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Starts a new, unsaved report locally without calling the service, with no lock token and
        /// empty validation; unlike Open and Copy, it does not check whether a payload is already
        /// loaded.
        /// </summary>
        public void Create()
        {
            try
            {
                // Placeholder for two non-null date arguments the typed AddRpt_ReportRow requires.
                DateTime d = new DateTime(1753, 1, 1);

                Mouse.OverrideCursor = Cursors.Wait;

                this._payload = new AutoReportPayload()
                {
                    LockToken = "",

                    ReportDataSet = new dsdAutoReport(),

                    ValidationDataSet = new dsdValidation(),
                };

                // The typed AddRpt_ReportRow takes every column in table order, so argument
                // positions must follow the table's column layout; the new row's state is Added,
                // which LaunchViewer reads as a new report.
                dsdAutoReport.Rpt_ReportRow ReportRow =
                    this._payload.ReportDataSet.Rpt_Report.AddRpt_ReportRow(
                        Cache.GetOriginalProfileID(),
                        -1,
                        "",
                        "",
                        "",
                        "",
                        "",
                        "",
                        false,
                        d,
                        d,
                        false,
                        DateTime.Now,
                        DateTime.Now,
                        false,
                        "",
                        false,
                        "",
                        "",
                        DateTime.Now,
                        false);

                // After the row is added, these three dates are set back to null so they start
                // empty, and LaunchViewer therefore keeps no saved ActiveFrom or ActiveTo for it.
                ReportRow.SetActiveFromNull();
                ReportRow.SetActiveToNull();
                ReportRow.SetLastErrorReportedOnNull();

                this.ReadOnly = false;
                this.LaunchViewer();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Opens a new, unsaved report filled from an existing one, whose ID is passed in Args[0].
        /// </summary>
        public void Copy(params object[] Args)
        {
            if (this._payload != null)
            {
                MsgBox.Show("Cannot open the automated report since another automated report is currently open.",
                            "Open Automated Report Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (!(Args.Count() > 0))
            {
                MsgBox.Show("No Automation Report ID supplied - cannot open an automation report.", "Open Automation Report Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                IAutoReport c = WCF.Create<IAutoReport>();

                // The source is loaded read-only, so copying takes no lock on it, and the new
                // payload gets an empty token.
                AutoReportPayload p = c.Load(Cache.SessionToken, (long)Args[0], true);

                this.ReadOnly = false;
                this._payload = new AutoReportPayload()
                {
                    LockToken = "",

                    ReportDataSet = new dsdAutoReport(),

                    ValidationDataSet = new dsdValidation(),
                };
                // Every table of the source is copied and its rows are marked new, so the copy
                // keeps its queries, parameters and deliveries and is saved as a new report.
                DataSetMerge.MergeDataSet(p.ReportDataSet, this._payload.ReportDataSet);
                // After SetAdded, LaunchViewer sees an Added row, marks the part as new and skips
                // the revalidation done for stored reports.
                DataSetHelper.SetAdded(this._payload.ReportDataSet);
                 
                this.LaunchViewer();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Deletes a stored report on the server by the ID in Args[0]; it does not touch the loaded
        /// payload or the viewer.
        /// </summary>
        public void Delete(params object[] Args)
        {
            if (!(Args.Count() > 0))
            {
                MsgBox.Show("No Automation Report ID supplied - cannot delete an automation report.", "Delete Automation Report Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                IAutoReport c = WCF.Create<IAutoReport>();

                c.Delete(Cache.SessionToken, (long)Args[0]);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Sends the whole payload to the server and returns true only when the server reports no
        /// validation errors; on failure, local edits stay as they are.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Handlers are detached while the server's validation rows are merged in, so the
                // merge does not trigger per-column validation.
                this.Unbind_AllValidationEvents();

                IAutoReport h = WCF.Create<IAutoReport>();
              
                AutoReportPayload p = h.Save(Cache.SessionToken, this._payload, false);

                //save validation data
                DataSetMerge.MergeTables(
                    p.ValidationDataSet.Validation,
                    this._payload.ValidationDataSet.Validation,
                    MergeType.MergeExclusive);
                this.Bind_AllValidationEvents();

                // With errors, the merged validation rows become row errors on the report data,
                // the views refresh to show them, and the server's copy of the report is not
                // merged, so the user's edits stay in place.
                if (p.ValidationDataSet.HasValidationErrors())
                {
                    // v1.2.0 [21/3/2013]-----------
                    this._payload.ValidationDataSet.SetRowErrors(this._payload.ReportDataSet, true);
                    this.Viewer.RefreshAllPartViewSources();
                    // v1.2.0 [21/3/2013]-----------
                    this.Viewer.ShowValidationWindow();
                    return false;
                }

                // v1.8.4 [6/8/2013] - close validation window when no error
                Viewer.MinimizeValidationWindow();

                // Positions are saved before the server's report data is merged and restored after
                // it, so the views keep their place.
                this.Viewer.SaveViewSourcePositions();
                
                DataSetMerge.MergeDataSet(p.ReportDataSet, this._payload.ReportDataSet);
                this.Viewer.RestoreViewSourcePositions();

                // After a successful save, the server's lock token replaces the old one; a new or
                // copied report starts with an empty token, and Close only unlocks a non-empty
                // one.
                this._payload.LockToken = p.LockToken;

                return true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        #endregion close / open / create / copy / delete / save, inherited hooks

        #region member define properties

        #region ISupportOpen member

        /// <summary>
        /// Set by Open (and by the Locked prompt), cleared by Create and Copy; Close reads it to
        /// decide whether to unlock.
        /// </summary>
        public bool ReadOnly { get; set; }

        #endregion ISupportOpen member

        #region ISupportData inheritance

        /// <summary>
        /// Delegates to the report data set, so it needs a loaded payload.
        /// </summary>
        public bool HasChanges()
        {
            return (this._payload.ReportDataSet.HasChanges());
        }

        public dsdAutoReport Data
        {
            get { return this._payload.ReportDataSet; }
        }

        /// <summary>
        /// Null until the first LaunchViewer loads it.
        /// </summary>
        public dsdAutoReportReference ReferenceData
        {
            get { return this._ref; }
        }

        public AutoReportValidationClient Val
        {
            get
            {
                if (this._val == null) this._val = new AutoReportValidationClient();
                return (this._val);
            }
        }

        /// <summary>
        /// Reloads reference data from the service and merges only the output-type and schedule
        /// tables into the existing _ref, which must already be loaded by LaunchViewer.
        /// </summary>
        public void RefreshReferenceData()
        {
            //Load reference data set
            IAutoReport c = WCF.Create<IAutoReport>();
            dsdAutoReportReference RefData = c.LoadReference(Cache.SessionToken);

            //Refresh RefDataSource
            DataSetMerge.MergeTables(
                RefData.Rpt_ReportOutputType,
                this._ref.Rpt_ReportOutputType,
                MergeType.MergeExclusive);

            //Refresh RefDataSource
            DataSetMerge.MergeTables(
                RefData.Nfy_Schedule,
                this._ref.Nfy_Schedule,
                MergeType.MergeExclusive);
        }

        //
        //Summary:
        //    Utilize to launch parts used when the parent (in master-detail) is doing row-adding
        public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
        {
            // Only query and parameter rows have a part here; any other row type is ignored and
            // nothing is shown.
            if (Row is dsdAutoReport.Rpt_ReportQueryRow)
            {
                ccAutoReportQuery p = new ccAutoReportQuery();
                p.Manager = this;
                p.IsNewRow = IsNewRow;
                p.DataContext = Row;
                // Shown as an OK/Cancel part with no preset result.
                Viewer.ShowPart(p, MessageBoxButton.OKCancel, MessageBoxResult.None, false);
            }
            else if (Row is dsdAutoReport.Rpt_ReportParameterRow)
            {
                ccAutoReportParameter p = new ccAutoReportParameter();
                p.Manager = this;
                p.IsNewRow = IsNewRow;
                p.DataContext = Row;
                Viewer.ShowPart(p, MessageBoxButton.OKCancel, MessageBoxResult.None, false);
            }
        }

        #region validation

        /// <summary>
        /// Each call adds another subscription, so it must be paired with
        /// Unbind_AllValidationEvents; two Bind calls in a row would run every handler twice per
        /// edit.
        /// </summary>
        void Bind_AllValidationEvents()
        {
            this.Data.Rpt_Report.ColumnChanged += new DataColumnChangeEventHandler(Rpt_Report_ColumnChanged);
            this.Data.Rpt_ReportParameter.ColumnChanged += new DataColumnChangeEventHandler(Rpt_ReportParameter_ColumnChanged);
            this.Data.Rpt_ReportQuery.ColumnChanged += new DataColumnChangeEventHandler(Rpt_ReportQuery_ColumnChanged);
            this.Data.Rpt_ReportDeliveryEmail.ColumnChanged += new DataColumnChangeEventHandler(Rpt_ReportDeliveryEmail_ColumnChanged);
            this.Data.Rpt_ReportDeliveryFTP.ColumnChanged += new DataColumnChangeEventHandler(Rpt_ReportDeliveryFTP_ColumnChanged);
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates on the same target and method
        /// compare equal; the null guard lets Close run before anything is loaded.
        /// </summary>
        void Unbind_AllValidationEvents()
        {
            if (this._payload == null || this._payload.ReportDataSet == null)
                return;

            this._payload.ReportDataSet.Rpt_Report.ColumnChanged -= new DataColumnChangeEventHandler(Rpt_Report_ColumnChanged);
            this._payload.ReportDataSet.Rpt_ReportParameter.ColumnChanged -= new DataColumnChangeEventHandler(Rpt_ReportParameter_ColumnChanged);
            this._payload.ReportDataSet.Rpt_ReportQuery.ColumnChanged -= new DataColumnChangeEventHandler(Rpt_ReportQuery_ColumnChanged);
            this._payload.ReportDataSet.Rpt_ReportDeliveryEmail.ColumnChanged -= new DataColumnChangeEventHandler(Rpt_ReportDeliveryEmail_ColumnChanged);
            this._payload.ReportDataSet.Rpt_ReportDeliveryFTP.ColumnChanged -= new DataColumnChangeEventHandler(Rpt_ReportDeliveryFTP_ColumnChanged);
        }

        /// <summary>
        /// Sends each edited Rpt_Report column to its validator against the payload's validation
        /// set; columns without a case only refresh the validation window.
        /// </summary>
        void Rpt_Report_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            switch (e.Column.ColumnName)
            {
                case "ActiveFrom":
                    // Only a value whose day differs from the last stored one is cut back to
                    // midnight; a change within the same day is left as entered. For example, if
                    // the stored value is midnight of one day and the user picks the next day at
                    // 14:30, the value becomes midnight of that next day.
                    dsdAutoReport.Rpt_ReportRow rr = (dsdAutoReport.Rpt_ReportRow)e.Row;

                    // v1.2.0 [18/3/2013]-------
                    // users may clean time partially by clicking up and down arrow
                    if (!rr.IsActiveFromNull() && rr.ActiveFrom.Date != this._savedActiveFrom)
                    {
                        // Writing ActiveFrom inside its own ColumnChanged handler would raise the
                        // event again, so the handlers are detached around the write.
                        this.Unbind_AllValidationEvents();
                        
                        rr.ActiveFrom = rr.ActiveFrom.Date;
                        this._savedActiveFrom = rr.ActiveFrom;

                        this.Bind_AllValidationEvents();
                    }

                    // Validation runs on every ActiveFrom change, whether or not the time was cut.
                    this.Val.ValidateReport_ActiveFrom(rr, this._payload.ValidationDataSet);
                    break;

                case "ActiveTo":
                    // Same midnight cut as ActiveFrom, compared against the saved ActiveTo and
                    // done with the handlers detached for the same reason.
                    dsdAutoReport.Rpt_ReportRow rr2 = (dsdAutoReport.Rpt_ReportRow)e.Row;

                    // v1.2.0 [18/3/2013]-------
                    // users may clean time partially by clicking up and down arrow
                    if (!rr2.IsActiveToNull() && rr2.ActiveTo.Date != this._savedActiveTo)
                    {
                        this.Unbind_AllValidationEvents();
                        
                        rr2.ActiveTo = rr2.ActiveTo.Date;
                        this._savedActiveTo = rr2.ActiveTo;

                        this.Bind_AllValidationEvents();
                    }

                    this.Val.ValidateReport_ActiveTo(rr2, this._payload.ValidationDataSet);
                    break;

                case "Description":
                    this.Val.ValidateReport_Description((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ErrorEmailBody":
                    this.Val.ValidateReport_ErrorEmailBody((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ErrorEmailFrom":
                    this.Val.ValidateReport_ErrorEmailFrom((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ErrorEmailSubject":
                    this.Val.ValidateReport_ErrorEmailSubject((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ErrorEmailTo":
                    this.Val.ValidateReport_ErrorEmailTo((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "IsEnabled":
                    this.Val.ValidateReport_IsEnabled((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "IsOutputZipfile":
                    this.Val.ValidateReport_IsOutputZipfile((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "IsRunning":
                    this.Val.ValidateReport_IsRunning((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "LastCompletedOn":
                    this.Val.ValidateReport_LastCompletedOn((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "LastRunOn":
                    this.Val.ValidateReport_LastRunOn((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "Name":
                    this.Val.ValidateReport_Name((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ProfileID":
                    this.Val.ValidateReport_ProfileID((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ScheduleID":
                    this.Val.ValidateReport_ScheduleID((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ZipfileName":
                    this.Val.ValidateReport_ZipfileName((dsdAutoReport.Rpt_ReportRow)e.Row, this._payload.ValidationDataSet);
                    break;

                default:
                    break;
            }

            // Runs after every column change, including unlisted ones, so the window always
            // follows the current error state.
            this.ShowValidationWindow();
        }

        /// <summary>
        /// Sends parameter columns to their validators; other columns only refresh the window.
        /// </summary>
        void Rpt_ReportParameter_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            switch (e.Column.ColumnName)
            {
                case "IsPassedToQuery":
                    this.Val.ValidateReportParameter_IsPassedToQuery((dsdAutoReport.Rpt_ReportParameterRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ParameterName":
                    this.Val.ValidateReportParameter_ParameterName((dsdAutoReport.Rpt_ReportParameterRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ParameterValue":
                    this.Val.ValidateReportParameter_ParameterValue((dsdAutoReport.Rpt_ReportParameterRow)e.Row, this._payload.ValidationDataSet);
                    break;

                default:
                    break;
            }

            this.ShowValidationWindow();
        }

        /// <summary>
        /// Sends query columns to their validators; other columns only refresh the window.
        /// </summary>
        void Rpt_ReportQuery_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            switch (e.Column.ColumnName)
            {
                case "FilePrefix":
                    this.Val.ValidateReportQuery_FilePrefix((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "FileSuffix":
                    this.Val.ValidateReportQuery_FileSuffix((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "ReportOutputTypeKey":
                    this.Val.ValidateReportQuery_ReportOutputTypeKey((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;
                
                case "SheetCell":
                    this.Val.ValidateReportQuery_SheetCell((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "SheetName":
                    this.Val.ValidateReportQuery_SheetName((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "SQLQuery":
                    this.Val.ValidateReportQuery_SQLQuery((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "SQLQueryConnectString":
                    this.Val.ValidateReportQuery_SQLQueryConnectString((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "SQLQueryTimeoutSeconds":
                    this.Val.ValidateReportQuery_SQLQueryTimeoutSeconds((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "TemplateData":
                    this.Val.ValidateReportQuery_TemplateData((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "UseUniqueFilename":
                    this.Val.ValidateReportQuery_UseUniqueFilename((dsdAutoReport.Rpt_ReportQueryRow)e.Row, this._payload.ValidationDataSet);
                    break;

                default:
                    break;
            }

            this.ShowValidationWindow();
        }

        /// <summary>
        /// Sends email delivery columns to their validators; other columns only refresh the window.
        /// </summary>
        void Rpt_ReportDeliveryEmail_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            switch (e.Column.ColumnName)
            {
                case "AttachReport":
                    this.Val.ValidateReportDeliveryEmail_AttachReport((dsdAutoReport.Rpt_ReportDeliveryEmailRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "BCCAddress":
                    this.Val.ValidateReportDeliveryEmail_BCCAddress((dsdAutoReport.Rpt_ReportDeliveryEmailRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "Body":
                    this.Val.ValidateReportDeliveryEmail_Body((dsdAutoReport.Rpt_ReportDeliveryEmailRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "CCAddress":
                    this.Val.ValidateReportDeliveryEmail_CCAddress((dsdAutoReport.Rpt_ReportDeliveryEmailRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "FromAddress":
                    this.Val.ValidateReportDeliveryEmail_FromAddress((dsdAutoReport.Rpt_ReportDeliveryEmailRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "Subject":
                    this.Val.ValidateReportDeliveryEmail_Subject((dsdAutoReport.Rpt_ReportDeliveryEmailRow)e.Row, this._payload.ValidationDataSet);
                    break;
                    
                case "ToAddress":
                    this.Val.ValidateReportDeliveryEmail_ToAddress((dsdAutoReport.Rpt_ReportDeliveryEmailRow)e.Row, this._payload.ValidationDataSet);
                    break;

                default:
                    break;
            }

            this.ShowValidationWindow();
        }

        /// <summary>
        /// Sends FTP delivery columns to their validators; other columns only refresh the window.
        /// </summary>
        void Rpt_ReportDeliveryFTP_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            switch (e.Column.ColumnName)
            {
                case "Folder":
                    this.Val.ValidateReportDeliveryFTP_Folder((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "Host":
                    this.Val.ValidateReportDeliveryFTP_Host((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "OverwriteExistingFile":
                    this.Val.ValidateReportDeliveryFTP_OverwriteExistingFile((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "Password":
                    this.Val.ValidateReportDeliveryFTP_Password((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "Port":
                    this.Val.ValidateReportDeliveryFTP_Port((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;
                    
                case "TempSuffix":
                    this.Val.ValidateReportDeliveryFTP_TempSuffix((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "UsePassiveTransfer":
                    this.Val.ValidateReportDeliveryFTP_UsePassiveTransfer((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "Username":
                    this.Val.ValidateReportDeliveryFTP_Username((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                case "UseTempPutMethod":
                    this.Val.ValidateReportDeliveryFTP_UseTempPutMethod((dsdAutoReport.Rpt_ReportDeliveryFTPRow)e.Row, this._payload.ValidationDataSet);
                    break;

                default:
                    break;
            }

            this.ShowValidationWindow();
        }

        /// <summary>
        /// Shows the viewer's validation window while any validation error remains and minimizes it
        /// otherwise; it needs a loaded payload.
        /// </summary>
        private void ShowValidationWindow()
        {
            if (this._payload.ValidationDataSet.HasValidationErrors())
            {
                this.Viewer.ShowValidationWindow();
            }
            else
            {
                this.Viewer.MinimizeValidationWindow();
            }
        }
        #endregion validation

        #endregion ISupportData inheritance

        #endregion member define properties
    }

    /// <summary>
    /// Unit exchanged with the service by Load and Save, and built locally by Create and Copy.
    /// </summary>
    public class AutoReportPayload
    {
        [DataMember]
        public dsdAutoReport ReportDataSet = null;
        [DataMember]
        public dsdValidation ValidationDataSet = new dsdValidation();
        /// <summary>
        /// An empty token means no lock is held, and Close skips the unlock in that case.
        /// </summary>
        [DataMember]
        public string LockToken = "";
    }

    // v3.5.0.0 [23/4/2014] - highlight replisted or self created log row
    class AutoReportRowBackgroundConverter : IValueConverter
    {
        /// <summary>
        /// Returns a half-transparent brush (alpha 125 of 255) for a log row. The checks run in
        /// order: a status containing "ERROR" in any letter case gives red first, then
        /// ReportQueryID -2 gives blue, then -1 gives green. Anything else, including values that
        /// are not log rows, gives transparent.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is dsdLoggedMessage)
            {
                dsdLoggedMessage row = (dsdLoggedMessage)value;
                if (row.StatusText.ToUpper().Contains("ERROR")) return (new SolidColorBrush(Color.FromArgb(125, 255, 100, 100)));
                if (row.ReportQueryID == -2) return (new SolidColorBrush(Color.FromArgb(125, 100, 100, 255)));
                if (row.ReportQueryID == -1) return (new SolidColorBrush(Color.FromArgb(125, 100, 255, 100)));
            }
            return (new SolidColorBrush(Colors.Transparent));
        }

        /// <summary>
        /// The conversion is one-way, and any binding that writes back through this converter
        /// throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
