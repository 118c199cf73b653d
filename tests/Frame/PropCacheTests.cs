/*
 * Checks that PropCache memoizes property lookups. FakeProp answers with "token:name" or
 * "profileID:name" and counts every call in its static Calls, so the count shows how many lookups
 * reached the service and the answer shows which token or profile was passed on. The constructor
 * registers FakeProp for IProp through Fakes.Use, and because xUnit builds a new instance for each
 * test, this runs before every test.
 */
using System;
using System.Collections.Generic;
using BRIVOVEX.Core.Profile.Defaults;
using BRIVOVEX.Core.Prop;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Frame
{
    /// <summary>
    /// PropCache asks the property service once per session token and name, and ResetCache drops
    /// everything but the properties it keeps.
    /// </summary>
    public class PropCacheTests
    {
        public PropCacheTests()
        {
            Fakes.Use(typeof(IProp), typeof(FakeProp));
        }

        [Fact]
        public void PropertiesAreCachedUntilResetExceptTheKeptOnes()
        {
            Cache.SessionToken = "prop-token";
            // Calls is static, so it is zeroed before the count starts.
            FakeProp.Calls = 0;

            Assert.Equal("prop-token:WhiteLabeled", PropCache.GetProfileProperty("WhiteLabeled"));
            Assert.Equal("prop-token:Theme", PropCache.GetProfileProperty("Theme"));
            Assert.Equal("12:Theme", PropCache.GetProfilePropertyByProfileID(12, "Theme"));
            PropCache.GetProfileProperty("Theme");
            // Three calls: two names by token and one by profile ID; the repeated "Theme" read is
            // answered from the cache.
            Assert.Equal(3, FakeProp.Calls);

            PropCache.ResetCache();
            PropCache.GetProfileProperty("WhiteLabeled");
            PropCache.GetProfileProperty("Theme");
            // Only one more call after ResetCache: one of the two names survives the reset and the
            // other is fetched again.
            Assert.Equal(4, FakeProp.Calls);
        }
    }

    /// <summary>A property service that answers with the token or profile and the name asked for.</summary>
    public class FakeProp : IProp
    {
        /// <summary>
        /// Static, so the test can read the total after PropCache has made its calls on an instance
        /// it created itself.
        /// </summary>
        public static int Calls;

        public string GetProfileProperty(string Token, string PropertyName) { Calls++; return Token + ":" + PropertyName; }
        public string GetProfilePropertyByProfileID(string Token, long ProfileID, string PropertyName) { Calls++; return ProfileID + ":" + PropertyName; }
        /// <summary>
        /// The members below are not used by PropCache in these tests; each throws
        /// NotSupportedException, so an unexpected call fails the test.
        /// </summary>
        public List<DefaultProperty> GetProfilePropertyDefaults(string Token) { throw new NotSupportedException(); }
        public List<DefaultProperty> GetProfilePropertyDefaultsByProfileID(string token, long profileID) { throw new NotSupportedException(); }
        public void SetProfilePropertyDefaults(string Token, long ProfileID, dsdFabricatedData Props) { throw new NotSupportedException(); }
        public void DeleteProfileProperty(string token, long profileID, string propertyName) { throw new NotSupportedException(); }
        public bool PropertyExists(string token, string PropertyName) { throw new NotSupportedException(); }
        public dsdProperty GetUserPropertyList(string token) { throw new NotSupportedException(); }
    }
}
