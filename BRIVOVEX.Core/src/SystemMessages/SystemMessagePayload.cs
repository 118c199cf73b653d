namespace BRIVOVEX.Core.SystemMessages
{
    using System.Runtime.Serialization;

    /// <summary>
    /// One system message as ISystemMessage loads, saves and deletes it, with the lock token of an
    /// editable load and the validations the server returns.
    /// </summary>
    [DataContract]
    public class SystemMessagePayload
    {
        [DataMember]
        public dsdSystemMessage SystemMessageDataSet;

        [DataMember]
        public string LockToken = "";

        [DataMember]
        public DataManager.dsdValidation ValidationDataSet = new DataManager.dsdValidation();
    }
}
