/*
 * Checks Cache's session information against FakeSession. Reading twice under one token costs one
 * service call and a new token costs another. IsActiveUserChanged reports a change, naming both
 * users, once a new token brings a different username.
 */
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Frame
{
    /// <summary>
    /// Cache: the session information is read once per session token, and a session whose user
    /// changed (fast user switching) names both users.
    /// </summary>
    public class CacheTests
    {
        public CacheTests()
        {
            Fakes.Use(typeof(ISession), typeof(FakeSession));
        }

        [Fact]
        public void SessionInfoIsReadOncePerToken()
        {
            FakeSession.Username = "jdoe";
            Cache.SessionToken = "token-A";
            int calls = FakeSession.SessionInfoCalls;

            // GetSessionInfo and GetActiveUsername together raise the count by only one, so the
            // second read is served from Cache.
            Assert.Equal(7L, Cache.GetSessionInfo().User[0].UserID);
            Assert.Equal("jdoe", Cache.GetActiveUsername());
            Assert.Equal(calls + 1, FakeSession.SessionInfoCalls);

            // A new token misses the cached data and calls the service again.
            Cache.SessionToken = "token-B";
            Cache.GetSessionInfo();
            Assert.Equal(calls + 2, FakeSession.SessionInfoCalls);
        }

        [Fact]
        public void ActiveUserChangeNamesTheActiveAndThePrimaryUser()
        {
            FakeSession.Username = "jdoe";
            Cache.SessionToken = "token-C";
            string active, primary;
            Assert.False(Cache.IsActiveUserChanged(out active, out primary));
            Assert.Equal(active, primary);

            // The username is changed before a fresh token, so the new session data carries asmith
            // while jdoe is still named as the primary user.
            FakeSession.Username = "asmith";
            Cache.SessionToken = "token-D";
            Assert.True(Cache.IsActiveUserChanged(out active, out primary));
            Assert.Equal("asmith", active);
            Assert.Equal("jdoe", primary);
        }
    }
}
