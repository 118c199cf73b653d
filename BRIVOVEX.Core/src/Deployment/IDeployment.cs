/*
 * Declares the service contract of the first deployment service, whose single operation returns a
 * dsdDeploymentRef for a caller-supplied token.
 */
namespace BRIVOVEX.Core.Deployment
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System.ServiceModel;

    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IDeployment"), BRIVOVEX.Core.Utility.WCF("Core/Deployment.svc", true)]
    public interface IDeployment
    {
        [OperationContract]
        dsdDeploymentRef GetReferenceData(string Token);
    }
}
