using System;
using System.Data;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Scheduling
{
    /// <summary>
    /// A schedule's run history. ScheduleData holds it without sending it, and nothing reads its
    /// tables, so it has none.
    /// </summary>
    [Serializable]
    public class dsdScheduleHistory : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdScheduleHistory()
        {
            InitializeDerivedDataSet();
        }

        protected dsdScheduleHistory(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdScheduleHistory";
        }
    }
}
