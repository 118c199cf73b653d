/*
 * Declares the WCF contract for permissions. It offers load, save, delete and unlock by permission
 * name, reference data, lists, key checks, and two access checks on an array of permission keys,
 * either against one profile or against any profile.
 */
using System;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Permission
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IPermission")]
    [WCF("Core/Permission.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IPermission
    {
        [OperationContract]
        PermissionPayload LoadPermission(String Token, String PermissionName, bool ReadOnly);
        
        [OperationContract]
        PermissionPayload SavePermission(String Token, PermissionPayload Payload, String LockToken, bool UnlockAfterSave);

        [OperationContract]
        void DeletePermission(String Token, String PermissionName);

        [OperationContract]
        void UnlockPermission(String Token, string LockToken);

        [OperationContract]
        dsdReferenceData LoadReferenceData(String Token);

        [OperationContract]
        bool IsPermissionKeyDuplicate(String Token, String PermissionKey);

        [OperationContract]
        dsdPermission LoadPermissionList(String Token);

        [OperationContract]
        bool DoesModuleKeyExist(String Token, String ModuleKey);

        /// <summary>
        /// The MatchingUserActivePermsOnly flag narrows this list; LoadPermissionList takes no such
        /// flag.
        /// </summary>
        [OperationContract]
        dsdPermission GetPermissionList(String Token, bool MatchingUserActivePermsOnly);

        /// <summary>
        /// This check is scoped to one ProfileID, while HasAccessOnAnyProfile omits that argument.
        /// </summary>
        [OperationContract]
        bool HasAccess(String Token, long ProfileID, string[] PermissionKeys);

        [OperationContract]
        bool HasAccessOnAnyProfile(String Token, string[] PermissionKeys);
    }
}
