/*
 * Computes the next run of a schedule that repeats every N days at a fixed time of day. The
 * constructor reads the lifetime end, the day interval and the daily start time from the schedule
 * row, falling back to defaults when a column is null. CalculateNextRun steps forward from the
 * last successful run and swaps in the far-future date once the lifetime end is reached.
 */
using System;

namespace BRIVOVEX.Core.Scheduling.ScheduleProcessing
{
    public class EveryXDaysScheduleProcessor : ScheduleProcessorBase
    {
        private DateTime _scheduleStartDate = DateTime.MinValue;
        private DateTime _scheduleEndDate = DateTime.MaxValue;
        private int _runInterval = 1;
        /// <summary>
        /// Only the time part is used, and it defaults to midnight when EXD_RunWindowStart is null.
        /// </summary>
        private DateTime _runStartTime = new DateTime(1900, 1, 1, 0, 0, 0);

        public EveryXDaysScheduleProcessor(dsdSchedule ScheduleData, DateTime LastSuccessfulRun)
            : base(ScheduleData, LastSuccessfulRun)
        {
            if (!_scheduleRow.IsScheduleLifetimeStartNull())
                _scheduleStartDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeStart);
            if (!_scheduleRow.IsScheduleLifetimeEndNull())
                _scheduleEndDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeEnd);
            // A null interval counts as one day.
            _runInterval = _scheduleRow.IsExecutionIntervalNull() ? 1 : _scheduleRow.ExecutionInterval;
            if (!_scheduleRow.IsEXD_RunWindowStartNull())
                _runStartTime = GetTimeFromDateTime(_scheduleRow.EXD_RunWindowStart);
        }

        public override bool ValidateScheduleJob()
        {
            return true;
        }

        public override DateTime CalculateNextRun()
        {
            if (!ValidateScheduleJob()) throw new ApplicationException(string.Format("The Schedule named '{0}' with ID {1} failed to calculate the next run date. The error returned was {2}.", this._scheduleRow.ScheduleName, this._scheduleRow.ScheduleID, this._lastErrorDesc));

            // The candidate is the last run's date combined with the configured start time. For
            // example, with a last run on day D at 10:00, a start time of 08:00 and an interval of
            // 3, the candidate is D 08:00. That is before the last run, so if it is also before
            // now it moves to D+3 08:00 and the loop stops. A last run at 07:00 would keep D 08:00
            // unchanged.
            DateTime NextRun = new DateTime(_lastSuccessfulRun.Year, _lastSuccessfulRun.Month, _lastSuccessfulRun.Day, _runStartTime.Hour, _runStartTime.Minute, _runStartTime.Second);
            while (NextRun < _lastSuccessfulRun && NextRun < DateTime.Now) NextRun = NextRun.AddDays(_runInterval);
            // Any candidate on or after the lifetime end returns 2999-01-01 instead of a real run
            // time.
            if (NextRun.CompareTo(_scheduleEndDate) >= 0)
            {
                return new DateTime(2999, 1, 1);
            }

            return NextRun;
        }
    }
}
