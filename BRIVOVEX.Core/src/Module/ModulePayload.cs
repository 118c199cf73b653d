namespace BRIVOVEX.Core.Module
{
    using System.Runtime.Serialization;
    using BRIVOVEX.Core.DataManager;

    /// <summary>
    /// One module as IModule.LoadModule and SaveModule carry it. DataContractSerializer skips
    /// constructors, so these field initializers do not run on deserialized instances.
    /// </summary>
    [DataContract]
    public class ModulePayload
    {

        [DataMember]
        public dsdModule Data;

        [DataMember]
        public string LockToken = "";

        [DataMember]
        public dsdValidation dsValidation = new dsdValidation();

    }
}
