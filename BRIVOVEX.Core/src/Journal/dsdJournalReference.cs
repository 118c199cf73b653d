/*
 * Defines a typed DataSet with one table, Journal_JournalType, holding one row per journal type
 * together with its IsEditable flag. The public constructor adds the table through
 * InitializeDerivedDataSet, and the row class reads and writes its two columns by name through
 * TypedRow's Get and Set.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Journal
{
    /// <summary>
    /// The journal's reference lists: the journal types and whether notes of each type can be edited.
    /// </summary>
    [Serializable]
    public class dsdJournalReference : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdJournalReference()
        {
            InitializeDerivedDataSet();
        }

        protected dsdJournalReference(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdJournalReference";
            Tables.Add(new Journal_JournalTypeDataTable());
        }

        public Journal_JournalTypeDataTable Journal_JournalType
        {
            // Returns null if InitializeDerivedDataSet has not run, since the indexer then finds
            // no table by that name.
            get { return (Journal_JournalTypeDataTable)Tables["Journal_JournalType"]; }
        }

        [Serializable]
        public class Journal_JournalTypeDataTable : TypedTable<Journal_JournalTypeRow>
        {
            public Journal_JournalTypeDataTable() : base("Journal_JournalType")
            {
                // JournalTypeID holds the value that Journal_Journal rows carry in their own
                // JournalTypeID column. No relation joins the two data sets, so a note's
                // editability is found by looking its type up here.
                AddColumn("JournalTypeID", typeof(long), true);
                AddColumn("IsEditable", typeof(bool));
            }
        }

        public class Journal_JournalTypeRow : TypedRow
        {
            public Journal_JournalTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long JournalTypeID
            {
                get { return Get<long>("JournalTypeID"); }
                set { Set("JournalTypeID", value); }
            }

            public bool IsEditable
            {
                get { return Get<bool>("IsEditable"); }
                set { Set("IsEditable", value); }
            }
        }
    }
}
