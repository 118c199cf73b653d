/*
 * Holds the shared test plumbing. An assembly attribute turns off xUnit's parallel runs. Fakes.Use
 * hands a contract and its replacement type to WCF.AddServerClass at most once per contract.
 * FakeSession answers GetSessionInfo with one user row built from a static username and counts its
 * calls. Test classes call Fakes.Use from their constructors and set static fields on the fakes,
 * so they depend on one test running at a time.
 */
using System;
using System.Collections.Generic;
using BRIVOVEX.Core.Module;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
using Xunit;

// Cache and the registered services are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRIVOVEX.Tests
{
    /// <summary>
    /// The services the tests swap in through WCF.AddServerClass; each is registered once per process.
    /// </summary>
    public static class Fakes
    {
        /// <summary>
        /// Contracts already handed to WCF.AddServerClass, shared by every test class for the life
        /// of the process.
        /// </summary>
        private static readonly HashSet<Type> _registered = new HashSet<Type>();

        public static void Use(Type contract, Type fake)
        {
            // The lock keeps the check and the registration together, so two callers cannot both
            // register the same contract.
            lock (_registered)
            {
                // HashSet.Add returns false for a contract seen before, so later calls, even ones
                // naming another fake type, change nothing.
                if (_registered.Add(contract))
                    WCF.AddServerClass(contract, fake);
            }
        }
    }

    /// <summary>A session service whose user and call count the tests set and read.</summary>
    public class FakeSession : ISession
    {
        public static string Username = "jdoe";
        public static int SessionInfoCalls;

        /// <summary>
        /// Each call builds new session data whose user row holds ID 7, the current Username, a
        /// display name and 3; TraceTests expects 3 as the profile of traces recorded without one.
        /// </summary>
        public dsdSessionInfo GetSessionInfo(string Token)
        {
            SessionInfoCalls++;
            var info = new dsdSessionInfo();
            info.User.Rows.Add(7L, Username, "J. Doe", 3L);
            return info;
        }

        public string Login(string Username, string Password) { throw new NotSupportedException(); }
        public string LoginAs(string token, string username, out string errs) { throw new NotSupportedException(); }
        public string LoginWithNoExpireChecks(string Username, string Password) { throw new NotSupportedException(); }
        public void Logout(string Token) { throw new NotSupportedException(); }
        public bool Tick(string Token) { throw new NotSupportedException(); }
        public string GetSessionProperty(string token, string propName) { throw new NotSupportedException(); }
        public void SetSessionProperty(string token, string propName, string propValue) { throw new NotSupportedException(); }
        public void EmailErrorReport(string Token, string Subject, string ErrorData, string UserComments, string LogData) { throw new NotSupportedException(); }
        public void RemoveSession(string Token, string SessionID) { throw new NotSupportedException(); }
        public bool ActivateUserAccountLink(string Token, long UserAccountLinkID) { throw new NotSupportedException(); }
        public bool DeactivateUserAccountLink(string Token, long UserAccountLinkID) { throw new NotSupportedException(); }
        public dsdModuleInfo GetAvailableModules(string Token) { throw new NotSupportedException(); }
        public dsdModuleInfo GetAvailableModulesByReleaseKey(string Token, string ReleaseKey) { throw new NotSupportedException(); }
        public void SaveSessionProperties(string token, dsdSessionProperty sessionProp) { throw new NotSupportedException(); }
    }
}
