/*
 * Drives one schedule document through create, open, save and close, keeping the loaded
 * ScheduleData in one field that every method reads. Create builds a blank row and Open loads a
 * row from the schedule service. Both end in LaunchViewer, which shows a ppScheduling part bound
 * to the first schedule row. Create and Open refuse to run while that field still holds schedule
 * rows, so one instance handles a single document. Save sends the whole dataset to the service and
 * merges back what it returns, and Close releases the service lock.
 */
using System;
using System.Data;
using System.Windows;

using BRIVOVEX.Core.Utility.MsgBox;


using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Scheduling.Validations;

using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.Scheduling.Admin
{
    public class SchedulingManager : ManagerBase, ISupportCreate, ISupportOpen, ISupportClose, ISupportSave, ISupportDelete, ISupportData<dsdSchedule>
    {
        #region Members
        /// <summary>
        /// Holds the schedule dataset, its validation dataset and the lock token; it is null until
        /// Create or Open runs, so one of them must come before Data, HasChanges or Close.
        /// </summary>
        private ScheduleData _scheduleData = null;

        public bool ShowViewerModal
        {
            get { return _showViewerModal; }
            set { _showViewerModal = value; }
        }
        #endregion Members

        #region Public Members

        public ValidationControl _validationControl = null;

        private ScheduleValidation _scheduleValidation = null;

        private bool _showViewerModal = false;

        public SchedulingManager() { }
        #endregion Public Members

        #region Private Methods
        public override void LaunchViewer()
        {
            this.Viewer = new PopupViewerLight(this);
            this.Viewer.VisibleChanged += Viewer_VisibleChanged;

            // Nothing is shown unless a schedule row is loaded, which covers Open when the user
            // declines the read-only copy and Data stays null.
            if (_scheduleData != null && _scheduleData.Data != null && _scheduleData.Data.NFY_Schedule.Count > 0)
            {
                ppScheduling pp = new ppScheduling();
                pp.DataContext = _scheduleData.Data.NFY_Schedule[0];
                pp.Manager = this;
                // Create leaves its row in the Added state while Open calls AcceptChanges, so this
                // flag tells a new schedule from a loaded one.
                pp.IsNewRow = (_scheduleData.Data.NFY_Schedule[0].RowState == DataRowState.Added);

                // The validation control and its dataset are made once per manager, and a later
                // launch keeps them.
                if (_validationControl == null)
                {
                    _validationControl = new ValidationControl();
                    _scheduleData.dsValidation = new dsdValidation();
                    _validationControl.SetValidationData(_scheduleData.dsValidation);
                }

                _scheduleValidation = new ScheduleValidation(_scheduleData);
                // Only loaded schedules are validated when the viewer opens; a blank new row is
                // not checked here.
                if ( ! pp.IsNewRow) _scheduleValidation.Validate();

                // ShowViewerModal picks between a blocking dialog and a modeless window.
                if (ShowViewerModal)
                    this.Viewer.ShowDialog(pp);
                else 
                    this.Viewer.Show(pp);
            }
        }

        private void Viewer_VisibleChanged(object sender, EventArgs e)
        {
            // The handler ignores hide notifications and removes itself the first time the viewer
            // reports being visible.
            if (!this.Viewer.IsViewerVisible)
                return;

            this.Viewer.VisibleChanged -= Viewer_VisibleChanged;
        }
        #endregion Private Methods


        #region ISupportCreate Interface

        public void Create()
        {
            // A manager that holds schedule rows refuses a second document; the dashboard avoids
            // this by making a new manager for each request.
            if (_scheduleData != null && _scheduleData.Data != null && _scheduleData.Data.NFY_Schedule.Rows.Count > 0)
                throw new System.ApplicationException("You must close the current document prior to creating a new one.");

            ReadOnly = false;

            _scheduleData = new ScheduleData();
            _scheduleData.LockToken = "";
            _scheduleData.Data = new dsdSchedule();
            _scheduleData.dsValidation = new dsdValidation();

            // The owner profile and user names come from the first user row of the cached session.
            dsdSchedule.NFY_ScheduleRow schedule_row = _scheduleData.Data.NFY_Schedule.AddNFY_ScheduleRow(1, DateTime.Now, DateTime.Now.AddYears(1), 1, new DateTime(1), new DateTime(1), new DateTime(1), 0, 1, 1, 0, "", "", true, DateTime.Now, Cache.GetSessionInfo().User[0].ProfileID, Cache.GetSessionInfo().User[0].Username, DateTime.Now, Cache.GetSessionInfo().User[0].Username, DateTime.Now, false, new DateTime(1), new DateTime(1), new DateTime(1), new DateTime(1), new DateTime(1));

            // After the row exists, these optional columns are set to DBNull so they start empty.
            schedule_row.SetExclusionDateEndNull();
            schedule_row.SetExclusionDateStartNull();
            schedule_row.SetExclusionTimeEndNull();
            schedule_row.SetExclusionTimeStartNull();
            schedule_row.SetEXD_RunWindowStartNull();
            schedule_row.SetEXM_DayOfMonthNull();
            schedule_row.SetEXM_OccurrenceNumNull();
            schedule_row.SetEXW_RunOnDaynameNull();
            schedule_row.SetFG_RunWindowEndNull();
            schedule_row.SetFG_RunWindowStartNull();
            schedule_row.SetNextRunTimeDateNull();
            schedule_row.SetRunOnOrAfterTimeNull();
            schedule_row.SetScheduleLifetimeEndNull();
            schedule_row.SetScheduleLifetimeStartNull();
            schedule_row.SetScheduleOccurrenceTargetIDNull();

            LaunchViewer();
        }
        #endregion ISupportCreate Interface

        #region ISupportOpen Interface

        public void Open(Boolean OpenForReadOnly, params object[] Args)
        {
            if (_scheduleData != null && _scheduleData.Data != null && _scheduleData.Data.NFY_Schedule.Rows.Count > 0)
                throw new System.ApplicationException("You must close the current document prior to creating a new one.");

            ReadOnly = OpenForReadOnly;

            // Only a long schedule ID is acted on, and the dashboard supplies one through
            // Convert.ToInt64. Arguments of any other type fall through both branches and nothing
            // happens.
            if (Args.Length > 0 && Args[0] is long)
            {
                IScheduleManagement wcf = WCF.Create<IScheduleManagement>();
                try
                {
                    _scheduleData = wcf.LoadSchedule(Cache.SessionToken, OpenForReadOnly, (long)Args[0]);
                    // A null Data from the service is taken to mean the record is locked. On Yes
                    // the schedule is reloaded read-only. On No, Data stays null and no viewer
                    // opens.
                    if (_scheduleData.Data == null)
                    {
                        var result = MsgBox.Show("The record requested is currently locked for editing. Do you wish to open a read-only copy?",
                            "Open as Read-Only",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            _scheduleData = wcf.LoadSchedule(Cache.SessionToken, true, (long)Args[0]);
                            _scheduleData.Data.AcceptChanges();
                            this.ReadOnly = true;
                        }
                    }
                    else
                    {
                        // AcceptChanges marks the loaded rows Unchanged, so HasChanges reports
                        // only the user's edits and LaunchViewer treats the row as an existing
                        // one.
                        _scheduleData.Data.AcceptChanges();
                    }
                }
                catch (Exception exception_la)
                {
                    MsgBox.Show("Error: " + exception_la.Message);
                    return;
                }

                LaunchViewer();
            }
            else if (Args.Length == 0)
            {
                MsgBox.Show("Called from menu, args.length = 0, TODO: show open dialog");    
            }
        }
        #endregion ISupportOpen Interface

        #region ISupportClose Interface

        public override bool Close()
        {
            // && binds tighter than ||, so the unlock call runs for any editable document, and for
            // a read-only one only when it holds a non-empty lock token.
            if (!ReadOnly || _scheduleData.LockToken != null && _scheduleData.LockToken.Length > 0)
            {
                WCF.Create<IScheduleManagement>().UnlockSchedule(Cache.SessionToken, _scheduleData);
            }
            return true;
        }
        #endregion ISupportClose Interface

        #region ISupportSave Interface

        public bool Save(Boolean IgnoreWarnings)
        {

            if (ReadOnly)
            {
                MsgBox.Show("This schedule is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            // The dataset includes all rows that have been changed or deleted so far for this
            // schedule section. Send the whole thing to the server for verification and saving.
           
            IScheduleManagement wcf = WCF.Create<IScheduleManagement>();
            ScheduleData SavedData = wcf.SaveSchedule(Cache.SessionToken, _scheduleData, false);

            // If the service returns validation results and the dialog does not clear them, the
            // save stops before anything is merged and the local changes stay pending.
            if (SavedData.dsValidation != null)
            {
                if (!ValidationDialog.CheckValidations(SavedData.dsValidation))
                    return false;
            }

            // Rows the service returned are merged into the local schedule table before the lock
            // token is taken from the reply.
            DataSetMerge.MergeTables(SavedData.Data.NFY_Schedule, _scheduleData.Data.NFY_Schedule, BRIVOVEX.Core.Utility.MergeType.MergeExclusive);

            _scheduleData.LockToken = SavedData.LockToken;
            // Clearing change tracking makes HasChanges return false until the next edit.
            _scheduleData.Data.AcceptChanges();

            string Msg = "The Schedule data has been saved.";

            MsgBox.Show(Msg, "Schedule Saved", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return true;
        }
        #endregion ISupportSave Interface

        #region ISupportDelete Interface

        /// <summary>
        /// Hides the base ReadOnly with a property of its own; code that holds a ManagerBase
        /// reference reads the base member instead.
        /// </summary>
        public new bool ReadOnly { get; set; }

        public new bool HasChanges()
        {
            // A read-only document always reports no changes.
            if (!this.ReadOnly)
                return _scheduleData.Data.HasChanges();
                
            return false;
        }

        public void Delete(params object[] Args)
        {
        }
        #endregion ISupportDelete Interface

        #region ISupportData<NFY_Schedule> Interface

        public dsdSchedule Data
        {
            get { return _scheduleData.Data; }
        }
        #endregion ISupportData<NFY_Schedule> Interface

        public void ShowPartByDataRow(DataRow Row, bool IsNewRow)
        {
            
        }
    }
}
