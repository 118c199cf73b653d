/*
 * Checks JournalHelper's row builders and row copier on a dsdJournal data set, and the reference
 * data JournalCache hands out. The constructor registers FakeSession and FakeJournal through
 * Fakes.Use and sets the session user and token before each test, because new rows take their
 * profile from the session. FakeJournal counts reference loads in a static field, and the
 * reference test expects exactly one load, with every read returning its own copy.
 */
using System;
using System.Linq;
using BRIVOVEX.Core.Journal;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Party
{
    /// <summary>
    /// The journal's rows as the Notes window adds and copies them, and its reference data cache.
    /// </summary>
    public class JournalTests
    {
        public JournalTests()
        {
            Fakes.Use(typeof(ISession), typeof(FakeSession));
            Fakes.Use(typeof(IJournal), typeof(FakeJournal));
            FakeSession.Username = "jdoe";
            Cache.SessionToken = "journal-token";
        }

        [Fact]
        public void NewNoteTakesTheSessionProfileAndItsLookupBelongsToIt()
        {
            var ds = new dsdJournal();
            var note = JournalHelper.AddJournalRow(ds.Journal_Journal);
            // Passing 5 sets the type of this row; the row above, created without a type, is
            // expected to get type 2.
            var other = JournalHelper.AddJournalRow(ds.Journal_Journal, 5);
            var lookup = JournalHelper.AddJournalLookupRow(ds.Journal_JournalLookup, note);
            lookup.LookupName = "ACIShipment";
            JournalHelper.AddJournalMetadataRow(ds.Journal_JournalMetadata, note);

            // Profile 3 is the profile the test expects the session to report.
            Assert.Equal(3L, note.ProfileID);
            Assert.Equal(2L, note.JournalTypeID);
            Assert.Equal(5L, other.JournalTypeID);
            // Each new row gets its own JournalID.
            Assert.NotEqual(note.JournalID, other.JournalID);
            // CreatedOn is set to the current time when the row is built.
            Assert.True((DateTime.Now - note.CreatedOn).TotalMinutes < 1);
            Assert.False(note.IsDeleted);
            // The lookup and metadata rows are attached to the note passed in, not to the other
            // row.
            Assert.Same(lookup, note.GetJournal_JournalLookupRows().Single());
            Assert.Single(note.GetJournal_JournalMetadataRows());
            Assert.Empty(other.GetJournal_JournalLookupRows());
        }

        [Fact]
        public void CopyTakesTheContentAndNullDatesButKeepsTheTargetsIdentity()
        {
            var ds = new dsdJournal();
            var source = JournalHelper.AddJournalRow(ds.Journal_Journal, 4);
            source.Note = "{\\rtf1 note}";
            source.IsDeleted = true;
            source.SetStartDateNull();
            source.EndDate = new DateTime(2024, 5, 1);
            var target = JournalHelper.AddJournalRow(ds.Journal_Journal);
            target.ProfileID = 9;
            target.StartDate = new DateTime(2020, 1, 1);
            long targetID = target.JournalID;

            // The asserts below show what is copied: note text, type, deleted flag and both dates,
            // including a null start date, while JournalID and ProfileID keep the target's own
            // values.
            JournalHelper.CopyJournalRow(source, ref target);

            Assert.Equal("{\\rtf1 note}", target.Note);
            Assert.Equal(4L, target.JournalTypeID);
            Assert.True(target.IsDeleted);
            Assert.True(target.IsStartDateNull());
            Assert.Equal(new DateTime(2024, 5, 1), target.EndDate);
            Assert.Equal(targetID, target.JournalID);
            Assert.Equal(9L, target.ProfileID);
        }

        [Fact]
        public void ReferenceDataIsFetchedOnceAndHandedOutAsCopies()
        {
            var first = JournalCache.ReferenceData;
            // Editing the handed-out copy must not reach the cached data, so the second read still
            // shows the type as editable.
            first.Journal_JournalType.Rows[0]["IsEditable"] = false;
            var second = JournalCache.ReferenceData;

            Assert.Equal(1, FakeJournal.ReferenceCalls);
            Assert.True(second.Journal_JournalType[0].IsEditable);
            Assert.NotSame(first, second);
        }
    }

    /// <summary>A journal service that hands out one editable note type and counts the reference reads.</summary>
    public class FakeJournal : IJournal
    {
        public static int ReferenceCalls;

        public dsdJournalReference LoadJournalReferenceData(string Token)
        {
            // Counted on each call, so the test can tell a cache hit from a new load.
            ReferenceCalls++;
            var data = new dsdJournalReference();
            // A single note-type row, whose second value the test reads as IsEditable.
            data.Journal_JournalType.Rows.Add(2L, true);
            return data;
        }

        /// <summary>
        /// These members are not reached by the tests; each throws NotSupportedException, so any
        /// call to them fails the test.
        /// </summary>
        public dsdJournal LoadJournalByLookupFields(string Token, Tuple<string, string>[] NameValues, string AdditionalFilter = "") { throw new NotSupportedException(); }
        public JournalPayload Load(string Token, long journalID, bool ReadOnly) { throw new NotSupportedException(); }
        public dsdJournal Save(string Token, dsdJournal Data) { throw new NotSupportedException(); }
        public void Unlock(string Token, string LockToken) { throw new NotSupportedException(); }
    }
}
