using System;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.Session
{
    /// <summary>
    /// The contract namespace is part of every SOAP action and message element name, so changing it
    /// breaks clients built against the current value.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/BRIVOVEX/Core/ISession")]
    [WCF("Core/Session.svc")]
    [CompressDataSet] 
    public interface ISession
    {
        /// <summary>
        /// Used to handle non throttling logins for PTL.
        /// </summary>
        [OperationContract]
        string Login(string Username, string Password);

        /// <summary>
        /// Used by services to login as a user.  Returns a token for the new user.
        /// </summary>
        [OperationContract]
        string LoginAs(string token, string username, out string errs);

        /// <summary>
        /// Used by PTL to login.
        /// </summary>
        [OperationContract]
        string LoginWithNoExpireChecks(string Username, string Password);

        /// <summary>
        /// Used by services to end a session.
        /// </summary>
        [OperationContract]
        void Logout(string Token);

        /// <summary>
        /// Used by the client to check if session is still active.
        /// </summary>
        [OperationContract]
        bool Tick(string Token);

        /// <summary>
        /// Operation names come from method names, and a service contract cannot overload them, so
        /// renaming this breaks existing clients.
        /// </summary>
        [OperationContract]
        dsdSessionInfo GetSessionInfo(string Token);

        /// <summary>
        /// Properties are looked up by name and carried as strings, so any typed value has to be
        /// converted by the caller.
        /// </summary>
        [OperationContract]
        string GetSessionProperty(string token, string propName);

        /// <summary>
        /// Parameter names become message element names, so the lower-case token here must stay as
        /// it is, even though other operations use Token.
        /// </summary>
        [OperationContract]
        void SetSessionProperty(string token, string propName, string propValue);

        /// <summary>
        /// Used by the software to e-mail users error reports.
        /// <param name="Token">A valid session token.</param>
        /// <param name="Subject">The subject of the e-mail.</param>
        /// <param name="ErrorData">Error data to send via e-mail.</param>
        /// <param name="UserComments">Comments from the user.</param>
        /// <param name="LogData">Log data to send via e-mail.</param>
        /// </summary>
        [OperationContract]
        void EmailErrorReport(string Token, string Subject, string ErrorData, string UserComments, string LogData);

        /// <summary>
        /// This is used for Single Sign-On.  It is assumed that the module has validated 
        /// this session through some process of their own. It is only valid if the module key
        /// of the session matches this module's key.  The session will only be active long 
        /// enough to complete its own tick.
        /// </summary>
        [OperationContract]
        void RemoveSession(string Token, string SessionID);

        /// <summary>
        /// This is used for Single Sign-On.  It is assumed that the module has validated 
        /// this will activate a user account link for the current token.
        /// </summary>
        [OperationContract]
        bool ActivateUserAccountLink(string Token, long UserAccountLinkID);

        /// <summary>
        /// This is used for Single Sign-On.  It is assumed that the module has validated 
        /// this will deactivate a user account link for the current token.
        /// </summary>
        [OperationContract]
        bool DeactivateUserAccountLink(string Token, long UserAccountLinkID);

        ///<summary>Returns a list of available modules for this user and product combination</summary>
        [OperationContract]
        dsdModuleInfo GetAvailableModules(string Token);

        /// <summary>Returns a list of available modules for a given release key</summary>
        [OperationContract]
        dsdModuleInfo GetAvailableModulesByReleaseKey(string Token, string ReleaseKey);

        /// <summary>
        /// Sends a whole dsdSessionProperty set in one call, where SetSessionProperty sends a
        /// single name and value.
        /// </summary>
        [OperationContract]
        void SaveSessionProperties(string token, dsdSessionProperty sessionProp);
    }
}
