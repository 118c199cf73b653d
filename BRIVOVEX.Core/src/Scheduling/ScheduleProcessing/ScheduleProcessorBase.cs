/*
 * Holds the state and date helpers shared by schedule processors, each built from a schedule
 * dataset and the last successful run. A failed ValidateScheduleJob leaves its reason in
 * LastErrorDesc for the processor's exception message.
 */
using System;

namespace BRIVOVEX.Core.Scheduling.ScheduleProcessing
{
    public abstract class ScheduleProcessorBase
    {
        protected string _lastErrorDesc;
        protected dsdSchedule.NFY_ScheduleRow _scheduleRow;
        protected DateTime _lastSuccessfulRun;
        protected dsdSchedule _schedule;
        protected ScheduleProcessorBase(dsdSchedule ScheduleData, DateTime LastSuccessfulRun)
        {
            _schedule = ScheduleData;
            // Only the first schedule row is used; an empty table throws here.
            _scheduleRow = ScheduleData.NFY_Schedule[0];
            _lastSuccessfulRun = LastSuccessfulRun;
        }


        #region Helpers
        public DateTime GetTimeFromDateTime(DateTime dt)
        {
            // Keeps hours, minutes and seconds on a fixed 1900-01-01 date, so times compare
            // without their original dates.
            return new DateTime(1900, 1, 1, dt.Hour, dt.Minute, dt.Second);
        }
        public DateTime GetDateFromDateTime(DateTime dt)
        {
            // Lifetime dates carry 00:01, not midnight, and the processors' end comparisons depend
            // on that.
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 1, 0);
        }

        public static int DayOfWeekToInt(DayOfWeek d)
        {
            // Maps Monday to 1 through Saturday to 6, and moves Sunday from 0 to 7.
            if (d == DayOfWeek.Sunday) return 7;
            else return (int)d;
        }
        #endregion

        #region Interface
        public string LastErrorDesc
        {
            get { return _lastErrorDesc; }
        }
        public abstract bool ValidateScheduleJob();
        public abstract DateTime CalculateNextRun();
        #endregion
    }
}
