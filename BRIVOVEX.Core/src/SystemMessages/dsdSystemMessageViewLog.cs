/*
 * Defines a typed DataSet with one table, SystemMessageViewLog. Each row records that a user
 * dismissed one version of a system message: the user, the message, the message's modification
 * time, when it was viewed and when the record was created. Rows are built through
 * AddSystemMessageViewLogRow, and the row class exposes no typed properties.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// A user's "do not show again" record for one version (modification time) of a system message.
    /// </summary>
    [Serializable]
    public class dsdSystemMessageViewLog : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSystemMessageViewLog()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSystemMessageViewLog(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSystemMessageViewLog";
            Tables.Add(new SystemMessageViewLogDataTable());
        }

        public SystemMessageViewLogDataTable SystemMessageViewLog
        {
            get { return (SystemMessageViewLogDataTable)Tables["SystemMessageViewLog"]; }
        }

        [Serializable]
        public class SystemMessageViewLogDataTable : TypedTable<SystemMessageViewLogRow>
        {
            /// <summary>
            /// No relation or constraint links this table to the message sets; UserID and
            /// SystemMessageID are plain long values.
            /// </summary>
            public SystemMessageViewLogDataTable() : base("SystemMessageViewLog")
            {
                AddColumn("UserID", typeof(long));
                AddColumn("SystemMessageID", typeof(long));
                AddColumn("SystemMessageModifiedOn", typeof(DateTime));
                AddColumn("ViewedOn", typeof(DateTime));
                AddColumn("CreatedOn", typeof(DateTime));
            }

            /// <summary>
            /// Passes the five values in the column order of the constructor: user, message,
            /// message version, viewed time, created time. Reordering the columns above without
            /// changing this call would put values into the wrong columns, or throw where a value
            /// does not convert to the column type.
            /// </summary>
            public SystemMessageViewLogRow AddSystemMessageViewLogRow(long UserID, long SystemMessageID, DateTime SystemMessageModifiedOn, DateTime ViewedOn, DateTime CreatedOn)
            {
                return AddRow(UserID, SystemMessageID, SystemMessageModifiedOn, ViewedOn, CreatedOn);
            }
        }

        public class SystemMessageViewLogRow : TypedRow
        {
            public SystemMessageViewLogRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
