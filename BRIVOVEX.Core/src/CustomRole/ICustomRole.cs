/*
 * Service contract for custom roles, obtained on the client through WCF.Create<ICustomRole>(). The
 * client passes Cache.SessionToken first, and roles travel as dsdCustomRole or CustomRolePayload.
 */
namespace BRIVOVEX.Core.CustomRole
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.ServiceModel;

    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/ICustomRole"), BRIVOVEX.Core.Utility.WCF("Core/CustomRole.svc")]
    public interface ICustomRole
    {
        [OperationContract]
        dsdCustomRole LoadCustomRolesWithSystemRole(string token, string systemRoleKey);
        [OperationContract]
        dsdCustomRole LoadCustomRoleList(string token);
        [OperationContract]
        dsdCustomRole LoadCustomRoleListByProfileTree(string token, long profileID);
        /// <summary>
        /// When the server reports a "Locked" validation for a load with ReadOnly false,
        /// CustomRoleManager asks the user and then reloads with ReadOnly true.
        /// </summary>
        [OperationContract]
        CustomRolePayload LoadCustomRole(string Token, long CustomRoleID, bool ReadOnly);
        [OperationContract]
        CustomRolePayload SaveCustomRole(string Token, CustomRolePayload Payload, bool UnlockAfterSave);
        [OperationContract]
        void DeleteCustomRole(string Token, long CustomRoleID);
        /// <summary>
        /// Takes the lock token held in the payload, not the role ID.
        /// </summary>
        [OperationContract]
        void UnlockCustomRole(string Token, string LockToken);
        [OperationContract]
        CustomRolePayload DeleteCustomRoleSystemRole(string token, long customRoleID, string systemRoleKey);
    }
}
