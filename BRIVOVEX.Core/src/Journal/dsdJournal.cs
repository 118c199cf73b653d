/*
 * Defines a typed DataSet that keeps journal notes in Journal_Journal and three child tables
 * linked to them by JournalID. The public constructor builds every table and relation through
 * InitializeDerivedDataSet. Each nested table class declares its columns in its constructor, and
 * each row class reads and writes those columns by name through TypedRow's Get and Set, so a
 * column's name string must match in both places. A note row reaches its lookup and metadata rows
 * by walking the relations by name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Journal
{
    /// <summary>
    /// Journal notes (RTF) with the lookup name/value pairs that tie each note to a record, and the
    /// note's metadata and read-by-user rows.
    /// </summary>
    [Serializable]
    public class dsdJournal : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdJournal()
        {
            // Builds the tables and relations; without this call the typed table properties return
            // null, because the Tables indexer finds no table by that name.
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Used when the data set is rebuilt from a SerializationInfo; with false passed to the
        /// base constructor and an empty body, InitializeDerivedDataSet is not called here.
        /// </summary>
        protected dsdJournal(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdJournal";
            // The four tables go in before the relations because each Relations.Add below reaches
            // its columns through the typed properties, which look tables up by name; a relation
            // added first would dereference a null table.
            Tables.Add(new Journal_JournalDataTable());
            Tables.Add(new Journal_JournalLookupDataTable());
            Tables.Add(new Journal_JournalMetadataDataTable());
            Tables.Add(new Journal_JournalUserReadDataTable());
            // DataRelationCollection.Add(name, parent, child) also creates constraints: JournalID
            // becomes unique in Journal_Journal, and a child row whose JournalID matches no note
            // is rejected while EnforceConstraints is true. The relation names are the strings the
            // row accessors pass to Children, so renaming one breaks the other.
            Relations.Add("FK_Journal_Journal_JournalLookup", Journal_Journal.Columns["JournalID"], Journal_JournalLookup.Columns["JournalID"]);
            Relations.Add("FK_Journal_Journal_JournalMetadata", Journal_Journal.Columns["JournalID"], Journal_JournalMetadata.Columns["JournalID"]);
            Relations.Add("FK_Journal_Journal_JournalUserRead", Journal_Journal.Columns["JournalID"], Journal_JournalUserRead.Columns["JournalID"]);
        }

        /// <summary>
        /// Each typed property casts the table found under its name, so the string must equal the
        /// name the table class passes to its base constructor.
        /// </summary>
        public Journal_JournalDataTable Journal_Journal
        {
            get { return (Journal_JournalDataTable)Tables["Journal_Journal"]; }
        }

        public Journal_JournalLookupDataTable Journal_JournalLookup
        {
            get { return (Journal_JournalLookupDataTable)Tables["Journal_JournalLookup"]; }
        }

        public Journal_JournalMetadataDataTable Journal_JournalMetadata
        {
            get { return (Journal_JournalMetadataDataTable)Tables["Journal_JournalMetadata"]; }
        }

        public Journal_JournalUserReadDataTable Journal_JournalUserRead
        {
            get { return (Journal_JournalUserReadDataTable)Tables["Journal_JournalUserRead"]; }
        }

        [Serializable]
        public class Journal_JournalDataTable : TypedTable<Journal_JournalRow>
        {
            public Journal_JournalDataTable() : base("Journal_Journal")
            {
                // JournalID is the parent column of all three relations, so each value must be
                // unique within this table.
                AddIdentity("JournalID");
                AddColumn("ProfileID", typeof(long));
                AddColumn("JournalTypeID", typeof(long));
                AddColumn("Note", typeof(string));
                AddColumn("CreatedBy", typeof(string));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("ModifiedBy", typeof(string));
                AddColumn("ModifiedOn", typeof(DateTime));
                AddColumn("IsDeleted", typeof(bool));
                AddColumn("StartDate", typeof(DateTime));
                AddColumn("EndDate", typeof(DateTime));
            }
        }

        [Serializable]
        public class Journal_JournalLookupDataTable : TypedTable<Journal_JournalLookupRow>
        {
            public Journal_JournalLookupDataTable() : base("Journal_JournalLookup")
            {
                // JournalID links each lookup row to its note through
                // FK_Journal_Journal_JournalLookup, and GetJournal_JournalLookupRows returns every
                // row carrying a note's id, so one note can own several name/value pairs.
                AddColumn("JournalID", typeof(long));
                AddColumn("LookupName", typeof(string));
                AddColumn("LookupValue", typeof(string));
            }

            public Journal_JournalLookupRow AddJournal_JournalLookupRow(Journal_JournalRow parentJournal_JournalRowByFK_Journal_Journal_JournalLookup, string LookupName, string LookupValue)
            {
                // Copies the parent's JournalID into the new row, passed with the name and value
                // in the order the constructor added the columns. The parent must be non-null, and
                // its JournalID must already be present in Journal_Journal, or the relation's
                // foreign key constraint rejects the row while constraints are enforced.
                return AddRow(parentJournal_JournalRowByFK_Journal_Journal_JournalLookup.JournalID, LookupName, LookupValue);
            }
        }

        [Serializable]
        public class Journal_JournalMetadataDataTable : TypedTable<Journal_JournalMetadataRow>
        {
            public Journal_JournalMetadataDataTable() : base("Journal_JournalMetadata")
            {
                // The metadata table defines only JournalID, so its rows hold nothing beyond the
                // link to their note.
                AddColumn("JournalID", typeof(long));
            }
        }

        [Serializable]
        public class Journal_JournalUserReadDataTable : TypedTable<Journal_JournalUserReadRow>
        {
            public Journal_JournalUserReadDataTable() : base("Journal_JournalUserRead")
            {
                AddColumn("JournalID", typeof(long));
            }
        }

        public class Journal_JournalRow : TypedRow
        {
            public Journal_JournalRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each property reads and writes through Get and Set by column name; the string must
            /// match the column added in Journal_JournalDataTable.
            /// </summary>
            public long JournalID
            {
                get { return Get<long>("JournalID"); }
                set { Set("JournalID", value); }
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public long JournalTypeID
            {
                get { return Get<long>("JournalTypeID"); }
                set { Set("JournalTypeID", value); }
            }

            public string Note
            {
                get { return Get<string>("Note"); }
                set { Set("Note", value); }
            }

            public string CreatedBy
            {
                get { return Get<string>("CreatedBy"); }
                set { Set("CreatedBy", value); }
            }

            public DateTime CreatedOn
            {
                get { return Get<DateTime>("CreatedOn"); }
                set { Set("CreatedOn", value); }
            }

            public string ModifiedBy
            {
                get { return Get<string>("ModifiedBy"); }
                set { Set("ModifiedBy", value); }
            }

            public DateTime ModifiedOn
            {
                get { return Get<DateTime>("ModifiedOn"); }
                set { Set("ModifiedOn", value); }
            }

            public bool IsDeleted
            {
                get { return Get<bool>("IsDeleted"); }
                set { Set("IsDeleted", value); }
            }

            public DateTime StartDate
            {
                get { return Get<DateTime>("StartDate"); }
                set { Set("StartDate", value); }
            }

            public DateTime EndDate
            {
                get { return Get<DateTime>("EndDate"); }
                set { Set("EndDate", value); }
            }

            /// <summary>
            /// StartDate and EndDate are the only columns given null helpers. Check IsStartDateNull
            /// before reading StartDate when the date may be unset, since the property's type,
            /// DateTime, cannot hold null.
            /// </summary>
            public bool IsStartDateNull()
            {
                return IsNull("StartDate");
            }

            public void SetStartDateNull()
            {
                Set("StartDate", null);
            }

            public bool IsEndDateNull()
            {
                return IsNull("EndDate");
            }

            public void SetEndDateNull()
            {
                Set("EndDate", null);
            }

            public Journal_JournalLookupRow[] GetJournal_JournalLookupRows()
            {
                // Walks FK_Journal_Journal_JournalLookup from this note to the lookup rows whose
                // JournalID equals this row's.
                return Children<Journal_JournalLookupRow>("FK_Journal_Journal_JournalLookup");
            }

            public Journal_JournalMetadataRow[] GetJournal_JournalMetadataRows()
            {
                return Children<Journal_JournalMetadataRow>("FK_Journal_Journal_JournalMetadata");
            }
        }

        public class Journal_JournalLookupRow : TypedRow
        {
            public Journal_JournalLookupRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string LookupName
            {
                get { return Get<string>("LookupName"); }
                set { Set("LookupName", value); }
            }

            public string LookupValue
            {
                get { return Get<string>("LookupValue"); }
                set { Set("LookupValue", value); }
            }
        }

        public class Journal_JournalMetadataRow : TypedRow
        {
            public Journal_JournalMetadataRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class Journal_JournalUserReadRow : TypedRow
        {
            public Journal_JournalUserReadRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
