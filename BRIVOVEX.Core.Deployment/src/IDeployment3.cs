/*
 * Declares the WCF contract for deployment data, file transfer and build deployment, hosted at the
 * relative address given in WCFAttribute. Every operation takes the session token as its first
 * argument except UploadFile, which carries all of its input in one message object. ReleaseManager
 * reaches it through WCF.Create<IDeployment3>() and uses Load, Save and DeployCode. Deployments
 * are keyed by long IDs and builds by int IDs.
 */
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Deployment.Admin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Surrogates;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;


namespace BRIVOVEX.Core.Deployment
{
    [ServiceContract(Namespace = "http://www.vendor.example/BRIVOVEX/Core/IDeployment3")]
    [WCFAttribute("Core/Deployment3.svc", true)]
    [CompressDataSet]
    public interface IDeployment3
    {
        /// <summary>
        /// ReleaseManager loads with ReadOnly set to true, both when reading build properties and
        /// before clearing file versions, which it then saves.
        /// </summary>
        [OperationContract]
        DeploymentData3 Load(string Token, bool ReadOnly, long DeploymentID);

        /// <summary>
        /// ReleaseManager.ClearVersions passes true for UnlockAfterSave and ignores the returned
        /// data.
        /// </summary>
        [OperationContract]
        DeploymentData3 Save(string Token, DeploymentData3 Data, bool UnlockAfterSave);

        [OperationContract]
        void Unlock(string Token, string LockToken);

        [OperationContract]
        DeploymentData3 Delete(string Token, long DeploymentID);

        [OperationContract]
        void Deactivate(string Token, long DeploymentID);

        [OperationContract]
        dsdDeploymentRef3 GetReferenceData(string Token);

        [OperationContract]
        Stream DownloadFile(string Token, long DeploymentFileID);

        [OperationContract]
        void UploadFile(DeploymentFileMessage3 UploadData);

        [OperationContract]
        dsdAvailDeployments3 GetAvailableDeployments(string Token);

        /// <summary>
        /// Both list operations take a list of deployment IDs; the update variant also takes a
        /// LastUpdated time.
        /// </summary>
        [OperationContract]
        dsdAvailDeployments3 GetAvailableDeploymentList(string Token, List<long> DeploymentIDList);

        [OperationContract]
        dsdAvailDeployments3 GetUpdateDeploymentList(string Token, List<long> DeploymentIDList, DateTime LastUpdated);

        [OperationContract]
        dsdAvailDeployments3 GetAllDeployments(string Token);

        [OperationContract]
        dsdAvailRelease GetAvailableReleases(string Token);

        [OperationContract]
        dsdAvailRelease GetAllReleases(string Token);

        [OperationContract]
        dsdAvailDeployments3 GetAllInactiveDeployments(string Token);

        /// <summary>
        /// Queues a build for the named database; an empty result means queued, other text is the error.
        /// </summary>
        [OperationContract]
        string DeployCode(string Token, string DatabaseName, int BuildID);

        [OperationContract]
        List<BRIVOVEX.Core.Deployment.Admin.BuildInfo> GetBuildInfo(string Token, string BuildDefinitionName);

        [OperationContract]
        string PromoteCode(string Token, string DatabaseName, int BuildID, long ServerSpecID);

        [OperationContract]
        List<DeploymentFileMetadata> GetLaunchFiles(string Token, long DeploymentID);


    }
}
