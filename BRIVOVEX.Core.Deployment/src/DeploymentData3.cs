/*
 * Carries a deployment dataset, its validation dataset and a lock token together as one
 * serializable data contract.
 */
using System.ServiceModel;
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Deployment
{
	[DataContract()]
	public class DeploymentData3
	{
		[DataMember()]
		public dsdDeployment3 Data;
        [DataMember()]
        public dsdValidation dsValidation;
        [DataMember()]
		public string LockToken = "";
    }

}
