using System.Data;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility.Surrogates;
using Xunit;

namespace BRIVOVEX.Tests.Frame
{
    /// <summary>
    /// The surrogate that every service contract uses sends a typed data set compressed and brings
    /// back the same typed rows, with their row states, and with identity seeds that continue
    /// after the rows that came back.
    /// </summary>
    public class CompressDataSetSurrogateTests
    {
        [Fact]
        public void TypedDataSetSurvivesTheRoundTrip()
        {
            var surrogate = new CompressDataSetSurrogate();
            var data = new dsdValidation();
            data.Validation.AddValidationRow("E", "Name", "Name is required.");
            data.Validation.AddValidationRow("W", "Code", "Code is short.");
            data.AcceptChanges();
            data.Validation[1].Description = "Code is too short.";

            Assert.Equal(typeof(CompressedDataSet), surrogate.GetDataContractType(typeof(dsdValidation)));
            var wire = surrogate.GetObjectToSerialize(data, typeof(CompressedDataSet));
            var back = (dsdValidation)surrogate.GetDeserializedObject(wire, typeof(dsdValidation));

            Assert.Equal(2, back.Validation.Count);
            Assert.Equal("Name is required.", back.Validation[0].Description);
            Assert.Equal(DataRowState.Modified, back.Validation[1].RowState);
            var added = back.Validation.AddValidationRow("I", "New", "Another.");
            Assert.True(added.ValidationID < data.Validation[1].ValidationID);
        }
    }
}
