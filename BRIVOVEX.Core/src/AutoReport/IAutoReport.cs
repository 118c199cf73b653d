/*
 * Declares the WCF service contract for automated reports, in which every operation takes a Token
 * string as its first argument. It covers loading, saving, deleting, unlocking, running and
 * resending a report by its AutoReportID, plus fetching reference, admin and query-run data.
 */
namespace BRIVOVEX.Core.AutoReport
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.ServiceModel;

    /// <summary>
    /// The Namespace URI is part of the contract that clients see, so changing it changes the
    /// contract on the wire.
    /// </summary>
    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IAutoReport"), BRIVOVEX.Core.Utility.WCF("Core/AutoReport.svc")]
    public interface IAutoReport
    {
        [OperationContract]
        void Unlock(string Token, string LockToken);
        [OperationContract]
        AutoReportPayload Load(string Token, long AutoReportID, bool ReadOnly);
        [OperationContract]
        dsdAutoReportAdmin LoadAdminData(string Token, long AutoReportID, DateTime StartDate, DateTime EndDate);
        [OperationContract]
        dsdAutoReportQueryRun LoadQueryRunData(string Token, long ReportQueryRunID);
        [OperationContract]
        AutoReportPayload Save(string Token, AutoReportPayload Data, bool UnlockAfterSave);
        [OperationContract]
        void Delete(string Token, long AutoReportID);
        [OperationContract]
        dsdAutoReportReference LoadReference(string Token);
        [OperationContract]
        void RunAutoReport(string Token, long AutoReportID);
        [OperationContract]
        void ResendAutoReport(string Token, long AutoReportID, long AutoReportLogID);
    }
}
