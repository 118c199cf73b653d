using System;
using System.Data;
using System.IO;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.FFImport;
using BRIVOVEX.Core.FFImport.WizardControls;
using BRIVOVEX.Core.Party;
using BRIVOVEX.Core.Utility;
using OfficeOpenXml;
using Xunit;

namespace BRIVOVEX.Tests.Party
{
    /// <summary>
    /// The import core on a small workbook made here: the party dictionary of the party dashboard,
    /// the sheet's columns mapped onto it, rows converted and grouped into dsdParty, and the
    /// conversion, server and failure findings.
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
        private static FFImport NewImport(PartyRowAdder adder, bool mapFlag)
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
            imp.SetRowAdder(adder);
            imp.SetDestDataSet(ds);
            imp.SetSourceDataTable(ReadWorkbook());
            imp.Progress = new NullProgress();
            imp.ProgressStatus = "Formatting data...";

            var map = new[] { "Name=Company", "Address1=Street", "City=Town", "State=Prov", "Zipcode=Postal", "Country=Ctry", "IsFTZ=FTZ" };
            foreach (string m in map.Take(mapFlag ? 7 : 6))
                imp.ImportDataDefinition.DataDefinition.Select("FieldName='" + m.Split('=')[0] + "'")
                    .Cast<dsdFFImport.DataDefinitionRow>().Single().MappedField = m.Split('=')[1];
            return imp;
        }

        [Fact]
        public void MapsAndGroupsTheWorkbookRowsIntoParties()
        {
            var imp = NewImport(new PartyRowAdder { EntityID = 42 }, false);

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
            var adder = new PartyRowAdder { EntityID = 42 };
            adder.ServerResult.AddValidation(ValidationType.Error, "PartyName_Required", "A name is required.", adder.ServerRow(0), "Name");
            adder.ServerResult.AddValidation(ValidationType.Warning, "PartyState_Invalid", "Unknown state.", adder.ServerRow(0), "State");
            var imp = NewImport(adder, true);

            imp.ImportDataMonitored();

            Assert.Equal("", imp.ErrorText);
            Assert.True(imp._isComplete);
            Assert.Same(imp.TestDataSet, adder.Validated);
            var found = imp.Errors.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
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
            var adder = new PartyRowAdder { EntityID = 42, Fail = true };
            var imp = NewImport(adder, false);
            var progress = new NullProgress();
            imp.Progress = progress;

            imp.ImportDataMonitored();

            Assert.Equal("The service is not available.", imp.ErrorText);
            Assert.False(imp._isComplete);
            Assert.False(progress.Finished);

            // A mapping to a column the sheet lacks stops the import itself the same way.
            var missing = NewImport(new PartyRowAdder(), false);
            missing.ImportDataDefinition.DataDefinition.Select("FieldName='City'").Cast<dsdFFImport.DataDefinitionRow>().Single().MappedField = "Region";
            missing.ImportDataMonitored();
            Assert.Contains("Region", missing.ErrorText);
            Assert.False(missing._isComplete);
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

        /// <summary>Stands in for the party row adder: party rows from their defaults, stamped with EntityID.</summary>
        private class PartyRowAdder : ISupportFFImport
        {
            public readonly dsdValidation ServerResult = new dsdValidation();
            private readonly dsdParty _rowsForServer = new dsdParty();
            public DataSet Validated;
            public bool Fail;

            public DataRow ServerRow(int index)
            {
                while (_rowsForServer.DG35Party_Party.Count <= index)
                    DataSetHelper.AddRow(_rowsForServer.DG35Party_Party);
                return _rowsForServer.DG35Party_Party[index];
            }

            public long EntityID { get; set; }
            public IProgressContext Progress { get; set; }
            public DataSet DataToImport { get; set; }
            public int RowCountToImport { get; set; }
            public int RowCounterImportProgress { get; set; }

            public DataRow AddImportRow(FFImport Imp, DataTable dt, DataRow drSource)
            {
                var row = (dsdParty.DG35Party_PartyRow)DataSetHelper.DefaultRow(dt);
                row.ProfileID = Imp.RowAdder.EntityID;
                dt.Rows.Add(row);
                return row;
            }

            public DataRow AddImportRow(FFImport Imp, DataRow drParent, DataTable dt, DataRow drSource) { throw new NotSupportedException(); }

            public dsdValidation ValidateServerData(FFImport Imp, DataSet dsData)
            {
                if (Fail)
                    throw new InvalidOperationException("The service is not available.");
                Validated = dsData;
                return ServerResult;
            }

            public int ValidationProgress() { return 0; }
            public void SaveData(FFImport Imp) { throw new NotSupportedException(); }
            public bool IsCompletePostProcessing() { throw new NotSupportedException(); }
            public bool IsCompleteSave() { throw new NotSupportedException(); }
            public string GetErrorText() { throw new NotSupportedException(); }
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
