/*
 * Each test builds a one-row schedule with ScheduleProcessorTests.Schedule and asserts on two
 * things: the entry names in dsValidation.Validation, and the column errors on the NFY_Schedule
 * row. The first two tests attach ScheduleValidation for the span of a using block, so only edits
 * made inside that block are checked. The third calls ScheduleValidationClient.Validate on a whole
 * data set, and the checks it runs follow the row's ScheduleTypeID.
 */
using System;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Scheduling;
using BRIVOVEX.Core.Scheduling.Admin;
using BRIVOVEX.Core.Scheduling.Validations;
using Xunit;

namespace BRIVOVEX.Tests.AutoReport
{
    /// <summary>
    /// The schedule editor's live checks (ScheduleValidation on ColumnChanging) and the whole-schedule
    /// check (ScheduleValidationClient).
    /// </summary>
    public class ScheduleValidationTests
    {
        [Fact]
        public void LiveChecksFlagTheEditedColumnAndATypeChangeClearsThem()
        {
            var data = new ScheduleData { Data = ScheduleProcessorTests.Schedule((long)ScheduleType.Daily, 1), dsValidation = new dsdValidation() };
            var row = data.Data.NFY_Schedule[0];
            // Disposing the ScheduleValidation at the end of the block stops the live checks,
            // which is why the blank name set after the block records nothing.
            using (new ScheduleValidation(data))
            {
                row.ScheduleName = "";
                row.ExecutionInterval = 0;
                row.ScheduleLifetimeEnd = new DateTime(2020, 1, 1);
                row.ScheduleLifetimeStart = new DateTime(2020, 2, 1);

                // The four edits give three entries. The end date is set first, so the clash
                // between the two dates is recorded under Schedule Lifetime Start when the start
                // is moved past it, and nothing is recorded under the end date.
                Assert.Equal(new[] { "Schedule Name", "Execution Interval", "Schedule Lifetime Start" }, data.dsValidation.Validation.Select(x => x.Name));
                Assert.Equal("The Schedule Name cannot be blank.", row.GetColumnError("ScheduleName"));

                // A valid name clears that column's error to an empty string and removes its
                // entry, which leaves the interval and start-date entries.
                row.ScheduleName = "Nightly";
                Assert.Equal("", row.GetColumnError("ScheduleName"));
                Assert.Equal(2, data.dsValidation.Validation.Count);

                // Changing the schedule type drops every entry and every row error, even though
                // the interval and the dates are still the bad values set above.
                row.ScheduleTypeID = (long)ScheduleType.MonthOnDate;
                Assert.Equal(0, data.dsValidation.Validation.Count);
                Assert.False(row.HasErrors);
            }
            row.ScheduleName = "";
            Assert.Equal(0, data.dsValidation.Validation.Count);
        }

        [Fact]
        public void ClearingALifetimeDateRecordsNoError()
        {
            var data = new ScheduleData { Data = ScheduleProcessorTests.Schedule((long)ScheduleType.MonthOnDate, 1), dsValidation = new dsdValidation() };
            var row = data.Data.NFY_Schedule[0];
            // Both dates are set before the validator is attached, so they never pass through the
            // live checks.
            row.ScheduleLifetimeStart = new DateTime(2020, 1, 1);
            row.ScheduleLifetimeEnd = new DateTime(2021, 1, 1);
            using (new ScheduleValidation(data))
            {
                row.SetScheduleLifetimeStartNull();
                Assert.Equal(0, data.dsValidation.Validation.Count);
            }
        }

        [Fact]
        public void ClientChecksThePatternOfTheScheduleType()
        {
            var ds = ScheduleProcessorTests.Schedule((long)ScheduleType.MonthOnOccurrence, 1);
            var row = ds.NFY_Schedule[0];
            row.ScheduleLifetimeStart = new DateTime(2020, 1, 1);
            row.ScheduleLifetimeEnd = new DateTime(2021, 1, 1);
            row.EXM_OccurrenceNum = 2;

            // The row has an occurrence number but no occurrence target, so exactly one entry is
            // expected. It is tied through ValidationRef to ScheduleOccurrenceTargetID and is also
            // set as that column's error.
            var validation = new ScheduleValidationClient().Validate(ds, false);
            Assert.Equal("Occurrence Day is Required", validation.Validation.Single().Name);
            Assert.Equal("ScheduleOccurrenceTargetID", validation.ValidationRef.Single().ColumnName);
            Assert.Equal("Occurrence Day is Required", row.GetColumnError("ScheduleOccurrenceTargetID"));

            row.ScheduleOccurrenceTargetID = 1;
            row.ExecutionInterval = 0;
            validation = new ScheduleValidationClient().Validate(ds, false);
            Assert.Equal("Month Number is Required", validation.Validation.Single().Name);
            Assert.Equal("Month Number is Required", row.GetColumnError("ExecutionInterval"));

            row.ScheduleOccurrenceTargetID = 1;
            // For Weekly, an end date before the 2020 start gives three errors in the order
            // asserted, and Assert.Equal compares that order.
            row.ScheduleTypeID = (long)ScheduleType.Weekly;
            row.ScheduleLifetimeEnd = new DateTime(2019, 1, 1);
            validation = new ScheduleValidationClient().Validate(ds, false);
            Assert.Equal(new[] { "Schedule Start Date is Invalid", "Run Start Time is Required", "Minimum One Day Required" }, validation.Validation.Select(x => x.Name));
        }
    }
}
