using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// The validation findings that travel with a payload between client and server, each keyed by
    /// application, editor and validation key and located by table, row ordinal and column. A lock
    /// held elsewhere comes back as an item with the key "Locked".
    /// </summary>
    [DataContract]
    public class ValidationCollection
    {
        [DataMember]
        public List<ValidationPayload> ValidationItems = new List<ValidationPayload>();

        public ValidationPayload AddValidation(string ApplicationKey, string EditorKey, string ValidationKey, string TableName, int RowOrdinal, string ColumnName, ValidationType ValidationLevel, string ValidationText = "")
        {
            var item = new ValidationPayload()
            {
                ApplicationKey = ApplicationKey,
                EditorKey = EditorKey,
                ValidationKey = ValidationKey,
                TableName = TableName,
                RowOrdinal = RowOrdinal,
                ColumnName = ColumnName,
                ValidationLevel = ValidationLevel,
                ValidationText = ValidationText
            };
            ValidationItems.Add(item);
            return item;
        }

        /// <summary>
        /// Removes every finding on this row's column, so that a check can run again from clean.
        /// </summary>
        public void ClearValidation(DataRow row, string ColumnName)
        {
            string tableName = row.Table.TableName;
            int rowOrdinal = row.Table.Rows.IndexOf(row);
            ValidationItems.RemoveAll(x => x.TableName == tableName && x.RowOrdinal == rowOrdinal && x.ColumnName == ColumnName);
        }
    }
}
