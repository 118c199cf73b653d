/*
 * Exercises ValidationCollection and ValidationHelper against a one-table DataSet whose table and
 * column names match those the findings carry. The first test shows ClearValidation dropping
 * findings for one row and column. The second registers FakeValidation, which returns the message
 * rows the test sets and records its arguments. It then runs FormatValidations to see how each
 * finding's text is chosen, how cells become ValidationRef rows, and how column errors are written
 * back onto the table's rows.
 */
using System;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Validations;
using BRIVOVEX.Core.Validations.Admin;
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
        /// <summary>
        /// Findings name their table and columns by string, so the table is called Validation with
        /// matching columns; it sits in a DataSet because FormatValidations takes one.
        /// </summary>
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
            // A and B sit on row 0 in different columns, and C sits on row 1 in A's column, so
            // only A matches the cell cleared below.
            list.AddValidation("SBNET", "ValidationAdmin", "A", "Validation", 0, "ValidationKey", ValidationType.Error);
            list.AddValidation("SBNET", "ValidationAdmin", "B", "Validation", 0, "ValidationText", ValidationType.Error);
            list.AddValidation("SBNET", "ValidationAdmin", "C", "Validation", 1, "ValidationKey", ValidationType.Error);

            // The row is passed as a DataRow while findings hold an index, and only A goes, so the
            // row is matched at position 0 and the column must match as well.
            list.ClearValidation(first, "ValidationKey");

            Assert.Equal("B,C", string.Join(",", list.ValidationItems.Select(x => x.ValidationKey)));
        }

        [Fact]
        public void FindingsTakeTheEditorsMessageElseTheirOwnTextAndMarkTheirCells()
        {
            Fakes.Use(typeof(IValidation), typeof(FakeValidation));
            FakeValidation.Messages = new dsdValidationData();
            // The only message row is keyed by SBNET, ValidationAdmin and ValidationKey_Required,
            // so only the first finding has an editor message.
            FakeValidation.Messages.Validation.Rows.Add("SBNET", "ValidationAdmin", "ValidationKey_Required", "EN", "Enter a validation name.");
            DataTable table = NewValidationTable();
            table.Rows.Add("", "");
            table.Rows.Add("", "");
            var list = new ValidationCollection();
            list.AddValidation("SBNET", "ValidationAdmin", "ValidationKey_Required", "Validation", 0, "ValidationKey", ValidationType.Error, "Validation Name is required.");
            // This finding's key has no message row, so its own text is used; the last argument
            // becomes its control name.
            list.AddValidation("SBNET", "ValidationAdmin", "ValidationText_Required", "Validation", 1, "ValidationText", ValidationType.Warning, "Text is required.", false, false, "txtValidationText");
            // Added directly, with no table, row or column, it gives a finding but no
            // ValidationRef row.
            list.ValidationItems.Add(new ValidationPayload { ValidationKey = "Locked", ValidationText = "Locked by jdoe", ValidationLevel = ValidationType.Information });

            dsdValidation result = new ValidationHelper().FormatValidations(table.DataSet, list, "SBNET", "ValidationAdmin", "");

            // FormatValidations asks the service for the non-server messages of the application
            // and editor it was given.
            Assert.Equal("SBNET|ValidationAdmin|False", FakeValidation.Asked);
            // Each finding's Type is the first letter of its level, E, W or I, and its text is the
            // editor's message where one exists.
            Assert.Equal("E:Enter a validation name.|W:Text is required.|I:Locked by jdoe", string.Join("|", result.Validation.Select(x => x.Type + ":" + x.Description)));
            // Only the two findings tied to a cell produce reference rows; the first has no
            // control name and shows as empty.
            Assert.Equal("Validation.ValidationKey.0.|Validation.ValidationText.1.txtValidationText", string.Join("|", result.ValidationRef.Select(x => x.TableName + "." + x.ColumnName + "." + x.RowOrdinal + "." + x["ControlName"])));
            // Column errors carry the chosen text, so row 0 gets the editor's message rather than
            // the finding's own.
            Assert.Equal("Enter a validation name.", table.Rows[0].GetColumnError("ValidationKey"));
            Assert.Equal("Text is required.", table.Rows[1].GetColumnError("ValidationText"));
            // The Error-level finding is enough to make HasValidationErrors true.
            Assert.True(result.HasValidationErrors());
        }
    }

    /// <summary>A validation service that answers every editor with the messages the test sets and keeps what it was asked.</summary>
    public class FakeValidation : IValidation
    {
        /// <summary>
        /// Static, since the test holds only the fake's type and sets and reads these values
        /// without an instance.
        /// </summary>
        public static dsdValidationData Messages = new dsdValidationData();
        public static string Asked;

        public dsdValidationData GetValidationsByAppEditor(string Token, string ApplicationName, string EditorName, bool IsServerValidation = false)
        {
            Asked = ApplicationName + "|" + EditorName + "|" + IsServerValidation;
            return Messages;
        }

        public dsdValidationData GetAllValidationsByApp(string Token, string ApplicationName) { throw new NotSupportedException(); }
        public dsdValidationData GetValidationsByAppEditorKey(string Token, string ApplicationName, string EditorName, string ValidationKey) { throw new NotSupportedException(); }
        public dsdValidationReference LoadReferenceData(string Token) { throw new NotSupportedException(); }
        public ValidationEditorPayload Load(string Token, string ApplicationName, string EditorName, string ValidationKey, bool ReadOnly) { throw new NotSupportedException(); }
        public ValidationEditorPayload Save(string Token, ValidationEditorPayload Data, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public bool Delete(string Token, string ApplicationName, string EditorName, string ValidationKey) { throw new NotSupportedException(); }
        public void Unlock(string Token, string LockToken) { throw new NotSupportedException(); }
        public bool SaveModuleRecord(string Token, dsdValidationReference Data) { throw new NotSupportedException(); }
        public bool SaveEditorRecord(string Token, dsdValidationReference Data) { throw new NotSupportedException(); }
    }
}
