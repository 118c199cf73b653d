/*
 * Checks the search screens' enumeration helpers in both directions: reading a member's display
 * text, and parsing display text back to a member, case-sensitively or with case ignored,
 * including the results for unknown text and for a type that is not an enum.
 */
using System;
using BRIVOVEX.Core.MVPVM.Searches.DataTypes;
using Xunit;

namespace BRIVOVEX.Tests.Users
{
    /// <summary>
    /// The search screens' enumerations: the display text of a member and the member of a text.
    /// </summary>
    public class GridEnumerationsTests
    {
        [Fact]
        public void DisplayTextAndParseMatchTheStringValueAttribute()
        {
            Assert.Equal(">= Greater Than Or Equal", GridEnumerations.GetStringValue(GridEnumerations.OperatorType.GreatThanOrEqual));
            Assert.Equal("!= Not Equal To", GridEnumerations.GetStringValue(GridEnumerations.OperatorType.NotEqual));
            // This member yields null instead of falling back to its name.
            Assert.Null(GridEnumerations.GetStringValue(GridEnumerations.OptionType.TopCount));

            Assert.Equal(GridEnumerations.OperatorType.StartsWith, GridEnumerations.Parse(typeof(GridEnumerations.OperatorType), "Starts With"));
            // Parsing is case-sensitive by default, so different casing finds nothing.
            Assert.Null(GridEnumerations.Parse(typeof(GridEnumerations.OperatorType), "starts with"));
            // Passing true makes the same text match regardless of case.
            Assert.Equal(GridEnumerations.OperatorType.StartsWith, GridEnumerations.Parse(typeof(GridEnumerations.OperatorType), "starts with", true));
            // Text that matches no member gives null rather than throwing.
            Assert.Null(GridEnumerations.Parse(typeof(GridEnumerations.OperatorType), "Like"));
            // A type that is not an enum is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => GridEnumerations.Parse(typeof(string), "Between"));
        }
    }
}
