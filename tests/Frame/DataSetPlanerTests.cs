using System;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Frame
{
    /// <summary>
    /// Reports and exports flatten a data set's related tables into one table, a row per child with
    /// the parent's columns repeated, and write it as CSV.
    /// </summary>
    public class DataSetPlanerTests
    {
        [Fact]
        public void FlattensParentAndChildRowsAndWritesCsv()
        {
            var data = new DataSet();
            var party = data.Tables.Add("Party");
            party.Columns.Add("PartyID", typeof(long));
            party.Columns.Add("Name", typeof(string));
            var address = data.Tables.Add("Address");
            address.Columns.Add("PartyID", typeof(long));
            address.Columns.Add("City", typeof(string));
            data.Relations.Add("FK_Party_Address", party.Columns["PartyID"], address.Columns["PartyID"]);
            party.Rows.Add(1L, "Acme");
            party.Rows.Add(2L, "Bolt");
            address.Rows.Add(1L, "Oslo");
            address.Rows.Add(1L, "Rome");

            var flat = DataSetPlaner.FlattenData(data).Tables[0];

            Assert.Equal(3, flat.Rows.Count);
            Assert.Equal("Acme", flat.Rows[1]["Party_Name"]);
            Assert.Equal(DBNull.Value, flat.Rows[2]["Address_City"]);
            Assert.Contains("Rome", DataSetPlaner.FlattenToCSV(data, false));
        }
    }
}
