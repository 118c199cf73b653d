using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.FFImport;
using BRIVOVEX.Core.FFImport.WizardControls;
using BRIVOVEX.Core.Party;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Validations;
using OfficeOpenXml;
using Xunit;

namespace BRIVOVEX.Tests.Party
{
    /// <summary>
    /// The import core on a small workbook made here, as the party dashboard sets it up: the sheet's
    /// columns mapped onto the party dictionary, rows converted and grouped into dsdParty through the
    /// party row adder, the conversion and server findings, the per-row save, and the failures.
    /// </summary>
    public class FFImportTests
    {
        // Company, Street, Town, Prov, Ctry, FTZ, Postal; a repeated row, a blank row, a bad flag.
        private static readonly string[][] Sheet =
        {
            new[] { "Company", "Street", "Town", "Prov", "Ctry", "FTZ", "Postal" },
            new[] { "Acme", "1 Main St", "Springfield", "il", "us", "Y", "62701" },
            new[] { "Acme", "1 Main St", "Springfield", "il", "us", "Y", "62701" },
            new[] { "", "", "", "", "", "", "" },
            new[] { "Beta", "2 Side Rd", "Toronto", "on", "ca", "maybe", "M5V 2T6" },
        };

        public FFImportTests()
        {
            Fakes.Use(typeof(IParty), typeof(FakeParty));
            Fakes.Use(typeof(IValidation), typeof(BRIVOVEX.Tests.Dictionary.FakeValidation));
            BRIVOVEX.Tests.Dictionary.FakeValidation.Messages = new dsdValidationData();
            Cache.SessionToken = "import-token";
            FakeParty.ValidateResult = new ValidationCollection();
            FakeParty.FailValidate = false;
            FakeParty.Validated = null;
            FakeParty.Saved.Clear();
            FakeParty.SaveFindings.Clear();
        }

        /// <summary>The workbook as EPPlus writes it, read back as the wizard's first page reads an .xlsx.</summary>
        private static DataTable ReadWorkbook()
        {
            byte[] file;
            using (var package = new ExcelPackage())
            {
                var ws = package.Workbook.Worksheets.Add("Parties");
                for (int r = 0; r < Sheet.Length; r++)
                    for (int c = 0; c < Sheet[r].Length; c++)
                        if (Sheet[r][c] != "")
                            ws.Cells[r + 1, c + 1].Value = Sheet[r][c];
                file = package.GetAsByteArray();
            }

            var dt = new DataTable();
            using (var package = new ExcelPackage(new MemoryStream(file)))
            {
                var ws = package.Workbook.Worksheets["Parties"];
                for (int c = 1; c <= ws.Dimension.End.Column; c++)
                    dt.Columns.Add(ws.Cells[1, c].Text);
                for (int r = 2; r <= ws.Dimension.End.Row; r++)
                {
                    var row = dt.NewRow();
                    for (int c = 1; c <= ws.Dimension.End.Column; c++)
                        row[c - 1] = ws.Cells[r, c].Value == null ? "" : ws.Cells[r, c].Value.ToString();
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        /// <summary>The import as PartyDashboard.ImportItems sets it up, mapped as a user would.</summary>
        private static FFImport NewImport(bool mapFlag)
        {
            var imp = new FFImport();
            var ds = new dsdParty();
            var t = ds.DG35Party_Party;
            imp.AddDictionaryDefinition(t.NameColumn, "Party Name", "The Name of the party.");
            imp.AddDictionaryDefinition(t.Address1Column, "Address 1", "The Address - line 1 of the party.");
            imp.AddDictionaryDefinition(t.CityColumn, "City", "The City of the party.");
            imp.AddDictionaryDefinition(t.StateColumn, "State/Province", "The State/Province of the party.", true);
            imp.AddDictionaryDefinition(t.ZipcodeColumn, "Postal Code", "The Postal Code of the party.");
            imp.AddDictionaryDefinition(t.CountryColumn, "Country", "The Country of the party.", true);
            imp.AddDictionaryDefinition(t.IsFTZColumn, "Is FTZ", "Is this an FTZ Party?", true);
            imp.SetRowAdder(new FFImportRowAdder { EntityID = 42 });
            imp.SetDestDataSet(ds);
            imp.SetSourceDataTable(ReadWorkbook());
            imp.Progress = new NullProgress();
            imp.ProgressStatus = "Formatting data...";

            var map = new[] { "Name=Company", "Address1=Street", "City=Town", "State=Prov", "Zipcode=Postal", "Country=Ctry", "IsFTZ=FTZ" };
            foreach (string m in map.Take(mapFlag ? 7 : 6))
                Definition(imp, m.Split('=')[0]).MappedField = m.Split('=')[1];
            return imp;
        }

        private static dsdFFImport.DataDefinitionRow Definition(FFImport imp, string field)
        {
            return imp.ImportDataDefinition.DataDefinition.Select("FieldName='" + field + "'").Cast<dsdFFImport.DataDefinitionRow>().Single();
        }

        private static string[] Found(FFImport imp)
        {
            return imp.Errors.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        private static ValidationCollection Finding(string key, string column, ValidationType level, string text)
        {
            var list = new ValidationCollection();
            list.AddValidation("BRIVOVEX", "Party", key, "DG35Party_Party", 0, column, level, text);
            return list;
        }

        [Fact]
        public void MapsAndGroupsTheWorkbookRowsIntoParties()
        {
            var imp = NewImport(false);

            var parties = ((dsdParty)imp.ImportData()).DG35Party_Party;

            Assert.Equal(2, parties.Count);
            Assert.Equal("Acme", parties[0].Name);
            Assert.Equal("IL", parties[0].State);
            Assert.Equal("US", parties[0].Country);
            Assert.Equal("62701", parties[0].Zipcode);
            Assert.Equal("Toronto", (string)parties[1]["City"]);
            Assert.Equal("M5V 2T6", parties[1].Zipcode);
            Assert.All(parties, p => Assert.Equal(42L, p.ProfileID));
            Assert.Equal(0, imp.Errors.Count);
        }

        [Fact]
        public void MonitoredRunReportsConversionAndServerFindingsByRowAndSourceColumn()
        {
            FakeParty.ValidateResult = Finding("PartyName_Required", "Name", ValidationType.Error, "A name is required.");
            FakeParty.ValidateResult.AddValidation("BRIVOVEX", "Party", "PartyState_Invalid", "DG35Party_Party", 0, "State", ValidationType.Warning, "Unknown state.");
            var imp = NewImport(true);

            imp.ImportDataMonitored();

            Assert.Equal("", imp.ErrorText);
            Assert.True(imp._isComplete);
            Assert.Same(imp.TestDataSet, FakeParty.Validated.Data);
            var found = Found(imp);
            Assert.Contains(found, x => x.StartsWith("4|Row [4]: Boolean Conversion ERROR! Unable to convert <maybe>") && x.EndsWith("|Error(s)|FTZ|IsFTZ"));
            Assert.Contains("1|A name is required.|Error|Company|Name", found);
            Assert.Contains("1|Unknown state.|Warning|Prov|State", found);
            Assert.Equal(2, imp.TotalErrors);
            Assert.Equal(1, imp.TotalWarnings);
            Assert.True(((dsdParty)imp.TestDataSet).DG35Party_Party[0].IsFTZ);
        }

        [Fact]
        public void MonitoredRunThatFailsLeavesTheMessageAndIsNotComplete()
        {
            FakeParty.FailValidate = true;
            var imp = NewImport(false);
            var progress = new NullProgress();
            imp.Progress = progress;

            imp.ImportDataMonitored();

            Assert.Equal("The service is not available.", imp.ErrorText);
            Assert.False(imp._isComplete);
            Assert.False(progress.Finished);

            // A mapping to a column the sheet lacks stops the import itself the same way.
            FakeParty.FailValidate = false;
            var missing = NewImport(false);
            Definition(missing, "City").MappedField = "Region";
            missing.ImportDataMonitored();
            Assert.Contains("Region", missing.ErrorText);
            Assert.False(missing._isComplete);
        }

        [Fact]
        public void SaveSendsEachPartyAloneAndLogsTheServersErrorsUnderTheSourceColumn()
        {
            var imp = NewImport(false);
            imp.ImportDataMonitored();
            FakeParty.SaveFindings["Beta"] = Finding("PartyZipcode_InvalidFormat", "Zipcode", ValidationType.Error, "Bad postal code.");
            FakeParty.SaveFindings["Acme"] = Finding("PartyState_Invalid", "State", ValidationType.Warning, "Unknown state.");
            var adder = imp.RowAdder;
            var progress = new NullProgress();
            // As the wizard's final screen starts the save.
            imp.Errors = new dsdImportErrors.ErrorsDataTable();
            imp.TotalErrors = 0;
            adder.DataToImport = imp.TestDataSet;
            adder.RowCountToImport = imp.RowCountToImport;
            adder.RowCounterImportProgress = 0;
            adder.Progress = progress;

            adder.SaveData(imp);

            Assert.True(adder.IsCompleteSave());
            Assert.True(progress.Finished);
            Assert.Equal(new[] { "Acme", "Beta" }, FakeParty.Saved.Select(x => x.DG35Party_Party.Single().Name));
            Assert.All(FakeParty.Saved, x => Assert.Equal(42L, x.DG35Party_Party[0].ProfileID));
            Assert.Equal(new[] { "0|PartyZipcode_InvalidFormat|Error|Postal|Zipcode" }, Found(imp));
            Assert.Equal(1, imp.TotalErrors);
            Assert.Equal(2, adder.RowCounterImportProgress);

            // An error on a column the import does not map ends the save.
            FakeParty.SaveFindings["Acme"] = Finding("PartyNum_Required", "PartyNum", ValidationType.Error, "A number is required.");
            adder.SaveData(imp);
            Assert.False(adder.IsCompleteSave());
            Assert.NotEqual("", adder.GetErrorText());
            Assert.Equal(adder.GetErrorText(), imp.ErrorText);
        }

        [Fact]
        public void ExcelSerialDatesGiveTheDaysExcelShows()
        {
            var imp = new FFImport();
            Assert.Equal(new DateTime(1900, 1, 1, 12, 0, 0), imp.ConvertFromExcelDate(1.5));
            Assert.Equal(new DateTime(1900, 2, 28), imp.ConvertFromExcelDate(59));
            Assert.Equal(new DateTime(1900, 3, 1), imp.ConvertFromExcelDate(61));
            Assert.Equal(new DateTime(2023, 3, 15), imp.ConvertFromExcelDate(45000));
        }

        /// <summary>
        /// A party service: Validate answers with the findings the test sets, Save hands each party
        /// back with the findings set for its name; both keep what they received.
        /// </summary>
        public class FakeParty : IParty
        {
            public static ValidationCollection ValidateResult = new ValidationCollection();
            public static bool FailValidate;
            public static PARTY_PAYLOAD Validated;
            public static readonly List<dsdParty> Saved = new List<dsdParty>();
            public static readonly Dictionary<string, ValidationCollection> SaveFindings = new Dictionary<string, ValidationCollection>();

            public ValidationCollection Validate(string Token, PARTY_PAYLOAD Data)
            {
                if (FailValidate)
                    throw new InvalidOperationException("The service is not available.");
                Validated = Data;
                return ValidateResult;
            }

            public int ValidationProgress() { return 0; }

            public PARTY_PAYLOAD Save(string Token, PARTY_PAYLOAD Data, bool UnlockAfterSave)
            {
                Saved.Add(Data.Data);
                ValidationCollection findings;
                if (!SaveFindings.TryGetValue(Data.Data.DG35Party_Party[0].Name, out findings))
                    findings = new ValidationCollection();
                return new PARTY_PAYLOAD { Data = Data.Data, ValidationList = findings };
            }

            public PARTY_PAYLOAD Load(string Token, long PartyID, bool ReadOnly) { throw new NotSupportedException(); }
            public PARTY_PAYLOAD LoadMulti(string Token, long[] PartyID, bool ReadOnly) { throw new NotSupportedException(); }
            public dsdParty LoadPartyPickerData(string Token, string QueryFilters) { throw new NotSupportedException(); }
            public void Unlock(string Token, string LockToken) { throw new NotSupportedException(); }
        }

        private class NullProgress : IProgressContext
        {
            public bool Finished;
            public void UpdateProgress(double progress) { }
            public void UpdateStatus(string status) { }
            public void UpdateStep(string step) { }
            public void UpdateMaximum(double max) { Max = max; }
            public void DisableCancelButton() { }
            public void Finish() { Finished = true; }
            public bool Canceled { get { return false; } }
            public double Min { get { return 0; } }
            public double Max { get; private set; }
        }
    }
}
