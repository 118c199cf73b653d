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
        /// One Validation row per finding (its key as the name, its text as the description), with a
        /// reference to the finding's table, column and row so the viewer can go to the field. Data,
        /// the keys and the last value only name the caller's data and editor; each finding carries
        /// its own.
        /// </summary>
        public dsdValidation FormatValidations(DataSet Data, ValidationCollection Validations, string ApplicationKey, string EditorKey, string Unnamed1 = "")
        {
            dsdValidation result = new dsdValidation();
            foreach (ValidationPayload item in Validations.ValidationItems)
            {
                dsdValidation.ValidationRow validation = result.AddValidation(item.ValidationLevel, item.ValidationKey, item.ValidationText);
                if (!string.IsNullOrEmpty(item.TableName))
                    result.ValidationRef.AddValidationRefRow(validation, item.TableName, item.ColumnName, item.RowIndex, null);
            }
            return result;
        }
    }
}
