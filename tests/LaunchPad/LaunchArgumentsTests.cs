/*
 * Checks how CLIParser reads program arguments: names after one or two dashes are matched
 * case-insensitively, surrounding quotes are removed from values, a name with no value is empty,
 * and an unknown name gives null.
 */
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.LaunchPad
{
    /// <summary>
    /// The arguments the LaunchPad passes to the programs it starts, as CLIParser reads them back.
    /// </summary>
    public class LaunchArgumentsTests
    {
        [Fact]
        public void ParsesNamedValuesCaseInsensitivelyAndStripsQuotes()
        {
            var parser = new CLIParser(new[] { "client.exe", "-token", "abc123", "-LaunchPadBaseURI", "\"http://localhost/BRIVOVEX/\"", "--ForceSoftwareRendering", "1" });

            Assert.Equal("abc123", parser["TOKEN"]);
            Assert.Equal("http://localhost/BRIVOVEX/", parser["launchpadbaseuri"]);
            Assert.Equal("1", parser["forcesoftwarerendering"]);
            Assert.Null(parser["username"]);
        }

        [Fact]
        public void FlagWithoutValueIsEmptyAndFirstValueWins()
        {
            // "-debug" is followed directly by another name, so it gets an empty string; "-token"
            // appears twice and the first value is kept.
            var parser = new CLIParser(new[] { "-debug", "-token", "first", "-token", "second", "stray" });

            Assert.Equal("", parser["debug"]);
            Assert.Equal("first", parser["token"]);
        }
    }
}
