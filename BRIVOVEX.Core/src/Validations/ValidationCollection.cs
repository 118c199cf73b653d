using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// The validation findings of an editor or a service call, as they travel between client and
    /// server. A finding names its message by application, editor and key; ValidationHelper turns
    /// the list into the viewer's validation data.
    /// </summary>
    [DataContract]
    public class ValidationCollection
    {
        [DataMember]
        public List<ValidationPayload> ValidationItems = new List<ValidationPayload>();

        /// <summary>
        /// rowIndex is the row's index in its table. defaultText is shown when the message
        /// dictionary holds no text for the key.
        /// </summary>
        public void AddValidation(string applicationKey, string editorKey, string validationKey, string tableName, int rowIndex, string columnName, ValidationType validationLevel, string defaultText = "", bool isServerValidation = false, bool showHelp = false, string controlName = "", params ValidationToken[] tokens)
        {
            ValidationItems.Add(new ValidationPayload()
            {
                ApplicationKey = applicationKey,
                EditorKey = editorKey,
                ValidationKey = validationKey,
                TableName = tableName,
                RowIndex = rowIndex,
                ColumnName = columnName,
                ValidationLevel = validationLevel,
                ValidationText = defaultText,
                IsServerValidation = isServerValidation,
                ShowHelp = showHelp,
                ControlName = controlName
            });
        }

        /// <summary>
        /// Removes every finding on this row's column, so that a check can run again.
        /// </summary>
        public void ClearValidation(DataRow row, string columnName)
        {
            string tableName = row.Table.TableName;
            int rowIndex = row.Table.Rows.IndexOf(row);
            ValidationItems.RemoveAll(x => x.TableName == tableName && x.RowIndex == rowIndex && x.ColumnName == columnName);
        }
    }
}
