/*
 * DataContract payload carrying a dsdUser record, a lock token that starts empty, and a
 * pre-created dsdValidation object.
 */
namespace BRIVOVEX.Core.User
{
    using System.Runtime.Serialization;
    using BRIVOVEX.Core.DataManager;

    [DataContract]
    public class UserData
    {

        [DataMember]
        public dsdUser Data;

        [DataMember]
        public string LockToken = "";

        [DataMember]
        public dsdValidation dsValidation = new dsdValidation();

    }
}
