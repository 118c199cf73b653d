using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.BIE
{
    /// <summary>
    /// The case data a flowchart's steps are designed against: the diagram editor hands it to each
    /// step shape for its table list (Start) and filter editor (Loop, table RIV_Case).
    /// </summary>
    [Serializable]
    public class dsdBIECase : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdBIECase()
        {
            InitializeDerivedDataSet();
        }

        protected dsdBIECase(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdBIECase";
            Tables.Add(new RIV_CaseDataTable());
        }

        [Serializable]
        public class RIV_CaseDataTable : TypedTable<RIV_CaseRow>
        {
            public RIV_CaseDataTable() : base("RIV_Case")
            {
            }
        }

        public class RIV_CaseRow : TypedRow
        {
            public RIV_CaseRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
