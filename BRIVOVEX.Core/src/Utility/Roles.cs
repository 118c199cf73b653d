using System.Collections.Generic;
using BRIVOVEX.Core.Permission;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Access checks of the signed-in user's active profile through IPermission.HasAccess; each
    /// answer is kept for the session and profile it was asked for.
    /// </summary>
    public static class Roles
    {
        private static readonly Dictionary<string, bool> _answers = new Dictionary<string, bool>();

        public static bool HasAccess(params string[] permissionKeys)
        {
            long profileID = Cache.GetSessionInfo().User[0].ProfileID;
            string key = Cache.SessionToken + "|" + profileID + "|" + string.Join(",", permissionKeys);
            bool answer;
            lock (_answers)
            {
                if (_answers.TryGetValue(key, out answer))
                    return answer;
            }
            answer = WCF.Create<IPermission>().HasAccess(Cache.SessionToken, profileID, permissionKeys);
            lock (_answers) _answers[key] = answer;
            return answer;
        }
    }
}
