/*
 * Memoizes profile property lookups from the IProp service in static dictionaries, so each key
 * costs one service call until ResetCache clears it. Defaults are keyed by user and profile;
 * single values are keyed by profile, session token and property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIVOVEX.Core.Prop
{
    public static class PropCache
    {
        static Dictionary<string, List<DefaultProperty>> _defaults = new Dictionary<string,List<DefaultProperty>>();
        static Dictionary<string, string> _propCache = new Dictionary<string, string>();
        /// <summary>
        /// Property names whose cached values survive ResetCache.
        /// </summary>
        static List<string> _propsToKeep = new List<string>() { "DG35Audit_Trace_FlushDelayTime_Milliseconds", "WhiteLabeled" };

        public static void ResetCache()
        {
            _defaults.Clear();
            foreach (KeyValuePair<string, string> pair in _propCache.ToList())
            {
                // The text after the last '|' is the property name, so "-NONE-tok|WhiteLabeled" is
                // kept while other entries are dropped.
                if (!_propsToKeep.Contains(pair.Key.Substring(pair.Key.LastIndexOf('|') + 1)))
                    _propCache.Remove(pair.Key);
            }
        }

        public static List<DefaultProperty> GetProfileDefaults(long ProfileID)
        {
            long? userID = Utility.Cache.GetSessionInfo().User[0].UserID;
            // Uses the session's first user; user 7 and profile 12 give "7_12", and a null user ID
            // gives "_12".
            string hashKey = userID.ToString() + "_" + ProfileID.ToString();

            if (!_defaults.ContainsKey(hashKey))
            {
                IProp propProxy = Utility.WCF.Create<IProp>();
                _defaults.Add(hashKey, propProxy.GetProfilePropertyDefaultsByProfileID(Utility.Cache.SessionToken, ProfileID));
            }

            return _defaults[hashKey];
        }

        public static string GetProfileProperty(String propertyName)
        {
            // The key includes the session token, so a new session misses the cache and calls the
            // service again.
            String hashKey = "-NONE-" + Utility.Cache.SessionToken + "|" + propertyName;
            if (_propCache.ContainsKey(hashKey))
                return _propCache[hashKey];
            else
            {
                IProp propProxy = Utility.WCF.Create<IProp>();
                string result = propProxy.GetProfileProperty(Utility.Cache.SessionToken, propertyName);
                _propCache.Add(hashKey, result);
                return result;
            }
        }

        public static string GetProfilePropertyByProfileID(long profileID, String propertyName)
        {
            // For profile 12 and property Color the key is "12-" + token + "|Color"; the result is
            // cached even when the service returns null.
            String hashKey = profileID.ToString() + "-" + Utility.Cache.SessionToken + "|" + propertyName;
            if (_propCache.ContainsKey(hashKey))
                return _propCache[hashKey];
            else
            {
                IProp propProxy = Utility.WCF.Create<IProp>();
                string result = propProxy.GetProfilePropertyByProfileID(Utility.Cache.SessionToken, profileID, propertyName);
                _propCache.Add(hashKey, result);
                return result;
            }
        }
        
    }
}
