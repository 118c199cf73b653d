using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.SystemMessages
{
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/SystemMessages/ISystemMessage")]
    [BRIVOVEX.Core.Utility.WCF("Core/SystemMessage.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface ISystemMessage
    {
        #region Methods

        /// <summary>
        /// Locks taken by LoadSystemMessage with ReadOnly false are released here using the lock
        /// token, not the session token.
        /// </summary>
        [OperationContract]
        void UnlockSystemMessage(string Token, string LockToken);

        [OperationContract]
        SystemMessagePayload LoadSystemMessage(string Token, bool ReadOnly, long SystemMessageID);

        [OperationContract]
        dsdSystemMessageSimple LoadSystemMessageByID(string token, long systemMessageID);

        /// <summary>
        /// LastModified is nullable, so callers can pass null when they have no earlier timestamp.
        /// </summary>
        [OperationContract]
        dsdSystemMessageSimple LoadSystemMessagesByLastModified(string Token, DateTime? LastModified);

        [OperationContract]
        dsdSystemMessageReferenceData LoadSystemMessageReferenceData(string Token);

        /// <summary>
        /// UpdateModifiedOn decides whether this save touches the modified time. That time feeds
        /// LoadSystemMessagesByLastModified and the modified time passed to DoNotShowSystemMessage.
        /// </summary>
        [OperationContract]
        SystemMessagePayload SaveSystemMessage(string Token, SystemMessagePayload SystemMessagePayload, bool UnlockAfterSave, bool UpdateModifiedOn);

        [OperationContract]
        SystemMessagePayload DeleteSystemMessage(string Token, long SystemMessageID);

        /// <summary>
        /// Add a System Message View Log Record
        /// </summary>
        [OperationContract]
        bool AddSystemMessageViewLogRecord(string Token, dsdSystemMessageViewLog dsd);

        /// <summary>
        /// Save the Do Not Show Again flag in the system message view for the user.
        /// </summary>
        [OperationContract]
        bool DoNotShowSystemMessage(String token, long userID, long systemMessageID, DateTime systemMessageModifiedOn);

        /// <summary>
        /// Method to delete message view records for a given systemmessages and user
        /// </summary>
        [OperationContract]
        bool DeleteSystemMessageLogRecords(String token, long systemMessageID, long userID);

        #endregion Methods
    }
}
