/*
 * Runs DataSetPlaner.FlattenData on hand-built data sets and reads the first table of the result,
 * whose columns are named table_column. The cases cover a parent with two children alongside a
 * childless parent, a computed column, and a table related to itself next to an ordinary parent
 * relation. FlattenToCSV is checked only for including a child value.
 */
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
            // Acme gets two addresses and Bolt none, which gives three flat rows: Acme twice, then
            // Bolt with empty address columns.
            data.Relations.Add("FK_Party_Address", party.Columns["PartyID"], address.Columns["PartyID"]);
            party.Rows.Add(1L, "Acme");
            party.Rows.Add(2L, "Bolt");
            address.Rows.Add(1L, "Oslo");
            address.Rows.Add(1L, "Rome");

            var flat = DataSetPlaner.FlattenData(data).Tables[0];

            Assert.Equal(3, flat.Rows.Count);
            // Row 1 is Acme's second address, so the parent name repeats; row 2 is Bolt, whose
            // City is DBNull.
            Assert.Equal("Acme", flat.Rows[1]["Party_Name"]);
            Assert.Equal(DBNull.Value, flat.Rows[2]["Address_City"]);
            // The test needs only Rome, a child value, to appear somewhere in the CSV text.
            Assert.Contains("Rome", DataSetPlaner.FlattenToCSV(data, false));
        }

        [Fact]
        public void FlattensATableWithAComputedColumn()
        {
            var data = new DataSet();
            var line = data.Tables.Add("Line");
            line.Columns.Add("Quantity", typeof(int));
            line.Columns.Add("Price", typeof(decimal));
            // The expression column computes 2 times 1.5 for the row, and the flat table must
            // carry the resulting 3.0.
            line.Columns.Add("Total", typeof(decimal), "Quantity * Price");
            line.Rows.Add(2, 1.5m);

            var flat = DataSetPlaner.FlattenData(data).Tables[0];

            Assert.Equal(3.0m, flat.Rows[0]["Line_Total"]);
        }

        [Fact]
        public void FlattensATableThatRefersToItself()
        {
            var data = new DataSet();
            var department = data.Tables.Add("Department");
            department.Columns.Add("DepartmentID", typeof(long));
            department.Columns.Add("Name", typeof(string));
            var employee = data.Tables.Add("Employee");
            employee.Columns.Add("EmployeeID", typeof(long));
            employee.Columns.Add("DepartmentID", typeof(long));
            employee.Columns.Add("ManagerID", typeof(long));
            data.Relations.Add("FK_Department_Employee", department.Columns["DepartmentID"], employee.Columns["DepartmentID"]);
            // The manager relation points from the employee table back to itself, yet flattening
            // must still finish and fill in the department name.
            data.Relations.Add("FK_Employee_Manager", employee.Columns["EmployeeID"], employee.Columns["ManagerID"]);
            department.Rows.Add(1L, "Sales");
            // The top employee has no manager, so its ManagerID is DBNull.
            employee.Rows.Add(1L, 1L, DBNull.Value);
            employee.Rows.Add(2L, 1L, 1L);

            var flat = DataSetPlaner.FlattenData(data).Tables[0];

            Assert.Equal("Sales", flat.Rows[0]["Department_Name"]);
        }
    }
}
