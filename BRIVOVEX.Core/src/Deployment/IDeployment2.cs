/*
 * Declares the WCF service contract for deployment records. It covers loading, saving, unlocking
 * and deleting a deployment, fetching reference data and deployment lists, and moving deployment
 * files as a Stream. Most operations take a Token string first, but UploadFile receives a single
 * message object instead.
 */
using System;
using System.ServiceModel;
using System.IO;
using BRIVOVEX.Core.Utility;


namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// The contract namespace becomes part of the SOAP messages and WSDL names. Changing it breaks
    /// clients built against the current value.
    /// </summary>
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IDeployment2")]
    [WCF("Core/Deployment2.svc", true)]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IDeployment2
    {
        [OperationContract]
        DeploymentData2 Load(String Token, bool ReadOnly, Int64 DeploymentID);

        [OperationContract]
        DeploymentData2 Save(String Token, DeploymentData2 Data, bool UnlockAfterSave);

        [OperationContract]
        void Unlock(String Token, string LockToken);

        [OperationContract]
        void Delete(String Token, Int64 DeploymentID);

        [OperationContract]
        dsdDeploymentRef2 GetReferenceData(String Token);

        [OperationContract]
        Stream DownloadFile(String Token, Int64 DeploymentFileID);

        [OperationContract]
        void UploadFile(DeploymentFileMessage2 UploadData);

        [OperationContract]
        dsdAvailDeployments2 GetAvailableDeployments(string Token);

        [OperationContract]
        dsdAvailDeployments2 GetAllDeployments(string Token);

        [OperationContract]
        dsdAvailDeployments2 GetAllInactiveDeployments(string Token);

    }
}
