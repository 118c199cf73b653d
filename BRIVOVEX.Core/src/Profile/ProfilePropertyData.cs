/*
 * Holds a profile's property dataset, its validation dataset and a lock token that starts empty,
 * each created with the instance.
 */
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Profile
{
    public class ProfilePropertyData
    {

        #region constructors

        public ProfilePropertyData()
        {
        }

        #endregion


        public dsdProfileProperty Data = new dsdProfileProperty();
        public dsdValidation DataValidation = new dsdValidation();
        public string LockToken = "";
    }
}
