using System;
using BRIVOVEX.Core.Session;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Process-wide values of the client: the session, the server address, the proxy settings, and
    /// the objects and values kept in CacheStorage (a StaticCacheStorage unless one is set).
    /// </summary>
    public static class Cache
    {
        public enum ChangeRequestFrom { User, Admin, NewAccount, Launchpad, Login }

        private static readonly ICacheStorage _defaultStorage = new StaticCacheStorage();
        private static string _sessionToken;
        private static dsdSessionInfo _sessionInfo;
        private static string _primaryUsername;

        public static ICacheStorage CacheStorage { get; set; }

        private static ICacheStorage Storage
        {
            get { return CacheStorage ?? _defaultStorage; }
        }

        public static string SessionToken
        {
            get { return _sessionToken; }
            set
            {
                if (_sessionToken != value)
                    _sessionInfo = null;
                _sessionToken = value;
            }
        }

        public static string WCFRoot { get; set; }

        public static string ProxyServer { get; set; } = "";
        public static string ProxyAuthUser { get; set; } = "";
        public static string ProxyAuthPassword { get; set; } = "";
        public static string ProxyAuthType { get; set; } = "";

        public static object GetObject(string key)
        {
            return Storage.GetObject(key);
        }

        public static void SetObject(string key, object value)
        {
            Storage.SetObject(key, value);
        }

        public static void ClearObject(string key)
        {
            Storage.ClearObject(key);
        }

        public static string GetValue(string key)
        {
            return Storage.GetValue(key);
        }

        public static void SetValue(string key, string value)
        {
            Storage.SetValue(key, value);
        }

        /// <summary>The server's session information for SessionToken, read once per token.</summary>
        public static dsdSessionInfo GetSessionInfo()
        {
            if (_sessionInfo == null)
            {
                _sessionInfo = WCF.Create<ISession>().GetSessionInfo(SessionToken);
                if (_primaryUsername == null)
                    _primaryUsername = _sessionInfo.User[0].Username;
            }
            return _sessionInfo;
        }

        public static string GetActiveUsername()
        {
            return GetSessionInfo().User[0].Username;
        }

        /// <summary>
        /// True when the session's user is no longer the one who signed in first in this process
        /// (fast user switching); otherwise both names are the active user.
        /// </summary>
        public static bool IsActiveUserChanged(out string activeUser, out string primaryUser)
        {
            activeUser = GetActiveUsername();
            primaryUser = _primaryUsername ?? activeUser;
            if (string.Equals(activeUser, primaryUser, StringComparison.OrdinalIgnoreCase))
            {
                primaryUser = activeUser;
                return false;
            }
            return true;
        }
    }
}
