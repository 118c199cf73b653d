namespace BRIVOVEX.Core.Deployment
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.IO;
    using System.ServiceModel;

    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IDeployment"), BRIVOVEX.Core.Utility.WCF("Core/Deployment.svc", true)]
    public interface IDeployment
    {
        [OperationContract]
        dsdAvailDeployments GetAllDeployments(string Token);
        [OperationContract]
        dsdAvailDeployments GetAvailableDeployments(string Token);
        [OperationContract]
        dsdDeploymentRef GetReferenceData(string Token);
        [OperationContract]
        DeploymentData Load(string Token, bool ReadOnly, long DeploymentID);
        [OperationContract]
        DeploymentData Save(string Token, DeploymentData Data, bool UnlockAfterSave);
        [OperationContract]
        void Unlock(string Token, string LockToken);
        [OperationContract]
        void Delete(string Token, long DeploymentID);
        /// <summary>
        /// The file arrives as a Stream, which the caller must read to the end and dispose; the
        /// binding has to permit streamed transfer for this operation.
        /// </summary>
        [OperationContract]
        Stream DownloadFile(string Token, long DeploymentFileID);
        /// <summary>
        /// IsOneWay=false makes the client wait for the upload to complete, so a server-side
        /// failure surfaces to the caller as a fault instead of being lost.
        /// </summary>
        [OperationContract(IsOneWay=false)]
        void UploadFile(DeploymentFileMessage UploadData);
    }
}
