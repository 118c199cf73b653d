/*
 * Checks PartyValidationClient on dsdParty rows: a required name, the country and the US state or
 * Canadian province against pick lists, and the postal code's length and format, each finding
 * recorded with its row index, column, level and table. FakeRefPicklist supplies the pick lists by
 * context name, and Keys turns one row's findings into sorted "key/column/level" strings so whole
 * sets can be compared. A true second argument to Validate leaves the pick-list checks out, and
 * the single-rule methods update an existing ValidationCollection in place.
 */
using System;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Party;
using BRIVOVEX.Core.RefPicklist;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Validations;
using Xunit;

namespace BRIVOVEX.Tests.Party
{
    /// <summary>
    /// The party rules: a name, known countries and US states / Canadian provinces (client only),
    /// and the postal code format, each finding placed on its row and column.
    /// </summary>
    public class PartyValidationClientTests
    {
        public PartyValidationClientTests()
        {
            Fakes.Use(typeof(IRefPicklist), typeof(FakeRefPicklist));
            Cache.SessionToken = "party-token";
        }

        private static dsdParty.DG35Party_PartyRow AddParty(dsdParty ds, string name, string country, string state, string zip)
        {
            // Built through DataSetHelper.AddRow, and only the four fields the rules read are set.
            var row = (dsdParty.DG35Party_PartyRow)DataSetHelper.AddRow(ds.DG35Party_Party);
            row.Name = name;
            row.Country = country;
            row.State = state;
            row.Zipcode = zip;
            return row;
        }

        private static string[] Keys(ValidationCollection list, int row)
        {
            // Sorting makes the comparison independent of the order in which the rules added their
            // findings.
            return list.ValidationItems.Where(x => x.RowIndex == row).Select(x => x.ValidationKey + "/" + x.ColumnName + "/" + x.ValidationLevel).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void EachRowGetsItsFindingsAndDeletedRowsAreOnlyCounted()
        {
            var ds = new dsdParty();
            var deleted = AddParty(ds, "", "XX", "", "");
            // AcceptChanges before Delete keeps the row in the table as Deleted instead of
            // removing it, so it still takes index 0 and is counted, but gets no findings.
            ds.AcceptChanges();
            deleted.Delete();
            AddParty(ds, "", "US", "IL", "62701-1234");
            AddParty(ds, "Beta", "CA", "QC", "M5V 2T6");
            AddParty(ds, "Gamma", "XX", "Anything", "1234567890");
            AddParty(ds, "Delta", "US", "ZZ", "ABCDE");
            AddParty(ds, " ", "", "", "");
            var client = new PartyValidationClient();

            var list = client.Validate(ds, false);

            // Progress counts all six rows, the deleted one included.
            Assert.Equal(6, client.ValidationProgress());
            Assert.Empty(Keys(list, 0));
            // Only the empty name is flagged; the nine-digit code with its dash passes for US.
            Assert.Equal(new[] { "PartyName_Required/Name/Error" }, Keys(list, 1));
            // QC is not in the province list, which holds only ON, so Canada gets a warning; the
            // postal code passes.
            Assert.Equal(new[] { "PartyProvince_Invalid/State/Warning" }, Keys(list, 2));
            // XX is not a known country, a warning, and ten digits fail the length rule as an
            // error.
            Assert.Equal(new[] { "PartyCountry_Invalid/Country/Warning", "PartyZipcode_InvalidLength/Zipcode/Error" }, Keys(list, 3));
            // ZZ is not a known US state, and "ABCDE" fails the US format.
            Assert.Equal(new[] { "PartyState_Invalid/State/Warning", "PartyZipcode_InvalidFormat/Zipcode/Error" }, Keys(list, 4));
            // A single space as name and an empty country give no finding at all.
            Assert.Empty(Keys(list, 5));
            Assert.All(list.ValidationItems, x => Assert.Equal("DG35Party_Party", x.TableName));

            // On the server the pick-list checks are left out.
            var server = client.Validate(ds, true);
            // On the server the province warning for row 2 and the country warning for row 3 are
            // gone, while the length error stays.
            Assert.Empty(Keys(server, 2));
            Assert.Equal(new[] { "PartyZipcode_InvalidLength/Zipcode/Error" }, Keys(server, 3));
        }

        [Fact]
        public void ChangingToACountryWithoutPostalFormatDropsTheZipcodeFinding()
        {
            var ds = new dsdParty();
            var row = AddParty(ds, "Acme", "US", "IL", "6270");
            var client = new PartyValidationClient();
            var list = client.Validate(ds, false);
            Assert.Equal(new[] { "PartyZipcode_InvalidFormat/Zipcode/Error" }, Keys(list, 0));

            row.Country = "DE";
            // Re-running only the country rule also removes the row's zipcode finding, since DE
            // has no postal format here.
            Assert.True(client.ValidateParty_Country(row, list, false));
            Assert.Empty(Keys(list, 0));

            row.Country = "US";
            row.Zipcode = "62701";
            // With a valid code, re-running the zipcode rule returns true and clears the finding.
            Assert.True(client.ValidateParty_Zipcode(row, list));
            Assert.Empty(Keys(list, 0));
        }

        [Fact]
        public void APartyWithoutPostalCodeHasNoZipcodeFinding()
        {
            var ds = new dsdParty();
            // A null postal code with a country that has no format gives no finding.
            AddParty(ds, "Acme", "DE", "", null);
            Assert.Empty(Keys(new PartyValidationClient().Validate(ds, false), 0));
        }
    }

    /// <summary>A pick-list service that knows a few countries, US states and Canadian provinces.</summary>
    public class FakeRefPicklist : IRefPicklist
    {
        public dsdRefPicklist GetRefPicklistByContexts(string token, params string[] contexts)
        {
            var data = new dsdRefPicklist();
            // The first context picks the codes and any other context gives an empty list; each
            // code fills both values of its row.
            string[] codes = contexts[0] == "ISOCOUNTRIES" ? new[] { "US", "CA", "DE" }
                : contexts[0] == "ACI_STATES" ? new[] { "IL", "NY" }
                : contexts[0] == "ACI_PROVINCES" ? new[] { "ON" }
                : new string[0];
            foreach (string code in codes)
                data.RefPicklistData.Rows.Add(code, code);
            return data;
        }

        /// <summary>
        /// These members are not used by the validation; each throws NotSupportedException.
        /// </summary>
        public string GetContextByCode(string token, string code) { throw new NotSupportedException(); }
        public dsdRefPicklistLoad GetAllContextsByCode(string token, string code) { throw new NotSupportedException(); }
        public void AddFavorite(string token, string context, long refPicklistDataID) { throw new NotSupportedException(); }
        public void RemoveFavorite(string token, string context, long refPicklistDataID) { throw new NotSupportedException(); }
    }
}
