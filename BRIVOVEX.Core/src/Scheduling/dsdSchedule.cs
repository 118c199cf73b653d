/*
 * Defines the schedule set: one NFY_Schedule row per schedule and any number of
 * NFY_ScheduleExecuteDay rows for it, linked by ScheduleID through a named relation. The default
 * constructor adds both tables and then the relation. The typed rows read and write columns by
 * name, offer Is...Null and Set...Null pairs for columns that may be empty, and reach a schedule's
 * day rows through the same relation name. For example, a schedule with ScheduleID 7 that runs
 * Monday and Friday has day rows (7, 1) and (7, 5).
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Scheduling
{
    /// <summary>
    /// A schedule (NFY_Schedule: its type 1 to 5, lifetime, run window or day, interval) and the
    /// weekdays it runs on (NFY_ScheduleExecuteDay, 1 = Monday to 7 = Sunday).
    /// </summary>
    [Serializable]
    public class dsdSchedule : DataSet
    {
        /// <summary>
        /// IncludeSchema by default, so a serialized schedule set carries its column definitions
        /// with its data.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSchedule()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSchedule(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSchedule";
            Tables.Add(new NFY_ScheduleDataTable());
            Tables.Add(new NFY_ScheduleExecuteDayDataTable());
            // Runs after both tables are added, because the table properties look them up by name,
            // and its name must match the one GetScheduleExecuteDayRows passes. Relations.Add also
            // builds a unique constraint on NFY_Schedule.ScheduleID and a foreign key on the day
            // table, so a day row needs a ScheduleID that some schedule row holds, and deleting a
            // schedule deletes its days by default. The two ScheduleID columns must share a data
            // type, or the add throws.
            Relations.Add("FK_NFY_Schedule_NFY_ScheduleExecuteDay", NFY_Schedule.Columns["ScheduleID"], NFY_ScheduleExecuteDay.Columns["ScheduleID"]);
        }

        public NFY_ScheduleDataTable NFY_Schedule
        {
            get { return (NFY_ScheduleDataTable)Tables["NFY_Schedule"]; }
        }

        public NFY_ScheduleExecuteDayDataTable NFY_ScheduleExecuteDay
        {
            get { return (NFY_ScheduleExecuteDayDataTable)Tables["NFY_ScheduleExecuteDay"]; }
        }

        [Serializable]
        public class NFY_ScheduleDataTable : TypedTable<NFY_ScheduleRow>
        {
            public NFY_ScheduleDataTable() : base("NFY_Schedule")
            {
                // Goes in first as the identity column; AddNFY_ScheduleRow relies on this
                // position.
                AddIdentity("ScheduleID");
                // Holds a ScheduleType value, from 1 for TimeInterval through 5 for Weekly.
                AddColumn("ScheduleTypeID", typeof(long));
                AddColumn("ScheduleLifetimeStart", typeof(DateTime));
                AddColumn("ScheduleLifetimeEnd", typeof(DateTime));
                AddColumn("ExecutionInterval", typeof(int));
                AddColumn("FG_RunWindowStart", typeof(DateTime));
                AddColumn("FG_RunWindowEnd", typeof(DateTime));
                AddColumn("EXD_RunWindowStart", typeof(DateTime));
                AddColumn("EXM_DayOfMonth", typeof(int));
                AddColumn("EXM_OccurrenceNum", typeof(int));
                AddColumn("ScheduleOccurrenceTargetID", typeof(long));
                AddColumn("EXW_RunOnDayname", typeof(int));
                AddColumn("ScheduleName", typeof(string));
                // ScheduleDescription, IsActive, ProfileID, CreatedBy through ModifiedOn and
                // IsDeleted have no typed properties on NFY_ScheduleRow; they are filled by
                // position through AddNFY_ScheduleRow or read and written by column name.
                AddColumn("ScheduleDescription", typeof(string));
                AddColumn("IsActive", typeof(bool));
                AddColumn("NextRunTimeDate", typeof(DateTime));
                AddColumn("ProfileID", typeof(long));
                AddColumn("CreatedBy", typeof(string));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("ModifiedBy", typeof(string));
                AddColumn("ModifiedOn", typeof(DateTime));
                AddColumn("IsDeleted", typeof(bool));
                AddColumn("ExclusionDateStart", typeof(DateTime));
                AddColumn("ExclusionDateEnd", typeof(DateTime));
                AddColumn("ExclusionTimeStart", typeof(DateTime));
                AddColumn("ExclusionTimeEnd", typeof(DateTime));
                AddColumn("RunOnOrAfterTime", typeof(DateTime));
            }

            public NFY_ScheduleRow AddNFY_ScheduleRow(long ScheduleTypeID, DateTime ScheduleLifetimeStart, DateTime ScheduleLifetimeEnd, int ExecutionInterval, DateTime FG_RunWindowStart, DateTime FG_RunWindowEnd, DateTime EXD_RunWindowStart, int EXM_DayOfMonth, int EXM_OccurrenceNum, long ScheduleOccurrenceTargetID, int EXW_RunOnDayname, string ScheduleName, string ScheduleDescription, bool IsActive, DateTime NextRunTimeDate, long ProfileID, string CreatedBy, DateTime CreatedOn, string ModifiedBy, DateTime ModifiedOn, bool IsDeleted, DateTime ExclusionDateStart, DateTime ExclusionDateEnd, DateTime ExclusionTimeStart, DateTime ExclusionTimeEnd, DateTime RunOnOrAfterTime)
            {
                // The leading null fills the ScheduleID slot added by AddIdentity, and the
                // remaining arguments follow the constructor's column order one for one, so
                // adding, dropping or reordering a column means changing this call and its
                // parameter list. DateTime and int parameters cannot carry null, so to leave an
                // optional column empty, call its Set...Null method on the returned row.
                return AddRow(null, ScheduleTypeID, ScheduleLifetimeStart, ScheduleLifetimeEnd, ExecutionInterval, FG_RunWindowStart, FG_RunWindowEnd, EXD_RunWindowStart, EXM_DayOfMonth, EXM_OccurrenceNum, ScheduleOccurrenceTargetID, EXW_RunOnDayname, ScheduleName, ScheduleDescription, IsActive, NextRunTimeDate, ProfileID, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, IsDeleted, ExclusionDateStart, ExclusionDateEnd, ExclusionTimeStart, ExclusionTimeEnd, RunOnOrAfterTime);
            }
        }

        [Serializable]
        public class NFY_ScheduleExecuteDayDataTable : TypedTable<NFY_ScheduleExecuteDayRow>
        {
            public NFY_ScheduleExecuteDayDataTable() : base("NFY_ScheduleExecuteDay")
            {
                // The foreign key side of the relation: each value must match a ScheduleID in
                // NFY_Schedule while constraints are enforced.
                AddColumn("ScheduleID", typeof(long));
                // Nothing here keeps one weekday from being added twice for the same schedule; the
                // relation only checks ScheduleID.
                AddColumn("ScheduleDayListID", typeof(long));
            }

            public NFY_ScheduleExecuteDayRow AddNFY_ScheduleExecuteDayRow(NFY_ScheduleRow parentNFY_ScheduleRowByFK_NFY_Schedule_NFY_ScheduleExecuteDay, long ScheduleDayListID)
            {
                // Copies the parent's ScheduleID, so the parent must already hold its ID, and that
                // ID must be one the foreign key can find in NFY_Schedule; a null parent throws
                // NullReferenceException here.
                return AddRow(parentNFY_ScheduleRowByFK_NFY_Schedule_NFY_ScheduleExecuteDay.ScheduleID, ScheduleDayListID);
            }

            public void RemoveNFY_ScheduleExecuteDayRow(NFY_ScheduleExecuteDayRow row)
            {
                // Rows.Remove drops the row from the collection instead of marking it Deleted, so
                // GetChanges and a data adapter update see no deletion for it.
                Rows.Remove(row);
            }
        }

        /// <summary>
        /// Typed view of one schedule: each property reads or writes the column of its name through
        /// Get and Set, so a property and its column must keep the same name.
        /// </summary>
        public class NFY_ScheduleRow : TypedRow
        {
            public NFY_ScheduleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ScheduleID
            {
                // Read through Get<long>; AddNFY_ScheduleExecuteDayRow copies this value into each
                // new day row.
                get { return Get<long>("ScheduleID"); }
                set { Set("ScheduleID", value); }
            }

            public long ScheduleTypeID
            {
                get { return Get<long>("ScheduleTypeID"); }
                set { Set("ScheduleTypeID", value); }
            }

            public DateTime ScheduleLifetimeStart
            {
                get { return Get<DateTime>("ScheduleLifetimeStart"); }
                set { Set("ScheduleLifetimeStart", value); }
            }

            public DateTime ScheduleLifetimeEnd
            {
                get { return Get<DateTime>("ScheduleLifetimeEnd"); }
                set { Set("ScheduleLifetimeEnd", value); }
            }

            public int ExecutionInterval
            {
                get { return Get<int>("ExecutionInterval"); }
                set { Set("ExecutionInterval", value); }
            }

            public DateTime FG_RunWindowStart
            {
                get { return Get<DateTime>("FG_RunWindowStart"); }
                set { Set("FG_RunWindowStart", value); }
            }

            public DateTime FG_RunWindowEnd
            {
                get { return Get<DateTime>("FG_RunWindowEnd"); }
                set { Set("FG_RunWindowEnd", value); }
            }

            public DateTime EXD_RunWindowStart
            {
                get { return Get<DateTime>("EXD_RunWindowStart"); }
                set { Set("EXD_RunWindowStart", value); }
            }

            public int EXM_DayOfMonth
            {
                get { return Get<int>("EXM_DayOfMonth"); }
                set { Set("EXM_DayOfMonth", value); }
            }

            public int EXM_OccurrenceNum
            {
                get { return Get<int>("EXM_OccurrenceNum"); }
                set { Set("EXM_OccurrenceNum", value); }
            }

            public long ScheduleOccurrenceTargetID
            {
                get { return Get<long>("ScheduleOccurrenceTargetID"); }
                set { Set("ScheduleOccurrenceTargetID", value); }
            }

            public string ScheduleName
            {
                get { return Get<string>("ScheduleName"); }
                set { Set("ScheduleName", value); }
            }

            public DateTime NextRunTimeDate
            {
                get { return Get<DateTime>("NextRunTimeDate"); }
                set { Set("NextRunTimeDate", value); }
            }

            public DateTime ExclusionDateStart
            {
                get { return Get<DateTime>("ExclusionDateStart"); }
                set { Set("ExclusionDateStart", value); }
            }

            public DateTime ExclusionDateEnd
            {
                get { return Get<DateTime>("ExclusionDateEnd"); }
                set { Set("ExclusionDateEnd", value); }
            }

            public DateTime ExclusionTimeStart
            {
                get { return Get<DateTime>("ExclusionTimeStart"); }
                set { Set("ExclusionTimeStart", value); }
            }

            public DateTime ExclusionTimeEnd
            {
                get { return Get<DateTime>("ExclusionTimeEnd"); }
                set { Set("ExclusionTimeEnd", value); }
            }

            public DateTime RunOnOrAfterTime
            {
                get { return Get<DateTime>("RunOnOrAfterTime"); }
                set { Set("RunOnOrAfterTime", value); }
            }

            /// <summary>
            /// Follows the relation by its name, so renaming FK_NFY_Schedule_NFY_ScheduleExecuteDay
            /// in InitializeDerivedDataSet without changing it here breaks this call; for
            /// ScheduleID 7 with days (7, 1) and (7, 5), it returns those two rows.
            /// </summary>
            public NFY_ScheduleExecuteDayRow[] GetScheduleExecuteDayRows()
            {
                return Children<NFY_ScheduleExecuteDayRow>("FK_NFY_Schedule_NFY_ScheduleExecuteDay");
            }

            /// <summary>
            /// Test before reading ScheduleLifetimeStart when the column may be empty;
            /// SetScheduleLifetimeStartNull below is the matching way to empty it.
            /// </summary>
            public bool IsScheduleLifetimeStartNull()
            {
                return IsNull("ScheduleLifetimeStart");
            }

            /// <summary>
            /// Empties the column by passing null to Set; every Set...Null method of this row
            /// follows the same pattern.
            /// </summary>
            public void SetScheduleLifetimeStartNull()
            {
                Set("ScheduleLifetimeStart", null);
            }

            public bool IsScheduleLifetimeEndNull()
            {
                return IsNull("ScheduleLifetimeEnd");
            }

            public void SetScheduleLifetimeEndNull()
            {
                Set("ScheduleLifetimeEnd", null);
            }

            /// <summary>
            /// ExecutionInterval has this null test but no null setter on the row.
            /// </summary>
            public bool IsExecutionIntervalNull()
            {
                return IsNull("ExecutionInterval");
            }

            public bool IsFG_RunWindowStartNull()
            {
                return IsNull("FG_RunWindowStart");
            }

            public void SetFG_RunWindowStartNull()
            {
                Set("FG_RunWindowStart", null);
            }

            public bool IsFG_RunWindowEndNull()
            {
                return IsNull("FG_RunWindowEnd");
            }

            public void SetFG_RunWindowEndNull()
            {
                Set("FG_RunWindowEnd", null);
            }

            public bool IsEXD_RunWindowStartNull()
            {
                return IsNull("EXD_RunWindowStart");
            }

            public void SetEXD_RunWindowStartNull()
            {
                Set("EXD_RunWindowStart", null);
            }

            public bool IsEXM_DayOfMonthNull()
            {
                return IsNull("EXM_DayOfMonth");
            }

            public void SetEXM_DayOfMonthNull()
            {
                Set("EXM_DayOfMonth", null);
            }

            public bool IsEXM_OccurrenceNumNull()
            {
                return IsNull("EXM_OccurrenceNum");
            }

            public void SetEXM_OccurrenceNumNull()
            {
                Set("EXM_OccurrenceNum", null);
            }

            public bool IsScheduleOccurrenceTargetIDNull()
            {
                return IsNull("ScheduleOccurrenceTargetID");
            }

            public void SetScheduleOccurrenceTargetIDNull()
            {
                Set("ScheduleOccurrenceTargetID", null);
            }

            /// <summary>
            /// The only typed member for EXW_RunOnDayname; reading it or testing it for null goes
            /// through the column name.
            /// </summary>
            public void SetEXW_RunOnDaynameNull()
            {
                Set("EXW_RunOnDayname", null);
            }

            /// <summary>
            /// NextRunTimeDate can be emptied here but has no null test on the row; check it by
            /// column name before reading the typed property.
            /// </summary>
            public void SetNextRunTimeDateNull()
            {
                Set("NextRunTimeDate", null);
            }

            /// <summary>
            /// The exclusion range spans four columns, each with its own test and null setter, so
            /// any of them can be left empty independently of the others.
            /// </summary>
            public bool IsExclusionDateStartNull()
            {
                return IsNull("ExclusionDateStart");
            }

            public void SetExclusionDateStartNull()
            {
                Set("ExclusionDateStart", null);
            }

            public bool IsExclusionDateEndNull()
            {
                return IsNull("ExclusionDateEnd");
            }

            public void SetExclusionDateEndNull()
            {
                Set("ExclusionDateEnd", null);
            }

            public bool IsExclusionTimeStartNull()
            {
                return IsNull("ExclusionTimeStart");
            }

            public void SetExclusionTimeStartNull()
            {
                Set("ExclusionTimeStart", null);
            }

            public bool IsExclusionTimeEndNull()
            {
                return IsNull("ExclusionTimeEnd");
            }

            public void SetExclusionTimeEndNull()
            {
                Set("ExclusionTimeEnd", null);
            }

            /// <summary>
            /// The last optional column of the row; as with the others, read its typed getter only
            /// after this returns false.
            /// </summary>
            public bool IsRunOnOrAfterTimeNull()
            {
                return IsNull("RunOnOrAfterTime");
            }

            public void SetRunOnOrAfterTimeNull()
            {
                Set("RunOnOrAfterTime", null);
            }
        }

        /// <summary>
        /// A day row: its ScheduleID links it to its schedule and has no typed property here, so it
        /// is read by column name.
        /// </summary>
        public class NFY_ScheduleExecuteDayRow : TypedRow
        {
            public NFY_ScheduleExecuteDayRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ScheduleDayListID
            {
                // Read through Get<long>, so the weekday comes back as a long, a value from 1 to
                // 7.
                get { return Get<long>("ScheduleDayListID"); }
                set { Set("ScheduleDayListID", value); }
            }
        }
    }
}
