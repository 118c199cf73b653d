/*
 * Defines a typed DataSet of four lookup tables: InitializeDerivedDataSet adds one nested
 * TypedTable subclass per list, each constructor naming its table and declaring its columns, and
 * nested TypedRow subclasses type the rows. The name each table passes to its base constructor is
 * the key the accessor properties look up in Tables, so the two strings must stay equal. Only the
 * notification type and metadata tables have accessors and typed row properties; the other two are
 * reached through Tables and their columns by name. No DataRelation joins metadata rows to
 * notification types, so matching on NotificationTypeID is left to callers.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Scheduling
{
    /// <summary>
    /// Reference lists of the schedule and notification editors: the schedule types (1 to 5), the
    /// occurrence targets (1 to 7 Monday to Sunday, 8 weekday, 9 weekend day), the notification
    /// types and the metadata each notification type takes.
    /// </summary>
    [Serializable]
    public class dsdScheduleReference : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so a serialized copy carries the table definitions with the
        /// rows; the override below only stores the value, so a caller may switch to ExcludeSchema,
        /// and DataSet serialization then relies on InitializeDerivedDataSet to rebuild the tables
        /// on the receiving side.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdScheduleReference()
        {
            // Builds the full schema at construction, so all four tables exist but hold no rows
            // until filled.
            InitializeDerivedDataSet();
        }

        protected dsdScheduleReference(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdScheduleReference";
            // Each table name is added once; adding a second table with the same name would make
            // DataTableCollection.Add throw a DuplicateNameException.
            Tables.Add(new NFY_ScheduleTypeDataTable());
            Tables.Add(new NFY_ScheduleOccurrenceTargetDataTable());
            Tables.Add(new NFY_NotificationTypeDataTable());
            Tables.Add(new NFY_NotificationTypeMetadataDataTable());
        }

        public NFY_NotificationTypeDataTable NFY_NotificationType
        {
            // The string indexer of DataTableCollection returns null when no table has this name,
            // so if it drifts from the name in the table's constructor this property returns null
            // instead of throwing.
            get { return (NFY_NotificationTypeDataTable)Tables["NFY_NotificationType"]; }
        }

        public NFY_NotificationTypeMetadataDataTable NFY_NotificationTypeMetadata
        {
            get { return (NFY_NotificationTypeMetadataDataTable)Tables["NFY_NotificationTypeMetadata"]; }
        }

        [Serializable]
        public class NFY_ScheduleTypeDataTable : TypedTable<NFY_ScheduleTypeRow>
        {
            public NFY_ScheduleTypeDataTable() : base("NFY_ScheduleType")
            {
                AddColumn("ScheduleTypeID", typeof(long), true);
                AddColumn("Name", typeof(string));
            }
        }

        [Serializable]
        public class NFY_ScheduleOccurrenceTargetDataTable : TypedTable<NFY_ScheduleOccurrenceTargetRow>
        {
            public NFY_ScheduleOccurrenceTargetDataTable() : base("NFY_ScheduleOccurrenceTarget")
            {
                AddColumn("ScheduleOccurrenceTargetID", typeof(long), true);
                AddColumn("Name", typeof(string));
            }
        }

        [Serializable]
        public class NFY_NotificationTypeDataTable : TypedTable<NFY_NotificationTypeRow>
        {
            public NFY_NotificationTypeDataTable() : base("NFY_NotificationType")
            {
                AddColumn("NotificationTypeID", typeof(long), true);
                AddColumn("Type", typeof(string));
            }
        }

        [Serializable]
        public class NFY_NotificationTypeMetadataDataTable : TypedTable<NFY_NotificationTypeMetadataRow>
        {
            public NFY_NotificationTypeMetadataDataTable() : base("NFY_NotificationTypeMetadata")
            {
                // Holds the NotificationTypeID of an NFY_NotificationType row; unlike the ID
                // columns of the other three tables it is added without the third argument true.
                AddColumn("NotificationTypeID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("DefaultValuePropertyName", typeof(string));
            }
        }

        /// <summary>Bound by the schedule editor's type list only (ScheduleTypeID, Name).</summary>
        public class NFY_ScheduleTypeRow : TypedRow
        {
            public NFY_ScheduleTypeRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        /// <summary>Bound by the schedule editor's occurrence list only (ScheduleOccurrenceTargetID, Name).</summary>
        public class NFY_ScheduleOccurrenceTargetRow : TypedRow
        {
            public NFY_ScheduleOccurrenceTargetRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class NFY_NotificationTypeRow : TypedRow
        {
            public NFY_NotificationTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long NotificationTypeID
            {
                get { return Get<long>("NotificationTypeID"); }
                set { Set("NotificationTypeID", value); }
            }

            public string Type
            {
                get { return Get<string>("Type"); }
                set { Set("Type", value); }
            }
        }

        public class NFY_NotificationTypeMetadataRow : TypedRow
        {
            public NFY_NotificationTypeMetadataRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long NotificationTypeID
            {
                get { return Get<long>("NotificationTypeID"); }
                set { Set("NotificationTypeID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string DefaultValuePropertyName
            {
                get { return Get<string>("DefaultValuePropertyName"); }
                set { Set("DefaultValuePropertyName", value); }
            }

            /// <summary>
            /// DefaultValuePropertyName is the only column in this file with a null test; call it
            /// before reading the property so a missing default is told apart from a stored value.
            /// </summary>
            public bool IsDefaultValuePropertyNameNull()
            {
                return IsNull("DefaultValuePropertyName");
            }
        }
    }
}
