using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.UserSession
{
    /// <summary>
    /// Session removal uses a numeric SessionID. The caller's own session is identified separately
    /// by Token.
    /// </summary>
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/IUserSession")]
    [BRIVOVEX.Core.Utility.WCF("Core/UserSession.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface IUserSession
    {
        /// <summary>
        /// Allows a login session to be removed
        /// </summary>
        /// <param name="Token">User Session Token</param>
        /// <param name="SessionID">SessionID to remove</param>
        [OperationContract]
         bool RemoveUserSession(string Token, Int64 SessionID);

        /// <summary>
        /// Loads User Session Data based upon ID
        /// </summary>
        /// <param name="SessionID">User Session ID</param>
        /// <param name="ReadOnly">Is Data Read Only</param>
        [OperationContract]
        UserSessionPayload LoadUserSession(string Token, Int64 SessionID, bool ReadOnly);

        /// <summary>
        /// Unlocks a readonly User Session
        /// </summary>
        /// <param name="Token">User Session Token</param>
        /// <param name="LockToken">Lock Token</param>
        [OperationContract]
        void Unlock(string Token, String LockToken);
    }
}
