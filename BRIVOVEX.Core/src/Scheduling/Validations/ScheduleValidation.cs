/*
 * Validates the NFY_Schedule rows in a ScheduleData and records each problem in two places: a row
 * in dsValidation's Validation and ValidationRef tables, and the schedule row's column error. The
 * handler is hooked to NFY_Schedule.ColumnChanging, so every edit is checked before it is stored.
 * Validate replays the handler over all current values. Each check first clears earlier errors for
 * its columns, so running it again replaces old results instead of adding duplicates. Common rules
 * run first, then rules chosen by the row's ScheduleTypeID. Dispose unhooks the handler.
 */
using System;
using System.Data;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Scheduling.Validations
{
    public class ScheduleValidation : IDisposable
    {
        private ScheduleData _scheduleData;
        private bool _disposed;

        public ScheduleValidation(ScheduleData SchedData)
        {
            this._scheduleData = SchedData;
            // With a null Data nothing is hooked, and Validate would then throw when it reads
            // Data.NFY_Schedule.
            if (this._scheduleData.Data != null)
                this._scheduleData.Data.NFY_Schedule.ColumnChanging += ValidateNFY_ScheduleColumn;
        }

        public ScheduleData SchedData
        {
            get
            {
                return this._scheduleData;
            }
            set
            {
                this._scheduleData = value;
                // Assigning a new value hooks the handler to the new dataset's table, so its Data
                // must be non-null.
                this._scheduleData.Data.NFY_Schedule.ColumnChanging += ValidateNFY_ScheduleColumn;
            }
        }

        /// <summary>
        /// Each column's current value is fed to the handler as if it were the proposed value, so
        /// the same rules used on edits are checked against data already loaded. The same
        /// ScheduleData instance is returned, with dsValidation filled in.
        /// </summary>
        public ScheduleData Validate()
        {
            foreach (DataRow row in _scheduleData.Data.NFY_Schedule.Rows)
            {
                foreach (DataColumn col in _scheduleData.Data.NFY_Schedule.Columns)
                {
                    // ScheduleTypeID is skipped because its handler branch removes every error on
                    // the row, which would wipe out the results already gathered for the columns
                    // checked before it.
                    if (col.ColumnName != "ScheduleTypeID")
                        this.ValidateNFY_ScheduleColumn(null, new DataColumnChangeEventArgs(row, col, row[col]));
                }
            }
            return this._scheduleData;
        }

        #region Private Methods

        /// <summary>
        /// This runs during ColumnChanging, before the new value is stored. As a result
        /// e.ProposedValue holds the new value, while reading the row returns the old values of
        /// this and every other column.
        /// </summary>
        private void ValidateNFY_ScheduleColumn(object sender, DataColumnChangeEventArgs e)
        {
            switch (e.Column.ColumnName)
            {
                #region Global column validations NFY_Schedule table
                case "ScheduleID":
                    break;
                case "ScheduleName":
                    ClearSpecificColumnError(e.Row, e.Column.ColumnName);
                    // A DBNull value converts to an empty string, so a cleared name is flagged the
                    // same way as a blank one.
                    if (e.ProposedValue == null || e.ProposedValue.ToString().Length <= 0)
                    {
                        // Every recorded error follows the same three steps: add a Validation row
                        // with severity "E", a caption and a message; add a ValidationRef row
                        // pointing at the table, column, row index and a reference string built
                        // from the column name; then set the column error on the data row.
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Name", "The Schedule Name cannot be blank.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleDescription":
                    break;
                case "ScheduleTypeID":
                    // A change of schedule type removes every recorded error for this row,
                    // whatever its column, and then clears all of the row's column errors. After
                    // that, only checks run under the newly chosen type's rules are reported.
                    // RowOrdinal is matched as a quoted string taken from the row's current index
                    // in the table.
                    DataRow[] allErrorRows = _scheduleData.dsValidation.ValidationRef.Select("TableName='" + e.Row.Table.TableName + "' and RowOrdinal='" + e.Row.Table.Rows.IndexOf(e.Row).ToString() + "'");
                    for (int i = 0; i < allErrorRows.Length; i++)
                    {
                        DataRow CurrentErrorRow = allErrorRows[i];
                        dsdValidation.ValidationRefRow CurrentValidationRefRow = ((dsdValidation.ValidationRefRow)CurrentErrorRow);
                        dsdValidation.ValidationRow CurrentValidationRow = _scheduleData.dsValidation.Validation.FindByValidationID(CurrentValidationRefRow.ValidationID);
                        _scheduleData.dsValidation.ValidationRef.RemoveValidationRefRow(CurrentValidationRefRow);
                        _scheduleData.dsValidation.Validation.RemoveValidationRow(CurrentValidationRow);
                    }
                    foreach (DataColumn column in e.Row.Table.Columns)
                    {
                        e.Row.SetColumnError(column, null);
                    }
                    break;
                case "ProfileID":
                    break;
                case "ExecutionInterval":
                    ClearSpecificColumnError(e.Row, e.Column.ColumnName);
                    // The proposed value is unboxed straight to int, so it has to be a boxed int,
                    // and a DBNull or any other type throws InvalidCastException. For example, 0
                    // records an error and 1 records none.
                    if((int)e.ProposedValue < 1)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Execution Interval", "The Execution Interval must be greater than zero.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "IsActive":
                    break;
                case "IsDeleted":
                    break;
                case "CreatedBy":
                    break;
                case "CreatedOn":
                    break;
                case "ModifiedBy":
                    break;
                case "ModifiedOn":
                    break;
                #endregion
                default:
                    break;
            }
            // The type used for this dispatch is the value already stored on the row. When
            // ScheduleTypeID itself is the column changing, the rules for the old type are the
            // ones that run for that event. Types outside 1 to 4 get only the common checks above.
            switch (((dsdSchedule.NFY_ScheduleRow)e.Row).ScheduleTypeID)
            {
                case 1:     // Daily run at a specific time
                    this.ValidateByDailyRunAtSpecificTime(e);
                    break;
                case 2:     // Daily run every X days
                    this.ValidateByDailyRunEveryXDays(e);
                    break;
                case 3:     // Monthly run on specific day
                    this.ValidateByMonthlyRunOnSpecificDay(e);
                    break;
                case 4:     // Monthly run on occurrence of day
                    this.ValidateByMonthlyRunOnOccurrenceOf(e);
                    break;
            }
        }

        /// <summary>
        /// DataTable.Select returns an array, so removing the matching ValidationRef rows inside
        /// the loop does not disturb the iteration. Each ref row's linked Validation row is removed
        /// with it. Afterwards the column's error text on the data row is set to null.
        /// </summary>
        private void ClearSpecificColumnError(DataRow CurrentRow, string ColumnName)
        {
            foreach (DataRow CurrentErrorRow in _scheduleData.dsValidation.ValidationRef.Select("TableName='" + CurrentRow.Table.TableName + "' and ColumnName='" + ColumnName + "' and RowOrdinal='" + CurrentRow.Table.Rows.IndexOf(CurrentRow).ToString() + "'"))
            {
                dsdValidation.ValidationRefRow CurrentValidationRefRow = ((dsdValidation.ValidationRefRow)CurrentErrorRow);
                dsdValidation.ValidationRow CurrentValidationRow = _scheduleData.dsValidation.Validation.FindByValidationID(CurrentValidationRefRow.ValidationID);
                _scheduleData.dsValidation.ValidationRef.RemoveValidationRefRow(CurrentValidationRefRow);
                _scheduleData.dsValidation.Validation.RemoveValidationRow(CurrentValidationRow);
            }
            CurrentRow.SetColumnError(CurrentRow.Table.Columns[ColumnName], null);
        }

        #region Daily run at a specific time validation
        /// <summary>
        /// Checks that each start/end pair is in order: the run window and the exclusion times are
        /// compared by time of day only, while the exclusion dates and lifetime are compared as
        /// full DateTime values.
        /// </summary>
        private void ValidateByDailyRunAtSpecificTime(DataColumnChangeEventArgs e)
        {
            dsdSchedule.NFY_ScheduleRow ScheduleRow = ((dsdSchedule.NFY_ScheduleRow)e.Row);
            switch (e.Column.ColumnName)
            {
                case "FG_RunWindowStart":
                    // Changing either end of a pair can fix or break the pair, so the errors on
                    // both columns are cleared before the check. Any new error is recorded only on
                    // the column being changed.
                    ClearSpecificColumnError(e.Row, "FG_RunWindowStart");
                    ClearSpecificColumnError(e.Row, "FG_RunWindowEnd");
                    // A proposed value that is not a DateTime, such as DBNull when the field is
                    // cleared, skips the check and leaves both columns without errors. A start
                    // equal to the end counts as an error here.
                    if (!ScheduleRow.IsFG_RunWindowEndNull() && e.ProposedValue is DateTime && ScheduleRow.FG_RunWindowEnd.TimeOfDay <= ((DateTime)e.ProposedValue).TimeOfDay)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Start Time", "The Start Time must be earlier than the End Time.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "FG_RunWindowEnd":
                    ClearSpecificColumnError(e.Row, "FG_RunWindowStart");
                    ClearSpecificColumnError(e.Row, "FG_RunWindowEnd");
                    // From the end side, only a start strictly later than the proposed end fails.
                    // For example, start 09:00 and end 09:00 are flagged when the start is set but
                    // not when the end is set.
                    if (!ScheduleRow.IsFG_RunWindowStartNull() && e.ProposedValue is DateTime && ScheduleRow.FG_RunWindowStart.TimeOfDay > ((DateTime)e.ProposedValue).TimeOfDay)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "End Time", "The End Time must be Later than the Start Time.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ExclusionTimeStart":
                    ClearSpecificColumnError(e.Row, "ExclusionTimeStart");
                    ClearSpecificColumnError(e.Row, "ExclusionTimeEnd");
                    if (!ScheduleRow.IsExclusionTimeEndNull() && e.ProposedValue is DateTime && ScheduleRow.ExclusionTimeEnd.TimeOfDay <= ((DateTime)e.ProposedValue).TimeOfDay)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Exclusion Start Time", "The Exclusion Start Time must be earlier than the Exclusion End Time.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ExclusionTimeEnd":
                    ClearSpecificColumnError(e.Row, "ExclusionTimeStart");
                    ClearSpecificColumnError(e.Row, "ExclusionTimeEnd");
                    if (!ScheduleRow.IsExclusionTimeStartNull() && e.ProposedValue is DateTime && ScheduleRow.ExclusionTimeStart.TimeOfDay > ((DateTime)e.ProposedValue).TimeOfDay)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Exclusion End Time", "The Exclusion End Time must be later than the Exclusion Start Time.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ExclusionDateStart":
                    ClearSpecificColumnError(e.Row, "ExclusionDateStart");
                    ClearSpecificColumnError(e.Row, "ExclusionDateEnd");
                    // Here the full date and time are compared, not only the time of day.
                    if (!ScheduleRow.IsExclusionDateEndNull() && e.ProposedValue is DateTime && ScheduleRow.ExclusionDateEnd <= (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Exclusion Start Date", "The Exclusion Start Date must be earlier than the Exclusion End Date.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ExclusionDateEnd":
                    ClearSpecificColumnError(e.Row, "ExclusionDateStart");
                    ClearSpecificColumnError(e.Row, "ExclusionDateEnd");
                    if (!ScheduleRow.IsExclusionDateStartNull() && e.ProposedValue is DateTime && ScheduleRow.ExclusionDateStart > (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Exclusion End Date", "The Exclusion End Date must be later than the Exclusion Start Date.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleLifetimeStart":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    // Every schedule type repeats this lifetime check: the start must come before
                    // the end, and an equal start is flagged from the start side only.
                    if (!ScheduleRow.IsScheduleLifetimeEndNull() && e.ProposedValue is DateTime && ScheduleRow.ScheduleLifetimeEnd <= (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime Start", "The Schedule Lifetime Start must be earlier than the Schedule Lifetime End.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleLifetimeEnd":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    if (!ScheduleRow.IsScheduleLifetimeStartNull() && e.ProposedValue is DateTime && ScheduleRow.ScheduleLifetimeStart > (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime End", "The Schedule Lifetime End must be later than the Schedule Lifetime Start.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "NextRunTimeDate":
                    break;
                case "RunOnOrAfterTime":
                    break;
                case "EXW_RunOnDayname":
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Daily run every X days validation
        /// <summary>
        /// Only the lifetime pair is checked for this type. EXD_RunWindowStart, which the
        /// every-X-days processor uses as its daily start time, has no rule.
        /// </summary>
        private void ValidateByDailyRunEveryXDays(DataColumnChangeEventArgs e)
        {
            dsdSchedule.NFY_ScheduleRow ScheduleRow = ((dsdSchedule.NFY_ScheduleRow)e.Row);
            switch (e.Column.ColumnName)
            {
                case "EXD_RunWindowStart":
                    break;
                case "ScheduleLifetimeStart":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    // This test treats an empty string form as "no value", so a DBNull proposal
                    // skips the check. Any non-empty value that is not a DateTime makes the cast
                    // throw instead of being skipped as in the other types.
                    if (!ScheduleRow.IsScheduleLifetimeEndNull() && e.ProposedValue.ToString().Length > 0 && ScheduleRow.ScheduleLifetimeEnd <= (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime Start", "The Schedule Lifetime Start must be earlier than the Schedule Lifetime End.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleLifetimeEnd":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    if (!ScheduleRow.IsScheduleLifetimeStartNull() && e.ProposedValue.ToString().Length > 0 && ScheduleRow.ScheduleLifetimeStart > (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime End", "The Schedule Lifetime End must be later than the Schedule Lifetime Start.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "NextRunTimeDate":
                    break;
                case "RunOnOrAfterTime":
                    break;
                case "EXW_RunOnDayname":
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Monthly run on specific day validation
        /// <summary>
        /// The day is only required to be at least 1. Values above a month's length pass, and the
        /// monthly processor caps them to the month's last day.
        /// </summary>
        private void ValidateByMonthlyRunOnSpecificDay(DataColumnChangeEventArgs e)
        {
            dsdSchedule.NFY_ScheduleRow ScheduleRow = ((dsdSchedule.NFY_ScheduleRow)e.Row);
            switch (e.Column.ColumnName)
            {
                case "EXM_DayOfMonth":
                    ClearSpecificColumnError(e.Row, "EXM_DayOfMonth");
                    int i;
                    // Text that does not parse as an int, including the empty string form of
                    // DBNull, records no error. Only a parsed value below 1 is flagged, so 0 fails
                    // and 1 passes.
                    if (int.TryParse(e.ProposedValue.ToString(), out i) && i < 1)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Day of the Month", "The specified day of the month must be greater than zero.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleLifetimeStart":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    if (!ScheduleRow.IsScheduleLifetimeEndNull() && e.ProposedValue is DateTime && ScheduleRow.ScheduleLifetimeEnd <= (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime Start", "The Schedule Lifetime Start must be earlier than the Schedule Lifetime End.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleLifetimeEnd":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    if (!ScheduleRow.IsScheduleLifetimeStartNull() && e.ProposedValue is DateTime && ScheduleRow.ScheduleLifetimeStart > (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime End", "The Schedule Lifetime End must be later than the Schedule Lifetime Start.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "NextRunTimeDate":
                    break;
                case "RunOnOrAfterTime":
                    break;
                case "EXW_RunOnDayname":
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Monthly run on occurrence of validation
        /// <summary>
        /// Applies the lower bound of 1 to the occurrence number and checks the lifetime pair.
        /// ScheduleOccurrenceTargetID has no rule.
        /// </summary>
        private void ValidateByMonthlyRunOnOccurrenceOf(DataColumnChangeEventArgs e)
        {
            dsdSchedule.NFY_ScheduleRow ScheduleRow = ((dsdSchedule.NFY_ScheduleRow)e.Row);
            switch (e.Column.ColumnName)
            {
                case "EXM_OccurrenceNum":
                    ClearSpecificColumnError(e.Row, "EXM_OccurrenceNum");
                    int i;
                    // As with the day of month, unparseable input is not flagged and only a parsed
                    // value below 1 records an error.
                    if (int.TryParse(e.ProposedValue.ToString(), out i) && i < 1)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Occurrence Number", "The Occurrence Number must be greater than zero.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleOccurrenceTargetID":
                    break;
                case "ScheduleLifetimeStart":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    if (!ScheduleRow.IsScheduleLifetimeEndNull() && e.ProposedValue is DateTime && ScheduleRow.ScheduleLifetimeEnd <= (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime Start", "The Schedule Lifetime Start must be earlier than the Schedule Lifetime End.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "ScheduleLifetimeEnd":
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeStart");
                    ClearSpecificColumnError(e.Row, "ScheduleLifetimeEnd");
                    if (!ScheduleRow.IsScheduleLifetimeStartNull() && e.ProposedValue is DateTime && ScheduleRow.ScheduleLifetimeStart > (DateTime)e.ProposedValue)
                    {
                        dsdValidation.ValidationRow errorRow = _scheduleData.dsValidation.Validation.AddValidationRow("E", "Schedule Lifetime End", "The Schedule Lifetime End must be later than the Schedule Lifetime Start.");
                        _scheduleData.dsValidation.ValidationRef.AddValidationRefRow(errorRow, e.Row.Table.TableName, e.Column.ColumnName, e.Row.Table.Rows.IndexOf(e.Row), "NFY_" + e.Column.ColumnName + "_xxx");
                        e.Row.SetColumnError(e.Column.ColumnName, errorRow.Description);
                    }
                    break;
                case "NextRunTimeDate":
                    break;
                case "RunOnOrAfterTime":
                    break;
                case "EXW_RunOnDayname":
                    break;
                default:
                    break;
            }
        }
        #endregion
        
        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// The finalizer calls Dispose(false), which only marks the object as disposed and never
        /// touches the dataset.
        /// </summary>
        ~ScheduleValidation()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls harmless. Unhooking from the table stops the
        /// dataset from calling this object on later edits. Only the handler on the currently held
        /// ScheduleData's table is removed.
        /// </summary>
        private void Dispose(bool Disposing)
        {
            if (!_disposed)
            {
                if (Disposing)
                {
                    if (_scheduleData.Data != null)
                        _scheduleData.Data.NFY_Schedule.ColumnChanging -= ValidateNFY_ScheduleColumn;
                }
                _disposed = true;
            }
        }
        #endregion
    }
}
