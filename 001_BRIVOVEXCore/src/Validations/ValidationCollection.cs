using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// The validation findings a service payload carries: each keyed by application, editor and
    /// validation key, and placed on a table, row index and column of the payload's data set.
    /// ValidationHelper turns them into the viewer's dsdValidation.
    /// </summary>
    [DataContract]
    public class ValidationCollection
    {
        [DataMember]
        public List<ValidationPayload> ValidationItems = new List<ValidationPayload>();

        /// <summary>
        /// Adds a finding; DefaultText is its message until the text is looked up. The three values
        /// after it are kept as given; no caller shows what they mean.
        /// </summary>
        public void AddValidation(string ApplicationKey, string EditorKey, string ValidationKey, string TableName, int RowIndex, string ColumnName, ValidationType ValidationLevel,
            string DefaultText = "", bool Unnamed1 = false, bool Unnamed2 = false, string Unnamed3 = "", params ValidationToken[] Tokens)
        {
            ValidationItems.Add(new ValidationPayload
            {
                ApplicationKey = ApplicationKey,
                EditorKey = EditorKey,
                ValidationKey = ValidationKey,
                TableName = TableName,
                RowIndex = RowIndex,
                ColumnName = ColumnName,
                ValidationLevel = ValidationLevel,
                ValidationText = DefaultText,
                Unnamed1 = Unnamed1,
                Unnamed2 = Unnamed2,
                Unnamed3 = Unnamed3,
                Tokens = Tokens
            });
        }

        /// <summary>Removes every finding on the given row and column, as callers clear before they check again.</summary>
        public void ClearValidation(DataRow Row, string ColumnName)
        {
            string tableName = Row.Table.TableName;
            int rowIndex = Row.Table.Rows.IndexOf(Row);
            ValidationItems.RemoveAll(x => x.TableName == tableName && x.RowIndex == rowIndex && x.ColumnName == ColumnName);
        }
    }

    /// <summary>One validation finding; services report a record locked elsewhere as the key "Locked".</summary>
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
        public bool Unnamed1;
        [DataMember]
        public bool Unnamed2;
        [DataMember]
        public string Unnamed3;
        [DataMember]
        public ValidationToken[] Tokens;
    }

    /// <summary>A value that goes with a finding; callers pass none so far.</summary>
    [DataContract]
    public class ValidationToken
    {
    }
}
