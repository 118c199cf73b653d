namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// One profile as IProfile.LoadProfile and SaveProfile carry it: the profile data set (null when
    /// the profile could not be locked), its validations and the lock token.
    /// </summary>
    public class ProfileData
    {
        public dsdProfile Data = new dsdProfile();
        public DataManager.dsdValidation dsValidation = new DataManager.dsdValidation();
        public string LockToken = "";
    }
}
