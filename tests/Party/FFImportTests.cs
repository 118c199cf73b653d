/*
 * The first test maps a three-column sheet onto three party columns and runs the import. It then
 * checks that the test data set went to the fake party service for validation, and saves the
 * parties through the row adder. The second test converts Excel serial numbers to dates, including
 * the dates on either side of serial 60, which stands for Excel's 29 February 1900, a day DateTime
 * does not have.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.FFImport;
using BRIVOVEX.Core.FFImport.WizardControls;
using BRIVOVEX.Core.Party;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Validations;
using Xunit;

namespace BRIVOVEX.Tests.Party
{
    /// <summary>
    /// The import core with the party row adder and the party service swapped: a sheet's rows
    /// mapped onto party columns, checked by the server, then saved one party at a time.
    /// </summary>
    public class FFImportTests
    {
        [Fact]
        public void SheetRowsAreImportedIntoPartiesValidatedAndSavedOneByOne()
        {
            // These swap in the fake services; the validation fake gets an empty message set.
            Fakes.Use(typeof(IParty), typeof(FakeParty));
            Fakes.Use(typeof(IValidation), typeof(BRIVOVEX.Tests.Dictionary.FakeValidation));
            BRIVOVEX.Tests.Dictionary.FakeValidation.Messages = new dsdValidationData();
            Cache.SessionToken = "import-token";
            var imp = new FFImport();
            var ds = new dsdParty();
            // Each definition becomes one DataDefinition row, and the loop below maps those rows
            // to sheet columns.
            imp.AddDictionaryDefinition(ds.DG35Party_Party.NameColumn, "Party Name");
            imp.AddDictionaryDefinition(ds.DG35Party_Party.StateColumn, "State/Province", true);
            imp.AddDictionaryDefinition(ds.DG35Party_Party.IsFTZColumn, "Is FTZ", true);
            imp.SetRowAdder(new FFImportRowAdder { EntityID = 42 });
            imp.SetDestDataSet(ds);
            var sheet = new DataTable();
            sheet.Columns.Add("Company");
            sheet.Columns.Add("Prov");
            sheet.Columns.Add("FTZ");
            // The second Acme row repeats the first, yet only one Acme party is expected among the
            // saved parties.
            sheet.Rows.Add("Acme", "il", "y");
            sheet.Rows.Add("Acme", "il", "y");
            sheet.Rows.Add("Beta", "on", "");
            imp.SetSourceDataTable(sheet);
            // Any FieldName other than Name or IsFTZ, here State, is mapped to the "Prov" column.
            foreach (dsdFFImport.DataDefinitionRow d in imp.ImportDataDefinition.DataDefinition)
                d.MappedField = d.FieldName == "Name" ? "Company" : d.FieldName == "IsFTZ" ? "FTZ" : "Prov";
            // NullProgress never reports a cancel, so the import runs to the end.
            imp.Progress = new NullProgress();

            imp.ImportDataMonitored();

            Assert.Equal("", imp.ErrorText);
            Assert.Same(imp.TestDataSet, FakeParty.Validated);
            // SaveData needs the data to import and a progress sink, and this test sets both by
            // hand.
            imp.RowAdder.DataToImport = imp.TestDataSet;
            imp.RowAdder.Progress = new NullProgress();
            imp.RowAdder.SaveData(imp);
            Assert.True(imp.RowAdder.IsCompleteSave());
            // Worked example: the sheet row "Acme", "il", "y" becomes Name Acme, State IL,
            // ProfileID 42 from the row adder's EntityID, and IsFTZ True. Beta's empty FTZ gives
            // False.
            Assert.Equal(new[] { "Acme IL 42 True", "Beta ON 42 False" }, FakeParty.Saved.Select(x => x.Name + " " + x.State + " " + x.ProfileID + " " + x.IsFTZ));
        }

        [Fact]
        public void ExcelSerialDatesGiveTheDaysExcelShows()
        {
            var imp = new FFImport();
            // 1.5 gives noon on day 1. 59 gives 28 February and 61 gives 1 March, one day apart,
            // because Excel's serial 60 has no DateTime. 45000 gives 15 March 2023.
            Assert.Equal(new DateTime(1900, 1, 1, 12, 0, 0), imp.ConvertFromExcelDate(1.5));
            Assert.Equal(new DateTime(1900, 2, 28), imp.ConvertFromExcelDate(59));
            Assert.Equal(new DateTime(1900, 3, 1), imp.ConvertFromExcelDate(61));
            Assert.Equal(new DateTime(2023, 3, 15), imp.ConvertFromExcelDate(45000));
        }

        /// <summary>A party service that keeps what it is asked to check and to save, and finds nothing.</summary>
        public class FakeParty : IParty
        {
            /// <summary>
            /// Both fields are static, so the test can read what the service instance created
            /// inside the import received.
            /// </summary>
            public static DataSet Validated;
            public static readonly List<dsdParty.DG35Party_PartyRow> Saved = new List<dsdParty.DG35Party_PartyRow>();

            public ValidationCollection Validate(string Token, PARTY_PAYLOAD Data)
            {
                Validated = Data.Data;
                return new ValidationCollection();
            }

            public int ValidationProgress() { return 0; }

            public PARTY_PAYLOAD Save(string Token, PARTY_PAYLOAD Data, bool UnlockAfterSave)
            {
                // Single throws unless each save call carries exactly one party row, and this is
                // what checks that parties are saved one at a time.
                Saved.Add(Data.Data.DG35Party_Party.Single());
                return new PARTY_PAYLOAD { Data = Data.Data, ValidationList = new ValidationCollection() };
            }

            /// <summary>
            /// Members the import should not call throw, so any call to them fails the test.
            /// </summary>
            public PARTY_PAYLOAD Load(string Token, long PartyID, bool ReadOnly) { throw new NotSupportedException(); }
            public PARTY_PAYLOAD LoadMulti(string Token, long[] PartyID, bool ReadOnly) { throw new NotSupportedException(); }
            public dsdParty LoadPartyPickerData(string Token, string QueryFilters) { throw new NotSupportedException(); }
            public void Unlock(string Token, string LockToken) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// A progress sink that ignores every update, never reports a cancel, and reports 0 for
        /// both Min and Max.
        /// </summary>
        private class NullProgress : IProgressContext
        {
            public void UpdateProgress(double progress) { }
            public void UpdateStatus(string status) { }
            public void UpdateStep(string step) { }
            public void UpdateMaximum(double max) { }
            public void DisableCancelButton() { }
            public void Finish() { }
            public bool Canceled { get { return false; } }
            public double Min { get { return 0; } }
            public double Max { get { return 0; } }
        }
    }
}
