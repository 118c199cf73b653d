/*
 * Computes the next run of a weekly schedule that fires at a set time on chosen weekdays, every
 * given number of weeks. The constructor turns the execute-day rows into seven flags, Monday
 * first. CalculateNextRun then steps forward day by day from the later of the lifetime start and
 * the last run, until it lands on a flagged day at or after the last run.
 */
using System;

namespace BRIVOVEX.Core.Scheduling.ScheduleProcessing
{
    public class EveryXWeeksOnDaysScheduleProcessor: ScheduleProcessorBase 
    {
        DateTime _scheduleStartDate = DateTime.MinValue;
        DateTime _scheduleEndDate = DateTime.MaxValue;
        DateTime _runTime = new DateTime(1900,1,1,0,1,0);
        int _runInterval = 1;
        bool[] _weekDaysToRun = new bool[7];

        public EveryXWeeksOnDaysScheduleProcessor(dsdSchedule ScheduleData, System.DateTime LastSuccessfulRun)
            : base (ScheduleData, LastSuccessfulRun)
        {
            if (!_scheduleRow.IsScheduleLifetimeStartNull()) _scheduleStartDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeStart);
            if (!_scheduleRow.IsScheduleLifetimeEndNull()) _scheduleEndDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeEnd);
            if (!_scheduleRow.IsRunOnOrAfterTimeNull()) _runTime = GetTimeFromDateTime(_scheduleRow.RunOnOrAfterTime);
            _runInterval = _scheduleRow.IsExecutionIntervalNull() ? 1 : _scheduleRow.ExecutionInterval;

            foreach (dsdSchedule.NFY_ScheduleExecuteDayRow executeDay in _schedule.NFY_ScheduleExecuteDay)
            {
                // IDs 1 to 7 map to indices 0 to 6, in the same Monday-to-Sunday order as
                // DayOfWeekToInt. An ID outside that range throws here, and every execute-day row
                // in the dataset is read.
                _weekDaysToRun[(int)executeDay.ScheduleDayListID - 1] = true;  //needs to be zero base
            }
        }

        public override bool ValidateScheduleJob()
        {
            return true;
        }

        public override DateTime CalculateNextRun()
        {
            if (!ValidateScheduleJob()) throw new ApplicationException(string.Format("The Schedule named '{0}' with ID {1} failed to calculate the next run date. The error returned was {2}.", _scheduleRow.ScheduleName, _scheduleRow.ScheduleID, _lastErrorDesc));

            DateTime NextRun = (_scheduleStartDate < _lastSuccessfulRun) ? new DateTime(_lastSuccessfulRun.Year, _lastSuccessfulRun.Month, _lastSuccessfulRun.Day) : new DateTime(_scheduleStartDate.Year, _scheduleStartDate.Month, _scheduleStartDate.Day);
            NextRun = NextRun.AddHours(_runTime.Hour);
            NextRun = NextRun.AddMinutes(_runTime.Minute);
            NextRun = NextRun.AddSeconds(_runTime.Second);

            // The loop ends only on a flagged day, so it needs at least one flag set.
            while (!_weekDaysToRun[DayOfWeekToInt(NextRun.DayOfWeek) -1] || NextRun < _lastSuccessfulRun)
            {
                NextRun = NextRun.AddDays(1);
                // Each step into a Sunday skips interval minus 1 whole weeks. With interval 2 and
                // only Monday flagged, a run on a Wednesday is followed by the Monday twelve days
                // later.
                if (NextRun.DayOfWeek == DayOfWeek.Sunday) NextRun = NextRun.AddDays(7 * (_runInterval - 1));
            }
            // The lifetime end holds 00:01, so a run at 00:01 or later on the end day returns the
            // 2999 placeholder.
            if (NextRun.CompareTo(_scheduleEndDate) >= 0) return new DateTime(2999, 1, 1);
            return NextRun;
        }
    }
}
