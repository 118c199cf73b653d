using System.Data;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Validations;
using Xunit;

namespace BRIVOVEX.Tests.Dictionary
{
    /// <summary>
    /// The validation findings that the editors (validations, parties, releases) build and show:
    /// clearing a cell's findings before a check runs again, and how findings become the viewer's
    /// validation data. ValidationManager itself cannot load under Mono (it holds WPF-typed fields).
    /// </summary>
    public class ValidationTests
    {
        private static DataTable NewValidationTable()
        {
            var data = new DataSet();
            DataTable table = data.Tables.Add("Validation");
            table.Columns.Add("ValidationKey");
            table.Columns.Add("ValidationText");
            return table;
        }

        [Fact]
        public void ClearingACellRemovesOnlyTheFindingsOnThatRowAndColumn()
        {
            DataTable table = NewValidationTable();
            DataRow first = table.Rows.Add("", "");
            table.Rows.Add("", "");
            var list = new ValidationCollection();
            list.AddValidation("SBNET", "ValidationAdmin", "A", "Validation", 0, "ValidationKey", ValidationType.Error);
            list.AddValidation("SBNET", "ValidationAdmin", "B", "Validation", 0, "ValidationText", ValidationType.Error);
            list.AddValidation("SBNET", "ValidationAdmin", "C", "Validation", 1, "ValidationKey", ValidationType.Error);

            list.ClearValidation(first, "ValidationKey");

            Assert.Equal("B,C", string.Join(",", list.ValidationItems.Select(x => x.ValidationKey)));
        }

        [Fact]
        public void FindingsBecomeValidationRowsWithTheirTextAndTheCellTheyPointAt()
        {
            var list = new ValidationCollection();
            list.AddValidation("SBNET", "ValidationAdmin", "ValidationKey_Required", "Validation", 0, "ValidationKey", ValidationType.Error, "Validation Name is required.");
            list.AddValidation("SBNET", "ValidationAdmin", "ValidationText_Required", "Validation", 1, "ValidationText", ValidationType.Warning, "Text is required.", false, false, "txtValidationText");
            list.ValidationItems.Add(new ValidationPayload { ValidationKey = "Locked", ValidationText = "Locked by jdoe", ValidationLevel = ValidationType.Information });

            dsdValidation result = new ValidationHelper().FormatValidations(NewValidationTable().DataSet, list, "SBNET", "ValidationAdmin", "");

            Assert.Equal("E:Validation Name is required.|W:Text is required.|I:Locked by jdoe", string.Join("|", result.Validation.Select(x => x.Type + ":" + x.Description)));
            Assert.Equal("Validation.ValidationKey.0.|Validation.ValidationText.1.txtValidationText", string.Join("|", result.ValidationRef.Select(x => x.TableName + "." + x.ColumnName + "." + x.RowOrdinal + "." + x["ControlName"])));
            Assert.Equal("ValidationKey_Required", result.ValidationRef[0].ValidationRow.Name);
            Assert.True(result.HasValidationErrors());
        }
    }
}
