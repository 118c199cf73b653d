namespace BRIVOVEX.Core.Permission
{
    using System.Runtime.Serialization;
    using BRIVOVEX.Core.DataManager;

    /// <summary>
    /// One permission as IPermission.LoadPermission and SavePermission carry it, with its lock
    /// token and validations.
    /// </summary>
    [DataContract]
    public class PermissionPayload
    {

        [DataMember]
        public dsdPermission Data;

        [DataMember]
        public string LockToken = "";

        [DataMember]
        public dsdValidation dsValidation = new dsdValidation();

    }
}
