/*
 * Builds a dsdValidation with accepted rows and has CancelTracker start tracking one Validation
 * row. Each test changes that row, and the first also adds a child ValidationRef row, then calls
 * Rollback inside a using block. The first test checks that the description and child list return
 * to their tracked state. The second checks that a Rollback after a further edit still brings back
 * the tracked description and leaves a single row.
 */
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility.Undo;
using Xunit;

namespace BRIVOVEX.Tests.Frame
{
    /// <summary>
    /// The editors' Cancel: CancelTracker puts the tracked row and its child rows back as they were
    /// when tracking started, dropping the child rows added since.
    /// </summary>
    public class CancelTrackerTests
    {
        [Fact]
        public void RollbackRestoresTheRowAndItsChildren()
        {
            var data = new dsdValidation();
            var row = data.Validation.AddValidationRow("E", "Name", "Name is required.");
            data.ValidationRef.AddValidationRefRow(row, "Party", "Name", 0, "txtName");
            // Accepting first makes the unchanged rows the state that tracking starts from.
            data.AcceptChanges();

            using (var tracker = new CancelTracker(row))
            {
                tracker.StartTracking();
                row.Description = "Changed.";
                // A child added after StartTracking is the one that Rollback must remove.
                data.ValidationRef.AddValidationRefRow(row, "Party", "Code", 0, "txtCode");
                tracker.Rollback();
            }

            // Single shows Rollback leaves one Validation row, not a restored copy beside the
            // changed one.
            var restored = data.Validation.Single();
            Assert.Equal("Name is required.", restored.Description);
            Assert.Equal(new[] { "Name" }, restored.GetValidationRefRows().Select(r => r.ColumnName).ToArray());
        }

        [Fact]
        public void SecondRollbackRestoresTheRowOnce()
        {
            var data = new dsdValidation();
            var row = data.Validation.AddValidationRow("E", "Name", "Name is required.");
            data.AcceptChanges();

            using (var tracker = new CancelTracker(row))
            {
                tracker.StartTracking();
                row.Description = "Changed.";
                tracker.Rollback();
                // The second edit goes through the table's only row, whatever object the first
                // Rollback left there.
                data.Validation.Single().Description = "Changed again.";
                tracker.Rollback();
            }

            Assert.Equal("Name is required.", data.Validation.Single().Description);
        }
    }
}
