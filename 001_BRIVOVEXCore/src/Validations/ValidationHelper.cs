using System.Data;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// Turns a payload's ValidationCollection into the viewer's dsdValidation.
    /// </summary>
    public class ValidationHelper
    {
        /// <summary>
        /// One Validation row per finding (its key as the name, the text it carries as the
        /// description), with a reference to the finding's table, column and row so the viewer can go
        /// to the field. The data, keys and language only name the caller's editor; each finding
        /// carries its own.
        /// </summary>
        public dsdValidation FormatValidations(DataSet data, ValidationCollection list, string applicationKey, string editorKey, string language = "")
        {
            dsdValidation result = new dsdValidation();
            foreach (ValidationPayload item in list.ValidationItems)
            {
                dsdValidation.ValidationRow row = result.AddValidation(item.ValidationLevel, item.ValidationKey, item.ValidationText);
                // Findings such as "Locked" point at no cell.
                if (!string.IsNullOrEmpty(item.TableName))
                    result.ValidationRef.AddValidationRefRow(row, item.TableName, item.ColumnName, item.RowIndex, item.ControlName);
            }
            return result;
        }
    }
}
