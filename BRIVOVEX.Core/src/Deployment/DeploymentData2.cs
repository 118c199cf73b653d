using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// Carries one deployment (IDeployment2), its validation data and the edit lock token between
    /// service and client.
    /// </summary>
    [DataContract()]
    public class DeploymentData2
    {
        [DataMember()]
        public dsdDeployment2 Data;
        [DataMember()]
        public dsdValidation dsValidation;
        [DataMember()]
        public string LockToken = "";
    }
}
