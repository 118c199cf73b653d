namespace BRIVOVEX.Core.SystemRole
{
    using System.Runtime.Serialization;
    using BRIVOVEX.Core.DataManager;

    /// <summary>
    /// One system role as ISystemRole carries it, with its lock token and the validations the
    /// server returns (also after DeleteSystemRolePermission).
    /// </summary>
    [DataContract]
    public class SystemRolePayload
    {

        [DataMember]
        public dsdSystemRole Data;

        [DataMember]
        public string LockToken = "";

        [DataMember]
        public dsdValidation ValidationDataSet = new dsdValidation();

    }
}
