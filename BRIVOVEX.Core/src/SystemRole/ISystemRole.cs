/*
 * WCF service contract for system roles identified by a string key. A role is loaded as a
 * SystemRolePayload with a ReadOnly flag, saved with an option to unlock, or released with
 * UnlockSystemRole using a lock token, and deletion works on the key. Other operations list roles,
 * find roles holding a permission key, find custom roles linked to a role, check for a duplicate
 * key and remove one permission from a role.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using BRIVOVEX.Core.CustomRole;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.SystemRole
{
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/ISystemRole")]
    [BRIVOVEX.Core.Utility.WCF("Core/SystemRole.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface ISystemRole
    {
        [OperationContract]
        SystemRolePayload LoadSystemRole(string Token, string SystemRoleKey, bool ReadOnly);

        [OperationContract]
        SystemRolePayload SaveSystemRole(string Token, SystemRolePayload Data, bool UnlockAfterSave);

        [OperationContract]
        void DeleteSystemRole(string Token,string SystemRoleKey);

        [OperationContract]
        void UnlockSystemRole(string Token,string LockToken);
        
         [OperationContract]
        dsdCustomRole LoadCustomRolesWithSystemRole(string Token, string SystemRoleKey);

         [OperationContract]
         dsdSystemRole LoadSystemRolesWithPermission(string token, string permissionKey);

         [OperationContract]
         dsdSystemRole LoadSystemRoleList(string token);

         [OperationContract]
         bool IsSystemRoleKeyDuplicate(string token, string systemRoleKey);

         [OperationContract]
         SystemRolePayload DeleteSystemRolePermission(string token, string systemRoleKey, string permissionKey);

    }
}
