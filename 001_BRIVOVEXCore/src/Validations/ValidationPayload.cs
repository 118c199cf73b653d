using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// One validation finding of a ValidationCollection: its keys, the data cell it points at, its
    /// level and its text.
    /// </summary>
    [DataContract]
    public class ValidationPayload
    {
        [DataMember]
        public string ApplicationKey { get; set; }

        [DataMember]
        public string EditorKey { get; set; }

        [DataMember]
        public string ValidationKey { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public int RowOrdinal { get; set; }

        [DataMember]
        public string ColumnName { get; set; }

        [DataMember]
        public ValidationType ValidationLevel { get; set; }

        [DataMember]
        public string ValidationText { get; set; }
    }
}
