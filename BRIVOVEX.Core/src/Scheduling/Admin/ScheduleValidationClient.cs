/*
 * Checks every schedule row in a schedule dataset against required-field and ordering rules. Each
 * failure is recorded twice: as an entry in a new validation dataset and as a column error on the
 * row itself. Validate clears the dataset's existing errors, then runs three rule groups on each
 * row in turn, while a counter lets a caller read how many rows have been processed so far. Each
 * public rule method first clears its own columns' errors and entries, so it can also be called
 * alone to recheck one area of a row without leaving stale messages.
 */
using System;
using System.Linq;

namespace BRIVOVEX.Core.Scheduling.Admin
{
    public class ScheduleValidationClient
    {
        #region Data Elements
        DataManager.ValidationType _validationLevel;
        /// <summary>
        /// Rows handled by the most recent Validate call; it is reset to zero when the call starts
        /// and raised after each row, deleted rows included.
        /// </summary>
        int _validationCount = 0;
        #endregion

        #region Data Structures
        public DataManager.ValidationType ValidationLevel
        {
            get { return _validationLevel; }
            set {_validationLevel = value;}
        }
        #endregion

        #region Public Interface
        /// <summary>
        /// Returns the running row count from the current or last Validate call, so a caller that
        /// knows the row total can show progress, such as 3 of 12 rows checked.
        /// </summary>
        public int ValidationProgress()
        {
            return _validationCount;
        }
        /// <summary>
        /// Each call builds a fresh validation result, so entries from earlier runs are never
        /// carried over. The result holds only failures, and a dataset with no schedule rows gives
        /// an empty result with the counter at zero.
        /// </summary>
        public DataManager.dsdValidation Validate(dsdSchedule data, bool isServer)
        {
            _validationCount = 0;

			// Clearing every row's errors first stops column errors from an earlier run from
			// surviving when the rule that set them now passes.
			Utility.DataSetHelper.ClearAllDataSetErrors(data);
            DataManager.dsdValidation validation = new DataManager.dsdValidation();
            foreach (dsdSchedule.NFY_ScheduleRow item in data.NFY_Schedule)
            {
                ValidateSchedule(item, validation, isServer);
                // The counter moves after ValidateSchedule returns, even for deleted rows it
                // skipped, so it matches the number of rows enumerated.
                _validationCount++;
            }
            return validation;
        }

		/// <summary>
		/// Runs the name, lifetime and recurrence checks in that order. Each group reports on its
		/// own, so one row can collect failures from all three and no failure stops the later
		/// groups.
		/// </summary>
		private void ValidateSchedule(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData, bool isServer)
		{
			// Deleted rows are skipped, because reading the current values of a deleted DataRow
			// throws.
			if (scheduleRow.RowState == System.Data.DataRowState.Deleted) return;
			// The boolean results are ignored here; the outcome lives in validationData and in the
			// row's column errors.
			ValidateSchedule_ScheduleName(scheduleRow, validationData);
            ValidateSchedule_ActiveDates(scheduleRow, validationData);
            ValidateSchedule_RecurrencePattern(scheduleRow, validationData);
		}

        public bool ValidateSchedule_ScheduleName(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            scheduleRow.SetColumnError("ScheduleName", null);
            validationData.ClearValidation(scheduleRow, "ScheduleName");

            // Only an exactly empty name fails, so a name made only of spaces passes this check.
            if (scheduleRow.ScheduleName == "")
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Schedule Name is Required", "The Schedule Name cannot be blank.", scheduleRow, "ScheduleName");
                scheduleRow.SetColumnError("ScheduleName", "Schedule Name is Required");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each missing date is reported on its own column, so both can fail at once. The order
        /// test is guarded by passed, so it reads the two date values only when neither is null.
        /// </summary>
        public bool ValidateSchedule_ActiveDates(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            scheduleRow.SetColumnError("ScheduleLifetimeStart", null);
            validationData.ClearValidation(scheduleRow, "ScheduleLifetimeStart");

            scheduleRow.SetColumnError("ScheduleLifetimeEnd", null);
            validationData.ClearValidation(scheduleRow, "ScheduleLifetimeEnd");

            bool passed = true;
            if (scheduleRow.IsScheduleLifetimeStartNull())
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Schedule Schedule Start Date is Required", "The Schedule Start Date cannot be blank.", scheduleRow, "ScheduleLifetimeStart");
                scheduleRow.SetColumnError("ScheduleLifetimeStart", "Schedule Start Date is Required");
                passed = false;
            }
            if (scheduleRow.IsScheduleLifetimeEndNull())
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Schedule End Date is Required", "The Schedule End Date cannot be blank.", scheduleRow, "ScheduleLifetimeEnd");
                scheduleRow.SetColumnError("ScheduleLifetimeEnd", "Schedule End Date is Required");
                passed = false;
            }
            if (passed)
            {
                // Only a start strictly later than the end fails, and that failure goes on the
                // start column alone. A lifetime that starts and ends on the same day passes.
                if (scheduleRow.ScheduleLifetimeStart > scheduleRow.ScheduleLifetimeEnd)
                {
                    validationData.AddValidation(DataManager.ValidationType.Error, "Schedule Start Date is Invalid", "The Schedule Start Date must be earlier than the Schedule End Date.", scheduleRow, "ScheduleLifetimeStart");
                    scheduleRow.SetColumnError("ScheduleLifetimeStart", "Schedule Start Date is Invalid");
                    passed = false;
                }
            }
            return passed;
        }


        /// <summary>
        /// Clears errors for the columns of all five recurrence types, not just the current one.
        /// After a row's type is switched, no message from the old type's fields remains.
        /// </summary>
        public bool ValidateSchedule_RecurrencePattern(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            // Time Interval
            scheduleRow.SetColumnError("FG_RunWindowStart", null);
            validationData.ClearValidation(scheduleRow, "FG_RunWindowStart");
            scheduleRow.SetColumnError("FG_RunWindowEnd", null);
            validationData.ClearValidation(scheduleRow, "FG_RunWindowEnd");

            // Daily
            scheduleRow.SetColumnError("EXD_RunWindowStart", null);
            validationData.ClearValidation(scheduleRow, "EXD_RunWindowStart");

            // Weekly
            scheduleRow.SetColumnError("RunOnOrAfterTime", null);
            validationData.ClearValidation(scheduleRow, "RunOnOrAfterTime");

            // Month On Day
            scheduleRow.SetColumnError("EXM_DayOfMonth", null);
            validationData.ClearValidation(scheduleRow, "EXM_DayOfMonth");
            scheduleRow.SetColumnError("ExecutionInterval", null);
            validationData.ClearValidation(scheduleRow, "ExecutionInterval");

            // Month On Occurrance
            scheduleRow.SetColumnError("EXM_OccurrenceNum", null);
            validationData.ClearValidation(scheduleRow, "EXM_OccurrenceNum");
            scheduleRow.SetColumnError("ScheduleOccurrenceTargetID", null);
            validationData.ClearValidation(scheduleRow, "ScheduleOccurrenceTargetID");

            // Dispatches on ScheduleTypeID to the one rule set for that type. Those methods only
            // add failures and rely on the clearing above.
            switch (scheduleRow.ScheduleTypeID)
            {
                case (long)DataManager.ScheduleType.TimeInterval: return ValidateSchedule_TimeInterval(scheduleRow, validationData);
                case (long)DataManager.ScheduleType.Daily: return ValidateSchedule_Daily(scheduleRow, validationData);
                case (long)DataManager.ScheduleType.Weekly: return ValidateSchedule_Weekly(scheduleRow, validationData);
                case (long)DataManager.ScheduleType.MonthOnDate: return ValidateSchedule_MonthOnDay(scheduleRow, validationData);
                case (long)DataManager.ScheduleType.MonthOnOccurrence: return ValidateSchedule_MonthOnOccurance(scheduleRow, validationData);
            }
            // A type ID that matches none of the five cases passes with no checks.
            return true;
        }

        /// <summary>
        /// Has the same shape as the lifetime check: each missing window end is flagged, and the
        /// order is tested only when both exist. A window of 09:00 to 09:00 passes, while 17:00 to
        /// 08:00 fails on the start column.
        /// </summary>
        public bool ValidateSchedule_TimeInterval(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            bool passed = true;
            if (scheduleRow.IsFG_RunWindowStartNull())
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Run Start Time is Required", "The Run Start Time cannot be blank.", scheduleRow, "FG_RunWindowStart");
                scheduleRow.SetColumnError("FG_RunWindowStart", "Run Start Time is Required");
                passed = false;
            }
            if (scheduleRow.IsFG_RunWindowEndNull())
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Run End Time is Required", "The Run End Time cannot be blank.", scheduleRow, "FG_RunWindowEnd");
                scheduleRow.SetColumnError("FG_RunWindowEnd", "Run End Time is Required");
                passed = false;
            }
            if (passed)
            {
                if (scheduleRow.FG_RunWindowStart > scheduleRow.FG_RunWindowEnd)
                {
                    validationData.AddValidation(DataManager.ValidationType.Error, "Run Start Time is Invalid", "The Run Start Time must be earlier than the Run End Time.", scheduleRow, "FG_RunWindowStart");
                    scheduleRow.SetColumnError("FG_RunWindowStart", "Run Start Time is Invalid");
                    passed = false;
                }
            }
            return passed;
        }

        /// <summary>
        /// A daily schedule needs only its start time; no other column is checked for this type.
        /// </summary>
        public bool ValidateSchedule_Daily(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            if (scheduleRow.IsEXD_RunWindowStartNull())
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Run Start Time is Required", "The Run Start Time cannot be blank.", scheduleRow, "EXD_RunWindowStart");
                scheduleRow.SetColumnError("EXD_RunWindowStart", "Run Start Time is Required");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both failures are placed on RunOnOrAfterTime. When both occur, the second SetColumnError
        /// replaces the first text on the row, while the validation dataset keeps both entries.
        /// </summary>
        public bool ValidateSchedule_Weekly(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            bool passed = true;
            if (scheduleRow.IsRunOnOrAfterTimeNull())
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Run Start Time is Required", "The Run Start Time cannot be blank.", scheduleRow, "RunOnOrAfterTime");
                scheduleRow.SetColumnError("RunOnOrAfterTime", "Run Start Time is Required");
                passed = false;
            }
            // checks to make sure a schedule execute day exists for this schedule
            int dayCnt = scheduleRow.GetScheduleExecuteDayRows().Count();
            // The weekly processor keeps stepping forward day by day until it reaches a chosen
            // weekday, so a weekly schedule with no days would never yield a next run.
            if (dayCnt == 0)
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Minimum One Day Required", "You must select at least one day to run this Schedule.", scheduleRow, "RunOnOrAfterTime");
                scheduleRow.SetColumnError("RunOnOrAfterTime", "Minimum One Day Required");
                passed = false;
            }

            return passed;
        }

        public bool ValidateSchedule_MonthOnDay(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            bool passed = true;

            // The null test comes first in each condition, so the value is read only when present;
            // any value of 1 or more passes.
            if (scheduleRow.IsEXM_DayOfMonthNull() || scheduleRow.EXM_DayOfMonth <= 0)
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Day of Month is Required", "Day of Month cannot be blank or less than 1.", scheduleRow, "EXM_DayOfMonth");
                scheduleRow.SetColumnError("EXM_DayOfMonth", "Day of Month is Required");
                passed = false;
            }

            if (scheduleRow.IsExecutionIntervalNull() || scheduleRow.ExecutionInterval <= 0)
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Month Number is Required", "Month Number cannot be blank or less than 1.", scheduleRow, "ExecutionInterval");
                scheduleRow.SetColumnError("ExecutionInterval", "Month Number is Required");
                passed = false;
            }

            return passed;
        }

        /// <summary>
        /// The occurrence number, the occurrence target and the month interval must each be present
        /// and at least 1. All three are checked even after one fails, so a row can gather up to
        /// three entries.
        /// </summary>
        public bool ValidateSchedule_MonthOnOccurance(dsdSchedule.NFY_ScheduleRow scheduleRow, DataManager.dsdValidation validationData)
        {
            bool passed = true;
            if (scheduleRow.IsEXM_OccurrenceNumNull() || scheduleRow.EXM_OccurrenceNum <= 0)
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Occurrence Number is Required", "Occurrence Number cannot be blank or less than 1.", scheduleRow, "EXM_OccurrenceNum");
                scheduleRow.SetColumnError("EXM_OccurrenceNum", "Occurrence Number is Required");
                passed = false;
            }

            if (scheduleRow.IsScheduleOccurrenceTargetIDNull() || scheduleRow.ScheduleOccurrenceTargetID <= 0)
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Occurrence Day is Required", "Occurrence Day cannot be blank or less than 1.", scheduleRow, "ScheduleOccurrenceTargetID");
                scheduleRow.SetColumnError("ScheduleOccurrenceTargetID", "Occurrence Day is Required");
                passed = false;
            }

            // For this type too, ExecutionInterval is the number of months between runs.
            if (scheduleRow.IsExecutionIntervalNull() || scheduleRow.ExecutionInterval <= 0)
            {
                validationData.AddValidation(DataManager.ValidationType.Error, "Month Number is Required", "Month Number cannot be blank or less than 1.", scheduleRow, "ExecutionInterval");
                scheduleRow.SetColumnError("ExecutionInterval", "Month Number is Required");
                passed = false;
            }
            return passed;
        }
        #endregion
    }
}
