/*
 * Declares the WCF contract for release documents, which are keyed by a string ReleaseKey rather
 * than a numeric ID. ReleaseManager uses Load, Save, Unlock and Deactivate through
 * WCF.Create<IRelease>().
 */
using BRIVOVEX.Core;
using System.ServiceModel;
using BRIVOVEX.Core.Deployment.Admin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.Deployment
{
    [ServiceContract(Namespace = "http://www.vendor.example/BRIVOVEX/Core/IRelease")]
    [WCFAttribute("Core/Release.svc", true)]
    [CompressDataSet]
    public interface IRelease
    {
        [OperationContract]
        ReleaseData Load(string Token, bool ReadOnly, string ReleaseKey);

        /// <summary>
        /// ReleaseManager passes false here to keep the lock, which Close later frees through
        /// Unlock.
        /// </summary>
        [OperationContract]
        ReleaseData Save(string Token, ReleaseData Data, bool UnlockAfterSave);

        [OperationContract]
        void Unlock(string Token, string LockToken);

        [OperationContract]
        void Deactivate(string Token, string ReleaseKey);

        [OperationContract]
        dsdAvailRelease LoadReleaseData(string Token, string ReleaseKey);
    }
}
