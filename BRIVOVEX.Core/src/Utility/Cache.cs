using System;
using System.Collections.Generic;
using System.Data;
using BRIVOVEX.Core.Module;
using BRIVOVEX.Core.Permission;
using BRIVOVEX.Core.Profile;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.SystemRole;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.Viewer;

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
        private static long? _originalProfileID;
        private static readonly Dictionary<string, object> _lists = new Dictionary<string, object>();

        /// <summary>The column the ad hoc grids add to mark the rows on the user's watch list.</summary>
        public const string WatchListColumnName = "__AdhocWatchList__";

        /// <summary>
        /// Window titles: {0} part title, {1} database name, {2} deployment version, {3} user name,
        /// {4} profile name, {5} release name.
        /// </summary>
        public static string WindowTitleFormat
        {
            get { return "{0} [{1} {2}] - {3} - {4} {5}"; }
        }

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
                {
                    _sessionInfo = null;
                    _originalProfileID = null;
                    lock (_lists) _lists.Clear();
                }
                _sessionToken = value;
            }
        }

        public static string WCFRoot { get; set; }

        public static string ProxyServer { get; set; } = "";
        public static string ProxyAuthUser { get; set; } = "";
        public static string ProxyAuthPassword { get; set; } = "";
        public static string ProxyAuthType { get; set; } = "";

        /// <summary>The database name the client was started for (value "DBName"); "" when not given.</summary>
        public static string DBName
        {
            get { return GetValue("DBName") ?? ""; }
        }

        /// <summary>The client's deployment version (value "DeploymentVersion"); "" when not given.</summary>
        public static string DeploymentVersion
        {
            get { return GetValue("DeploymentVersion") ?? ""; }
        }

        /// <summary>The build the client comes from (value "BuildDefinitionName"); "" when not given.</summary>
        public static string BuildDefinitionName
        {
            get { return GetValue("BuildDefinitionName") ?? ""; }
        }

        /// <summary>The number of open viewers, each on its own dispatcher.</summary>
        public static int ActiveDispatcherCount
        {
            get { return ViewerBase.RegisteredViewers.Count; }
        }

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
                if (_originalProfileID == null)
                    _originalProfileID = _sessionInfo.User[0].ProfileID;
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

        /// <summary>The profile the session had when it was first read, before any change of profile.</summary>
        public static long GetOriginalProfileID()
        {
            if (_originalProfileID == null)
                GetSessionInfo();
            return _originalProfileID.Value;
        }

        /// <summary>Makes profileID the session's active profile, as GetSessionInfo reports it.</summary>
        public static void SetActiveProfileID(long profileID)
        {
            GetOriginalProfileID();
            GetSessionInfo().User[0].ProfileID = profileID;
        }

        public static dsdProfile GetProfileInfo(long profileID, bool forceRefresh)
        {
            return GetList("ProfileInfo" + profileID, forceRefresh, () => WCF.Create<IProfile>().GetProfileInfoByProfileID(SessionToken, profileID));
        }

        public static dsdProfileType GetProfileTypeList(long profileID, bool forceRefresh)
        {
            return GetList("ProfileTypeList" + profileID, forceRefresh, () => WCF.Create<IProfile>().GetProfileTypes(SessionToken));
        }

        /// <summary>The profiles open to the user: the profile tree below the profile chosen at sign-in.</summary>
        public static dsdProfile GetAvailableProfileInfoList()
        {
            return GetList("AvailableProfileInfoList", false, () =>
            {
                DataTable tree = WCF.Create<IProfile>().GetProfileTree(GetSessionInfo().User[0].UserID, GetOriginalProfileID()).Tables[0];
                dsdProfile profiles = new dsdProfile();
                foreach (DataRow treeRow in tree.Rows)
                {
                    DataRow row = profiles.Profile.NewRow();
                    foreach (DataColumn column in profiles.Profile.Columns)
                    {
                        if (tree.Columns.Contains(column.ColumnName))
                            row[column] = treeRow[column.ColumnName];
                    }
                    profiles.Profile.Rows.Add(row);
                }
                profiles.AcceptChanges();
                return profiles;
            });
        }

        public static dsdPermission GetPermissionList(bool forceRefresh, bool matchingUserActivePermsOnly = false)
        {
            return GetList("PermissionList" + matchingUserActivePermsOnly, forceRefresh, () => WCF.Create<IPermission>().GetPermissionList(SessionToken, matchingUserActivePermsOnly));
        }

        public static dsdModule GetModuleList(bool forceRefresh)
        {
            return GetList("ModuleList", forceRefresh, () => WCF.Create<IModule>().LoadModuleList(SessionToken));
        }

        public static dsdSystemRole GetSystemRoleList(bool forceRefresh)
        {
            return GetList("SystemRoleList", forceRefresh, () => WCF.Create<ISystemRole>().LoadSystemRoleList(SessionToken));
        }

        /// <summary>The number of failed sign-ins at which a user is locked out.</summary>
        public static int UserLockoutCount()
        {
            return GetList("UserLockoutCount", false, () => WCF.Create<IUser>().GetUserLockoutCount(SessionToken));
        }

        /// <summary>Returns the list kept under key for this session, fetching it when absent or when forceRefresh is set.</summary>
        private static T GetList<T>(string key, bool forceRefresh, Func<T> fetch)
        {
            object list;
            lock (_lists)
            {
                if (!forceRefresh && _lists.TryGetValue(key, out list))
                    return (T)list;
            }
            T fetched = fetch();
            lock (_lists) _lists[key] = fetched;
            return fetched;
        }
    }
}
