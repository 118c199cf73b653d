/*
 * Computes the next run of a schedule that fires on the Nth occurrence of a weekday, of any
 * weekday, or of a weekend day within a month, every given number of months. The constructor reads
 * the lifetime, interval, target and occurrence number from the row, and each of the last three
 * defaults to 1 when null. CalculateNextRun moves the interval's number of months past the last
 * run's month and scans that month day by day. A result at or past the lifetime end becomes a
 * far-future placeholder date.
 */
using System;

namespace BRIVOVEX.Core.Scheduling.ScheduleProcessing
{
    public class EveryXMonthsOnOccurrenceOfScheduleProcessor: ScheduleProcessorBase 
    {
        DateTime _scheduleStartDate = DateTime.MinValue;
        DateTime _scheduleEndDate = DateTime.MaxValue;
        int _runInterval = 1;
        /// <summary>
        /// Codes 1 to 7 stand for Monday to Sunday, 8 for any weekday, and 9 for Saturday or
        /// Sunday, as the switch in CalculateNextRun reads them.
        /// </summary>
        long _ScheduleOccurrenceTarget;
        /// <summary>
        /// Which matching day to pick, counting from the first of the month; 2 means the second
        /// match.
        /// </summary>
        long _OccurrenceCount;

        public EveryXMonthsOnOccurrenceOfScheduleProcessor(dsdSchedule ScheduleData, System.DateTime LastSuccessfulRun)
            : base(ScheduleData, LastSuccessfulRun)
        {
            if (!_scheduleRow.IsScheduleLifetimeStartNull()) _scheduleStartDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeStart);
            if (!_scheduleRow.IsScheduleLifetimeEndNull()) _scheduleEndDate = GetDateFromDateTime(_scheduleRow.ScheduleLifetimeEnd);
            _runInterval = _scheduleRow.IsExecutionIntervalNull() ? 1 : _scheduleRow.ExecutionInterval;

            _ScheduleOccurrenceTarget = _scheduleRow.IsScheduleOccurrenceTargetIDNull() ? 1 : _scheduleRow.ScheduleOccurrenceTargetID;
            _OccurrenceCount = _scheduleRow.IsEXM_OccurrenceNumNull() ? 1 : _scheduleRow.EXM_OccurrenceNum;

        }

        public override bool ValidateScheduleJob()
        {
            return true;
        }

        public override DateTime CalculateNextRun()
        {
            if (!ValidateScheduleJob()) throw new ApplicationException(string.Format("The Schedule named '{0}' with ID {1} failed to calculate the next run date. The error returned was {2}.", _scheduleRow.ScheduleName, _scheduleRow.ScheduleID, _lastErrorDesc));

            // go to the first day of run interval
            DateTime nextRun = new DateTime(_lastSuccessfulRun.Year, _lastSuccessfulRun.Month, 1, 0, 15, 0).AddMonths(_runInterval);
            int maxDay = DateTime.DaysInMonth(nextRun.Year, nextRun.Month);
            int occurrenceCount = 0;
            bool foundDate = false;
            for (int i = 1; i < maxDay + 1; i++)
            {
                var thisDate = new DateTime(nextRun.Year, nextRun.Month, i);
                switch (_ScheduleOccurrenceTarget)
                {
                    case 1: //"Monday":
                        if (thisDate.DayOfWeek == DayOfWeek.Monday) occurrenceCount++;
                        break;
                    case 2: //"Tuesday":
                        if (thisDate.DayOfWeek == DayOfWeek.Tuesday) occurrenceCount++;
                        break;
                    case 3: //"Wednesday":
                        if (thisDate.DayOfWeek == DayOfWeek.Wednesday) occurrenceCount++;
                        break;
                    case 4: //"Thursday":
                        if (thisDate.DayOfWeek == DayOfWeek.Thursday) occurrenceCount++;
                        break;
                    case 5: //"Friday":
                        if (thisDate.DayOfWeek == DayOfWeek.Friday) occurrenceCount++;
                        break;
                    case 6: //"Saturday":
                        if (thisDate.DayOfWeek == DayOfWeek.Saturday) occurrenceCount++;
                        break;
                    case 7: //"Sunday":
                        if (thisDate.DayOfWeek == DayOfWeek.Sunday) occurrenceCount++;
                        break;
                    case 8: //"Weekday":
                        if (thisDate.DayOfWeek != DayOfWeek.Saturday && thisDate.DayOfWeek != DayOfWeek.Sunday) occurrenceCount++;
                        break;
                    case 9: //"Weekend":
                        if (thisDate.DayOfWeek == DayOfWeek.Saturday || thisDate.DayOfWeek == DayOfWeek.Sunday) occurrenceCount++;
                        break;
                }
                // Checked after every day, so the first day where the running count reaches the
                // wanted number wins. With target 1 and occurrence 2, in a month that starts on a
                // Wednesday the Mondays fall on the 6th and 13th, and the 13th is chosen.
                if (_OccurrenceCount == occurrenceCount )
                {
                    foundDate = true;
                    // The chosen date carries a midnight time.
                    nextRun = new DateTime(nextRun.Year, nextRun.Month, i);
                    break;
                }
            }
            // Reached when the month has too few matches, such as a fifth Monday in a month with
            // four. A target outside 1 to 9 never counts a day, so a positive occurrence number is
            // never reached either.
            if (!foundDate)
            {
                throw new ApplicationException(string.Format("The Schedule named '{0}' with ID {1} failed to calculate the next run date. The occurrence count of the specified schedule was never found within the given month.", _scheduleRow.ScheduleName, _scheduleRow.ScheduleID));
            }
            //see if the date is past our end date... if it is, then return an invalid date that requires no processing.
            if (nextRun.CompareTo(_scheduleEndDate) < 0) return nextRun;
            else return new DateTime(2999, 1, 1);
        }
    }
}
