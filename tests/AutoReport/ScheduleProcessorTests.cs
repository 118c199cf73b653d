/*
 * Builds a one-row schedule of each type and asks the matching processor for the next run after a
 * given last run. The cases cover stepping by days, months, weekday occurrences, selected weekdays
 * and fixed minute slots inside a daily window. They also cover the far-future result a processor
 * returns once the lifetime end is passed, and the errors for an impossible occurrence or a zero
 * interval.
 */
using System;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Scheduling;
using BRIVOVEX.Core.Scheduling.ScheduleProcessing;
using Xunit;

namespace BRIVOVEX.Tests.AutoReport
{
    /// <summary>
    /// The next-run calculation of each schedule processor, with dates well before today (two of
    /// them also step against DateTime.Now).
    /// </summary>
    public class ScheduleProcessorTests
    {
        /// <summary>
        /// The result the day- and week-based processors return when the next run would fall after
        /// the lifetime end; the fine-grain processor returns a later far-future value instead.
        /// </summary>
        private static readonly DateTime NoRun = new DateTime(2999, 1, 1);

        /// <summary>A one-row schedule of the given type; every optional column starts null.</summary>
        internal static dsdSchedule Schedule(long type, int interval)
        {
            // The row is filled through the indexer so that only these three columns are set and
            // every other column stays DBNull until a test assigns it.
            var ds = new dsdSchedule();
            var row = ds.NFY_Schedule.NewTypedRow();
            row["ScheduleTypeID"] = type;
            row["ScheduleName"] = "Nightly";
            row["ExecutionInterval"] = interval;
            ds.NFY_Schedule.Rows.Add(row);
            return ds;
        }

        [Fact]
        public void EveryXDaysStepsWholeIntervalsFromTheLastRunAndStopsAtTheLifetimeEnd()
        {
            var ds = Schedule((long)ScheduleType.Daily, 2);
            // Only the time of day, 09:00, shows up in the expected result.
            ds.NFY_Schedule[0].EXD_RunWindowStart = new DateTime(1900, 1, 1, 9, 0, 0);
            var last = new DateTime(2020, 3, 10, 14, 0, 0);
            // Two days are added to the last run's date and the window start time replaces its
            // 14:00, giving the second day after the last run at 09:00.
            Assert.Equal(new DateTime(2020, 3, 12, 9, 0, 0), new EveryXDaysScheduleProcessor(ds, last).CalculateNextRun());

            // The lifetime ends at midnight of that same day, before 09:00, so no run is left.
            ds.NFY_Schedule[0].ScheduleLifetimeEnd = new DateTime(2020, 3, 12);
            Assert.Equal(NoRun, new EveryXDaysScheduleProcessor(ds, last).CalculateNextRun());
        }

        [Fact]
        public void EveryXMonthsOnDayRunsOnThatDayAtQuarterPastMidnight()
        {
            var ds = Schedule((long)ScheduleType.MonthOnDate, 3);
            ds.NFY_Schedule[0].EXM_DayOfMonth = 5;
            // Three months after the last run's month, on day 5, at 00:15.
            Assert.Equal(new DateTime(2020, 6, 5, 0, 15, 0), new EveryXMonthsOnDayScheduleProcessor(ds, new DateTime(2020, 3, 20)).CalculateNextRun());
        }

        [Fact]
        public void EveryXMonthsOnDayRunsOnTheLastDayOfAShorterMonth()
        {
            var ds = Schedule((long)ScheduleType.MonthOnDate, 1);
            ds.NFY_Schedule[0].EXM_DayOfMonth = 31;
            // February of a leap year has 29 days, so day 31 becomes the 29th; the last run on the
            // 10th is still before that day, so the same month is used.
            Assert.Equal(new DateTime(2020, 2, 29, 0, 15, 0), new EveryXMonthsOnDayScheduleProcessor(ds, new DateTime(2020, 2, 10)).CalculateNextRun());
        }

        [Fact]
        public void EveryXMonthsOnOccurrenceFindsTheNthMatchingDayOrThrows()
        {
            // February 2020 starts on a Saturday: its Mondays are the 3rd, 10th, 17th and 24th.
            var ds = Schedule((long)ScheduleType.MonthOnOccurrence, 1);
            // Occurrence 2 of target 1 gives the month's second Monday, the 10th, in the month
            // after the last run.
            ds.NFY_Schedule[0].ScheduleOccurrenceTargetID = 1;
            ds.NFY_Schedule[0].EXM_OccurrenceNum = 2;
            var last = new DateTime(2020, 1, 15);
            Assert.Equal(new DateTime(2020, 2, 10), new EveryXMonthsOnOccurrenceOfScheduleProcessor(ds, last).CalculateNextRun());

            // With target 9 and the same occurrence number, the result becomes the 2nd of the
            // month.
            ds.NFY_Schedule[0].ScheduleOccurrenceTargetID = 9;
            Assert.Equal(new DateTime(2020, 2, 2), new EveryXMonthsOnOccurrenceOfScheduleProcessor(ds, last).CalculateNextRun());

            ds.NFY_Schedule[0].ScheduleOccurrenceTargetID = 1;
            // There is no fifth Monday in that month, so the calculation throws instead of moving
            // to another month.
            ds.NFY_Schedule[0].EXM_OccurrenceNum = 5;
            Assert.Throws<ApplicationException>(() => new EveryXMonthsOnOccurrenceOfScheduleProcessor(ds, last).CalculateNextRun());
        }

        [Fact]
        public void EveryXWeeksOnDaysTakesTheNextSelectedDayWithinTheLifetime()
        {
            var ds = Schedule((long)ScheduleType.Weekly, 1);
            var row = ds.NFY_Schedule[0];
            row.RunOnOrAfterTime = new DateTime(1900, 1, 1, 9, 0, 0);
            // Two execute-day rows select the days on which the weekly schedule may run; the run
            // time comes from RunOnOrAfterTime.
            ds.NFY_ScheduleExecuteDay.AddNFY_ScheduleExecuteDayRow(row, 1);
            ds.NFY_ScheduleExecuteDay.AddNFY_ScheduleExecuteDayRow(row, 3);
            // Tuesday 10 March 2020 after the run time: the next selected day is Wednesday.
            var last = new DateTime(2020, 3, 10, 10, 0, 0);
            Assert.Equal(new DateTime(2020, 3, 11, 9, 0, 0), new EveryXWeeksOnDaysScheduleProcessor(ds, last).CalculateNextRun());

            // A lifetime ending at midnight of the Wednesday excludes the 09:00 run, so no run
            // remains.
            row.ScheduleLifetimeEnd = new DateTime(2020, 3, 11);
            Assert.Equal(NoRun, new EveryXWeeksOnDaysScheduleProcessor(ds, last).CalculateNextRun());
        }

        [Fact]
        public void FineGrainTakesTheNextSlotOfTheWindowAndRefusesAZeroInterval()
        {
            var ds = Schedule((long)ScheduleType.TimeInterval, 15);
            var row = ds.NFY_Schedule[0];
            row.FG_RunWindowStart = new DateTime(1900, 1, 1, 8, 0, 0);
            row.FG_RunWindowEnd = new DateTime(1900, 1, 1, 17, 0, 0);
            var last = new DateTime(2020, 3, 10, 9, 10, 0);
            // With 15-minute slots between 08:00 and 17:00, the first slot after 09:10 is 09:15.
            Assert.Equal(new DateTime(2020, 3, 10, 9, 15, 0), new FineGrainScheduleProcessor(ds, last).CalculateNextRun());

            row.ScheduleLifetimeEnd = new DateTime(2020, 3, 1);
            // The lifetime already ended before the last run, and this processor answers with its
            // own far-future value rather than NoRun.
            Assert.Equal(new DateTime(9999, 1, 1), new FineGrainScheduleProcessor(ds, last).CalculateNextRun());

            // A zero interval cannot produce slots; the processor throws and keeps the reason in
            // LastErrorDesc.
            row.ExecutionInterval = 0;
            var processor = new FineGrainScheduleProcessor(ds, last);
            Assert.Throws<ApplicationException>(() => processor.CalculateNextRun());
            Assert.Equal("Run Interval is invalid.", processor.LastErrorDesc);
        }

        [Fact]
        public void FineGrainPastTheWindowEndOfTheLastRunDayTakesTheNextDaysWindowStart()
        {
            var ds = Schedule((long)ScheduleType.TimeInterval, 15);
            var row = ds.NFY_Schedule[0];
            row.FG_RunWindowStart = new DateTime(1900, 1, 1, 8, 0, 0);
            row.FG_RunWindowEnd = new DateTime(1900, 1, 1, 17, 0, 0);
            // 17:05 is past the 17:00 window end, so the next run moves to the following day at
            // the 08:00 window start.
            Assert.Equal(new DateTime(2020, 3, 11, 8, 0, 0), new FineGrainScheduleProcessor(ds, new DateTime(2020, 3, 10, 17, 5, 0)).CalculateNextRun());
        }
    }
}
