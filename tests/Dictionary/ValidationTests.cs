using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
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
        public ValidationTests()
        {
            Fakes.Use(typeof(ISession), typeof(FakeSession));
            Fakes.Use(typeof(IValidation), typeof(FakeValidation));
            Cache.SessionToken = "validation-token";
            FakeValidation.MessageReads = 0;
        }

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
        public void FindingsTakeTheDictionaryTextElseTheirOwnAndMarkTheirCells()
        {
            DataTable table = NewValidationTable();
            DataRow row = table.Rows.Add("", "");
            var list = new ValidationCollection();
            list.AddValidation("SBNET", "ValidationAdmin", "ValidationKey_Required", "Validation", 0, "ValidationKey", ValidationType.Error, "Default text");
            list.AddValidation("SBNET", "ValidationAdmin", "ValidationText_Required", "Validation", 0, "ValidationText", ValidationType.Warning, "Text is required.", false, true, "txtValidationText");
            list.ValidationItems.Add(new ValidationPayload { ValidationKey = "Locked", ValidationText = "Locked by jdoe", ValidationLevel = ValidationType.Information });

            var helper = new ValidationHelper();
            dsdValidation result = helper.FormatValidations(table.DataSet, list, "SBNET", "ValidationAdmin", "en-US");
            helper.FormatValidations(table.DataSet, list, "SBNET", "ValidationAdmin", "en-US");

            Assert.Equal(1, FakeValidation.MessageReads);
            Assert.Equal("E:Key from the dictionary|W:Text is required.|I:Locked by jdoe", string.Join("|", result.Validation.Select(x => x.Type + ":" + x.Description)));
            Assert.Equal("ValidationKey,ValidationText", string.Join(",", result.ValidationRef.Select(x => x.ColumnName)));
            Assert.Equal("txtValidationText", result.ValidationRef[1]["ControlName"]);
            Assert.Equal("Text is required.", result.Validation[1].GetValidationHelpRows().Single().Data);
            Assert.Equal("Key from the dictionary", row.GetColumnError("ValidationKey"));
            Assert.True(result.HasValidationErrors());
        }
    }

    /// <summary>The validation service: its message dictionary.</summary>
    public class FakeValidation : IValidation
    {
        public static int MessageReads;

        public dsdValidationData GetValidationsByAppEditor(string Token, string ApplicationName, string EditorName, bool IsServerValidation)
        {
            MessageReads++;
            var data = new dsdValidationData();
            foreach (var language in new[] { "de-DE", "en-US" })
            {
                var row = data.Validation.NewTypedRow();
                row.ValidationApplicationKey = ApplicationName;
                row.ValidationEditorKey = EditorName;
                row.ValidationKey = "ValidationKey_Required";
                row.Language = language;
                row.ValidationText = language == "en-US" ? "Key from the dictionary" : "Schlüssel";
                data.Validation.Rows.Add(row);
            }
            return data;
        }

        public dsdValidationData GetAllValidationsByApp(string Token, string ApplicationName) { throw new NotSupportedException(); }
        public dsdValidationData GetValidationsByAppEditorKey(string Token, string ApplicationName, string EditorName, string ValidationKey) { throw new NotSupportedException(); }
        public ValidationEditorPayload Load(string Token, string ApplicationName, string EditorName, string ValidationKey, bool ReadOnly) { throw new NotSupportedException(); }
        public ValidationEditorPayload Save(string Token, ValidationEditorPayload Data, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public bool Delete(string Token, string ApplicationName, string EditorName, string ValidationKey) { throw new NotSupportedException(); }
        public void Unlock(string Token, string LockToken) { throw new NotSupportedException(); }
        public dsdValidationReference LoadReferenceData(string Token) { throw new NotSupportedException(); }
        public bool SaveModuleRecord(string Token, dsdValidationReference Data) { throw new NotSupportedException(); }
        public bool SaveEditorRecord(string Token, dsdValidationReference Data) { throw new NotSupportedException(); }
    }
}
