/*
 * Creates and fills rows of the journal data set. A new journal row is stamped with the session
 * user's profile, a type and the local time. Lookup, metadata and user-read rows are attached to a
 * parent journal row through DataSetHelper.AddRow. Another method copies a journal row's field
 * values onto a second row. ppJournal calls AddJournalRow and then AddJournalLookupRow when the
 * user adds a note.
 */
using System;
using System.ServiceModel;

using BRIVOVEX.Core;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Journal
{
    public static class JournalHelper
    {
        /// <summary>
        /// journalType defaults to 2, the same value ppJournal passes for new notes.
        /// </summary>
        public static dsdJournal.Journal_JournalRow AddJournalRow(dsdJournal.Journal_JournalDataTable sourceTable, Int64 journalType = 2)
        {
            dsdJournal.Journal_JournalRow nr = (dsdJournal.Journal_JournalRow)DataSetHelper.AddRow(sourceTable);
            // Reads the first User row of the session info, so the session must already hold at
            // least one user row.
            nr.ProfileID = Cache.GetSessionInfo().User[0].ProfileID;
            nr.JournalTypeID = journalType;
            // Local time from DateTime.Now, not UTC.
            nr.CreatedOn = DateTime.Now;
            return nr;
        }
        public static dsdJournal.Journal_JournalLookupRow AddJournalLookupRow(dsdJournal.Journal_JournalLookupDataTable sourceTable, dsdJournal.Journal_JournalRow parentRow)
        {
            dsdJournal.Journal_JournalLookupRow nr = (dsdJournal.Journal_JournalLookupRow)DataSetHelper.AddRow(sourceTable, parentRow);
            return nr;
        }
        public static dsdJournal.Journal_JournalMetadataRow AddJournalMetadataRow(dsdJournal.Journal_JournalMetadataDataTable sourceTable, dsdJournal.Journal_JournalRow parentRow)
        {
            dsdJournal.Journal_JournalMetadataRow nr = (dsdJournal.Journal_JournalMetadataRow)DataSetHelper.AddRow(sourceTable, parentRow);
            return nr;
        }
        public static dsdJournal.Journal_JournalUserReadRow AddJournalUserReadRow(dsdJournal.Journal_JournalUserReadDataTable sourceTable, dsdJournal.Journal_JournalRow parentRow)
        {
            dsdJournal.Journal_JournalUserReadRow nr = (dsdJournal.Journal_JournalUserReadRow)DataSetHelper.AddRow(sourceTable, parentRow);
            return nr;
        }
        /// <summary>
        /// Copies the type, note, audit fields, deleted flag and both dates, but not JournalID or
        /// ProfileID, so the destination keeps its own key and owner.
        /// </summary>
        public static void CopyJournalRow(dsdJournal.Journal_JournalRow sourceRow, ref dsdJournal.Journal_JournalRow destinationRow)
        {
            destinationRow.JournalTypeID = sourceRow.JournalTypeID;
            destinationRow.Note = sourceRow.Note;
            destinationRow.CreatedBy = sourceRow.CreatedBy;
            destinationRow.CreatedOn = sourceRow.CreatedOn;
            destinationRow.ModifiedBy = sourceRow.ModifiedBy;
            destinationRow.ModifiedOn = sourceRow.ModifiedOn;
            destinationRow.IsDeleted = sourceRow.IsDeleted;
            // The nullable dates go through the Is...Null and Set...Null pair, because reading a
            // null column of a typed row throws.
            if (sourceRow.IsStartDateNull())
                destinationRow.SetStartDateNull();
            else
                destinationRow.StartDate = sourceRow.StartDate;
            if (sourceRow.IsEndDateNull())
                destinationRow.SetEndDateNull();
            else
                destinationRow.EndDate = sourceRow.EndDate;
        }
    }
}
