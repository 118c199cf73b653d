/*
 * Bundles a profile dataset, a validation dataset and a lock token, all non-null initially.
 */
namespace BRIVOVEX.Core.Profile
{
    public class ProfileExData
    {
        public dsdProfileEx Data = new dsdProfileEx();
        public DataManager.dsdValidation dsValidation = new DataManager.dsdValidation();
        public string LockToken = "";

    }
}
