namespace BRIVOVEX.Core.CustomRole
{
    using System.Runtime.Serialization;
    using BRIVOVEX.Core.DataManager;

    /// <summary>
    /// One custom role as ICustomRole carries it, with its lock token and the validations the server
    /// returns (also after DeleteCustomRoleSystemRole).
    /// </summary>
    [DataContract]
    public class CustomRolePayload
    {

        [DataMember]
        public dsdCustomRole Data;

        [DataMember]
        public string LockToken = "";

        [DataMember]
        public dsdValidation ValidationDataSet = new dsdValidation();

    }
}
