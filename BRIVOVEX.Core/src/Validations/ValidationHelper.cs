using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// Turns a payload's ValidationCollection into the viewer's dsdValidation. A finding's text is
    /// the message kept for its key under the given application and editor (read through
    /// IValidation once per helper), else the text the finding carries. The cells the findings
    /// point at get the text as their column error.
    /// </summary>
    public class ValidationHelper
    {
        private Dictionary<string, dsdValidationData> _messages = new Dictionary<string, dsdValidationData>();

        /// <summary>
        /// One Validation row per finding (its key as the name, its text as the description), with a
        /// reference to the finding's table, column and row so the viewer can go to the field. An
        /// empty language takes the message of any language.
        /// </summary>
        public dsdValidation FormatValidations(DataSet data, ValidationCollection list, string applicationKey, string editorKey, string language = "")
        {
            dsdValidation result = new dsdValidation();
            foreach (ValidationPayload item in list.ValidationItems)
            {
                string text = GetMessageText(applicationKey, editorKey, item, language);
                if (string.IsNullOrEmpty(text))
                    text = item.ValidationText;

                dsdValidation.ValidationRow row = result.AddValidation(item.ValidationLevel, item.ValidationKey, text);
                // Findings such as "Locked" point at no cell.
                if (!string.IsNullOrEmpty(item.TableName))
                    result.ValidationRef.AddValidationRefRow(row, item.TableName, item.ColumnName, item.RowIndex, item.ControlName);
            }

            result.SetRowErrors(data, false);
            return result;
        }

        private string GetMessageText(string applicationKey, string editorKey, ValidationPayload item, string language)
        {
            string key = applicationKey + "|" + editorKey + "|" + item.IsServerValidation;
            dsdValidationData messages;
            if (!_messages.TryGetValue(key, out messages))
            {
                messages = WCF.Create<IValidation>().GetValidationsByAppEditor(Cache.SessionToken, applicationKey, editorKey, item.IsServerValidation);
                _messages[key] = messages;
            }

            return messages.Validation
                .Where(x => x.RowState != DataRowState.Deleted && x.ValidationKey == item.ValidationKey && (language == "" || x.Language == language))
                .Select(x => x.ValidationText)
                .FirstOrDefault();
        }
    }
}
