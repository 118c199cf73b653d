/*
 * Computes the next run of a schedule that repeats every given number of minutes inside a daily
 * time window. Slots are counted from the window start on the last run's day, and the first slot
 * not before the last run is used. If that slot falls past the window end, the next day's window
 * start is used instead. A result outside the lifetime gives a far-future placeholder date.
 */
using System;

namespace BRIVOVEX.Core.Scheduling.ScheduleProcessing
{
    public class FineGrainScheduleProcessor : ScheduleProcessorBase
    {
        public FineGrainScheduleProcessor(dsdSchedule ScheduleData, System.DateTime LastSuccessfulRun)
            : base(ScheduleData, LastSuccessfulRun)
        {
            if (!_scheduleRow.IsScheduleLifetimeStartNull()) _scheduleStartDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeStart);
            if (!_scheduleRow.IsScheduleLifetimeEndNull()) _scheduleEndDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeEnd);
            _runInterval = _scheduleRow.IsExecutionIntervalNull() ? 1 : _scheduleRow.ExecutionInterval;

            if (!_scheduleRow.IsFG_RunWindowStartNull()) _runStartTime = GetTimeFromDateTime(_scheduleRow.FG_RunWindowStart);
            if (!_scheduleRow.IsFG_RunWindowEndNull()) _runEndTime = GetTimeFromDateTime(_scheduleRow.FG_RunWindowEnd);
        }

        /// <summary>
        /// These fields are declared after the constructor, but field initializers run before its
        /// body. So when a row value is null these defaults hold: a window of 00:00:00 to 23:59:59
        /// and a one-minute interval.
        /// </summary>
        DateTime _scheduleStartDate = DateTime.MinValue;
        DateTime _scheduleEndDate = DateTime.MaxValue;
        int _runInterval = 1;
        DateTime _runStartTime = new DateTime(1900, 1, 1, 0, 0, 0);
        DateTime _runEndTime = new DateTime(1900, 1, 1, 23, 59, 59);


        #region Interface
        public override bool ValidateScheduleJob()
        {
            // An interval below 1 is rejected because the stepping loop in CalculateNextRun could
            // never pass the last run with a zero or negative step.
            if (_runInterval < 1)
            {
                _lastErrorDesc = "Run Interval is invalid.";
                return false;
            }
            if (_runStartTime == null)
            {
                _lastErrorDesc = "A Daily Start Time is required.";
                return false;
            }
            if (_runEndTime == null)
            {
                _lastErrorDesc = "A Daily End Time is required.";
                return false;
            }
            return true;
        }

        public override DateTime CalculateNextRun()
        {
            if (!ValidateScheduleJob()) throw new ApplicationException(string.Format("The Schedule named '{0}' with ID {1} failed to calculate the next run date. The error returned was {2}.", _scheduleRow.ScheduleName, _scheduleRow.ScheduleID, _lastErrorDesc));

            DateTime d1, d2;
            d1 = _lastSuccessfulRun.Date;
            d1 = d1.AddHours(_runStartTime.Hour);
            d1 = d1.AddMinutes(_runStartTime.Minute);
            d1 = d1.AddSeconds(_runStartTime.Second);

            // The window end is measured on the last run's day.
            d2 = _lastSuccessfulRun.Date;
            d2 = d2.AddHours(_runEndTime.Hour);
            d2 = d2.AddMinutes(_runEndTime.Minute);
            d2 = d2.AddSeconds(_runEndTime.Second);




            while (d1 < _lastSuccessfulRun) d1 = d1.AddMinutes(_runInterval);

            // When the next slot falls past that day's window end, it moves to the window start
            // on the following day.
            if (d1 > d2)
            {
                d1 = _lastSuccessfulRun.Date;
                d1 = d1.AddDays(1);

                d1 = d1.AddHours(_runStartTime.Hour);
                d1 = d1.AddMinutes(_runStartTime.Minute);
                d1 = d1.AddSeconds(_runStartTime.Second);
            }
            // Lifetime start and end both hold 00:01 of their days, so any slot after 00:01 on the
            // end day falls outside. This placeholder uses year 9999, while the other processors
            // use 2999.
            if (d1 < _scheduleStartDate || d1 > _scheduleEndDate)
            {
                return new DateTime(9999, 1, 1);
            }
            return d1;
        }
        #endregion

    }
}
