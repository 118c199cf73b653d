/*
 * Computes the next run of a schedule that repeats every N months on a fixed day of the month,
 * always at 00:15. The constructor reads the lifetime end, the month interval and the day from the
 * schedule row, using 1 for a null interval or day. CalculateNextRun steps month by month from the
 * last successful run's month, clamping the day to each month's length. It returns 2999-01-01 once
 * the lifetime end is reached.
 */
using System;

namespace BRIVOVEX.Core.Scheduling.ScheduleProcessing
{
    public class EveryXMonthsOnDayScheduleProcessor : ScheduleProcessorBase
    {
        private DateTime _scheduleStartDate = DateTime.MinValue;
        private DateTime _scheduleEndDate = DateTime.MaxValue;
        private int _runInterval = 1;
        private int _DayOfTheMonthToRun = 1;

        public EveryXMonthsOnDayScheduleProcessor(dsdSchedule ScheduleData, DateTime LastSuccessfulRun)
            : base(ScheduleData, LastSuccessfulRun)
        {
            if (!_scheduleRow.IsScheduleLifetimeStartNull())
                _scheduleStartDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeStart);
            if (!_scheduleRow.IsScheduleLifetimeEndNull())
                _scheduleEndDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeEnd);
            _runInterval = _scheduleRow.IsExecutionIntervalNull() ? 1 : _scheduleRow.ExecutionInterval;
            _DayOfTheMonthToRun = _scheduleRow.IsEXM_DayOfMonthNull() ? 1 : _scheduleRow.EXM_DayOfMonth;
        }

        private static DateTime GetRunDate(DateTime RunMonth, int Day)
        {
            // The day is capped at the month's length. For example, day 31 gives the 30th in a
            // 30-day month and the 28th in a non-leap February. Any day value below 1 would make
            // the DateTime constructor throw.
            return new DateTime(RunMonth.Year, RunMonth.Month, Math.Min(Day, DateTime.DaysInMonth(RunMonth.Year, RunMonth.Month)), 0, 15, 0);
        }

        public override bool ValidateScheduleJob()
        {
            return true;
        }

        public override DateTime CalculateNextRun()
        {
            if (!ValidateScheduleJob()) throw new ApplicationException(string.Format("The Schedule named '{0}' with ID {1} failed to calculate the next run date. The error returned was {2}.", this._scheduleRow.ScheduleName, this._scheduleRow.ScheduleID, this._lastErrorDesc));

            // The loop advances this first-of-month value rather than NextRun itself, so clamping
            // never carries over between months. For example, with day 31, a run on the 30th of
            // one month is still followed by the 31st in a 31-day month.
            DateTime RunMonth = new DateTime(_lastSuccessfulRun.Year, _lastSuccessfulRun.Month, 1);
            DateTime NextRun = GetRunDate(RunMonth, _DayOfTheMonthToRun);
            // The loop stops as soon as the candidate is no earlier than the last successful run
            // or no earlier than the current time.
            while (NextRun < _lastSuccessfulRun && NextRun < DateTime.Now)
            {
                RunMonth = RunMonth.AddMonths(_runInterval);
                NextRun = GetRunDate(RunMonth, _DayOfTheMonthToRun);
            }
            if (NextRun.CompareTo(_scheduleEndDate) >= 0)
            {
                return new DateTime(2999, 1, 1);
            }

            return NextRun;
        }
    }
}
