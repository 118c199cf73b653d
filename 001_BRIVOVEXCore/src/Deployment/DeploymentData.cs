using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// Carries one deployment (IDeployment), its validation data and the edit lock token between
    /// service and client.
    /// </summary>
    [DataContract()]
    public class DeploymentData
    {
        [DataMember()]
        public dsdDeployment Data;
        [DataMember()]
        public dsdValidation dsValidation;
        [DataMember()]
        public string LockToken = "";
    }
}
