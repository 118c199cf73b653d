using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// One validation finding: the message it names (application, editor and key), its level and
    /// text, and the cell it points at (table, row index, column and the control showing it).
    /// </summary>
    [DataContract]
    public class ValidationPayload
    {
        [DataMember]
        public string ApplicationKey;
        [DataMember]
        public string EditorKey;
        [DataMember]
        public string ValidationKey;
        [DataMember]
        public string TableName;
        [DataMember]
        public int RowIndex;
        [DataMember]
        public string ColumnName;
        [DataMember]
        public ValidationType ValidationLevel;
        [DataMember]
        public string ValidationText;
        [DataMember]
        public bool IsServerValidation;
        [DataMember]
        public bool ShowHelp;
        [DataMember]
        public string ControlName;
    }
}
