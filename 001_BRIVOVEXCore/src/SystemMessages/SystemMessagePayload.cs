namespace BRIVOVEX.Core.SystemMessages
{
    using System.Runtime.Serialization;

    /// <summary>
    /// One system message as ISystemMessage loads, saves and deletes it.
    /// </summary>
    [DataContract]
    public class SystemMessagePayload
    {
        [DataMember]
        public dsdSystemMessage SystemMessageDataSet;
    }
}
