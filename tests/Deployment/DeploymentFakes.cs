/*
 * Fakes for the deployment and release services that record what reaches them in static fields for
 * the tests to inspect. Only the two list reads and Unlock do any work, and every other member
 * throws NotSupportedException, so an unexpected call fails loudly. The counters and lists are
 * shared by every instance and are not reset anywhere in this file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Deployment.Admin;

namespace BRIVOVEX.Tests.Deployment
{
    /// <summary>The deployment service: counts the list reads and records the unlocks.</summary>
    public class FakeDeployment3 : IDeployment3
    {
        /// <summary>
        /// Each call adds one to its counter; the counts keep growing across tests until something
        /// else resets them.
        /// </summary>
        public static int ReferenceCalls, AllDeploymentsCalls;
        public static readonly List<string> Unlocked = new List<string>();

        /// <summary>
        /// Each call returns a new, empty dataset.
        /// </summary>
        public dsdDeploymentRef3 GetReferenceData(string Token) { ReferenceCalls++; return new dsdDeploymentRef3(); }
        public dsdAvailDeployments3 GetAllDeployments(string Token) { AllDeploymentsCalls++; return new dsdAvailDeployments3(); }
        /// <summary>
        /// Records token and lock token joined by a bar, so Unlock("t", "l") adds "t|l".
        /// </summary>
        public void Unlock(string Token, string LockToken) { Unlocked.Add(Token + "|" + LockToken); }

        /// <summary>
        /// The remaining members throw so that a call the test did not expect fails it.
        /// </summary>
        public DeploymentData3 Load(string Token, bool ReadOnly, long DeploymentID) { throw new NotSupportedException(); }
        public DeploymentData3 Save(string Token, DeploymentData3 Data, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public DeploymentData3 Delete(string Token, long DeploymentID) { throw new NotSupportedException(); }
        public void Deactivate(string Token, long DeploymentID) { throw new NotSupportedException(); }
        public Stream DownloadFile(string Token, long DeploymentFileID) { throw new NotSupportedException(); }
        public void UploadFile(DeploymentFileMessage3 UploadData) { throw new NotSupportedException(); }
        public dsdAvailDeployments3 GetAvailableDeployments(string Token) { throw new NotSupportedException(); }
        public dsdAvailDeployments3 GetAvailableDeploymentList(string Token, List<long> DeploymentIDList) { throw new NotSupportedException(); }
        public dsdAvailDeployments3 GetUpdateDeploymentList(string Token, List<long> DeploymentIDList, DateTime LastUpdated) { throw new NotSupportedException(); }
        public dsdAvailRelease GetAvailableReleases(string Token) { throw new NotSupportedException(); }
        public dsdAvailRelease GetAllReleases(string Token) { throw new NotSupportedException(); }
        public dsdAvailDeployments3 GetAllInactiveDeployments(string Token) { throw new NotSupportedException(); }
        public string DeployCode(string Token, string DatabaseName, int BuildID) { throw new NotSupportedException(); }
        public List<BuildInfo> GetBuildInfo(string Token, string BuildDefinitionName) { throw new NotSupportedException(); }
        public string PromoteCode(string Token, string DatabaseName, int BuildID, long ServerSpecID) { throw new NotSupportedException(); }
        public List<DeploymentFileMetadata> GetLaunchFiles(string Token, long DeploymentID) { throw new NotSupportedException(); }
    }

    /// <summary>The release service: records the unlocks.</summary>
    public class FakeRelease : IRelease
    {
        /// <summary>
        /// Uses the same "token|lock" format as FakeDeployment3.Unlocked, but it is a separate
        /// list.
        /// </summary>
        public static readonly List<string> Unlocked = new List<string>();

        public void Unlock(string Token, string LockToken) { Unlocked.Add(Token + "|" + LockToken); }

        /// <summary>
        /// The other release members throw NotSupportedException.
        /// </summary>
        public ReleaseData Load(string Token, bool ReadOnly, string ReleaseKey) { throw new NotSupportedException(); }
        public ReleaseData Save(string Token, ReleaseData Data, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public void Deactivate(string Token, string ReleaseKey) { throw new NotSupportedException(); }
        public dsdAvailRelease LoadReleaseData(string Token, string ReleaseKey) { throw new NotSupportedException(); }
    }
}
