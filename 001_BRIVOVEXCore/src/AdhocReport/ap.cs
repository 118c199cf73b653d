namespace BRIVOVEX.Core.AdhocReport
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Field names form the serialized member names, so renaming AdhocReportID, AvailFieldsDataSet
    /// or RelationPaths breaks clients built against the current contract.
    /// </summary>
    [DataContract]
    public struct ADHOCAVAILFIELDDATA
    {
        [DataMember]
        public long AdhocReportID;
        [DataMember]
        public dsdAvailFields AvailFieldsDataSet;
        [DataMember]
        public string[] RelationPaths;
    }
}

namespace BRIVOVEX.Core.AdhocReport
{
    using System;
    using System.Data;
    using System.Runtime.Serialization;

    [DataContract]
    public struct AdhocRunData
    {
        /// <summary>
        /// No [DataMember] is on TemplateData or Data, so under the data contract serializer
        /// neither field is sent over the wire; add the attribute before using this struct as a
        /// service return value.
        /// </summary>
        public dsdAdhocReportTemplate TemplateData;
        public DataSet Data;
    }
}

namespace BRIVOVEX.Core.AdhocReport
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.ServiceModel;

    /// <summary>
    /// CompressDataSet applies to every operation here, and the WCF attribute gives the service
    /// path relative to the service root; client and server must agree on both.
    /// </summary>
    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IAdhocReport"), BRIVOVEX.Core.Utility.WCF("Core/AdhocReport.svc")]
    public interface IAdhocReport
    {
        /// <summary>
        /// ReadOnly false requests an edit lock whose token comes back in the result; each such
        /// lock should later be released through UnlockDefinition or a save that unlocks.
        /// </summary>
        [OperationContract]
        AdhocDefinitionData LoadDefinition(string Token, bool ReadOnly, long AdhocReportID);
        /// <summary>
        /// Saving needs the LockToken issued by a non-read-only load; UnlockAfterSave true releases
        /// that lock, and false keeps it for further saves.
        /// </summary>
        [OperationContract]
        AdhocDefinitionData SaveDefinition(string Token, dsdAdhocReport Data, string LockToken, bool UnlockAfterSave);
        [OperationContract]
        void UnlockDefinition(string Token, string LockToken);
        [OperationContract]
        void DeleteDefinition(string Token, long AdhocReportID);
        [OperationContract]
        AdhocTemplateData LoadTemplate(string Token, bool ReadOnly, long AdhocReportTemplateID);
        [OperationContract]
        AdhocTemplateData SaveTemplate(string Token, dsdAdhocReportTemplate Data, string LockToken, bool UnlockAfterSave);
        [OperationContract]
        void UnlockTemplate(string Token, string LockToken);
        [OperationContract]
        void DeleteTemplate(string Token, long AdhocReportTemplateID);
        [OperationContract]
        dsdAdhocReportReference GetReferenceData(string Token);
        [OperationContract]
        ADHOCAVAILFIELDDATA GetAvailableFields(string Token, string AdhocReportName);
        [OperationContract]
        ADHOCAVAILFIELDDATA GetAllAvailableFields(string Token, string RootTableName);
        /// <summary>
        /// Optional parameter defaults are not part of the WCF contract, so generated proxies may
        /// require every argument to be passed explicitly.
        /// </summary>
        [OperationContract]
        DataSet RunSmartReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null);
        [OperationContract]
        DataSet RunReport(string Token, dsdAdhocReportTemplate AdhocTemplateData, int TopCount, int StartRow, bool IsWatchList = false, long? ProfileID = null);
        [OperationContract]
        dsdAdhocReportTemplateList GetTemplateList(string Token, string AdhocReportName);
        [OperationContract]
        dsdAdhocReportTemplate GetAllTemplates(string Token, string AdhocReportName);
        [OperationContract]
        dsdAdhocReportTemplate GetAllSearchTemplates(string Token, string AdhocReportName);
        [OperationContract]
        dsdAdhocReportTemplateList GetTemplateListAll(string Token, long AdhocReportTypeID);
        [OperationContract]
        dsdAdhocReportDetails GetReportDetails(string Token, long AdhocReportID);
        [OperationContract]
        dsdAdhocReportDetails GetReportDetailsByName(string Token, string AdhocReportName);
        [OperationContract]
        dsdAdhocReportTemplate GetReportTemplateByName(string Token, string AdhocReportTemplateName);
        [OperationContract]
        byte[] RunReportAsPDF(string Token, string AdhocReportTemplateName, string Filter, Dictionary<string, string> FilterParameters);
        [OperationContract]
        void AddToWatchList(string Token, string TableKeyName, long ID);
        [OperationContract]
        void RemoveFromWatchList(string Token, string TableKeyName, long ID);
    }
}

namespace BRIVOVEX.Core.AdhocReport.Picker
{
    using System;

    /// <summary>
    /// Controls how picker results are cached: not at all, the entire set, or only the results of
    /// the most recent search.
    /// </summary>
    public enum PickerCacheModeType
    {
        None,
        FullCache,
        LastSearch
    }
}

namespace BRIVOVEX.Core.AdhocReport.ReportDesigner
{
    using DevExpress.XtraReports.UI;
    using System;

    public interface IDesignController
    {
        /// <summary>
        /// Raised with the saved layout string when the designer saves; subscribe before calling
        /// DesignReport.
        /// </summary>
        event Action<string> Save;

        void DesignReport(XtraReport report);
    }
}

namespace BRIVOVEX.Core.Audit
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.Data;
    using System.ServiceModel;

    /// <summary>
    /// The second WCF argument here is false, unlike Deployment, which passes true; its meaning is
    /// defined by that attribute, so keep it as it stands.
    /// </summary>
    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IAudit"), BRIVOVEX.Core.Utility.WCF("Core/Audit.svc", false)]
    public interface IAudit
    {
        [OperationContract]
        dsdAuditDetails GetAuditDetails(string Token, DataSet Data);
    }
}

namespace BRIVOVEX.Core.Auth
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.ServiceModel;

    /// <summary>
    /// This namespace lacks the BRIVOVEX/Core segment the other contracts use, so it must stay exactly
    /// as written to keep matching the service.
    /// </summary>
    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/Auth/IWindowsAuth"), BRIVOVEX.Core.Utility.WCF("WindowsAuth.svc")]
    public interface IWindowsAuth
    {
        /// <summary>
        /// This is the only operation shown that takes no Token, since it is the call that yields
        /// one.
        /// </summary>
        [OperationContract]
        string AuthenticateUser(string Username, string Password);
    }
}

namespace BRIVOVEX.Core.AutoReport
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.ServiceModel;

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
        /// <summary>
        /// The lock token travels inside AutoReportPayload rather than as a separate argument, so
        /// the payload returned by Load must be passed back intact.
        /// </summary>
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

namespace BRIVOVEX.Core.BIE
{
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.Data;
    using System.ServiceModel;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Diagrams.Core;
    using System.Windows.Media;

    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IBIE"), BRIVOVEX.Core.Utility.WCF("Core/BIE.svc")]
    public interface IBIE
    {
        [OperationContract]
        BIE_PAYLOAD CreateNewBIEPayload(string Token);
        [OperationContract]
        BIE_PAYLOAD GetBIESteps(string Token);
        [OperationContract]
        BIE_PAYLOAD Load(string Token, string FlowchartKey, bool ReadOnly);
        [OperationContract]
        BIE_PAYLOAD Save(string Token, BIE_PAYLOAD Payload, string LockToken, bool UnlockAfterSave);
        [OperationContract]
        void Unlock(string Token, string LockToken);
    }

    public interface IFlowchartStepUI
    {
        void CreateConnections(RadDiagram Diagram, RadDiagramShape Shape);
        /// <summary>
        /// Indicates whether the step supports a false branch; CreateConnections should take this
        /// into account when adding outgoing links.
        /// </summary>
        bool GetFalseSupported();
        /// <summary>
        /// The GUID names the step inside StepData that this UI should display.
        /// </summary>
        void LoadStep(dsdSteps StepData, string GUID);
        void SaveStep(dsdSteps StepData, IShape Shape, RadDiagram Diagram);
        void SetData(DataSet Data);
    }

    public interface IGetAuditInfo
    {
        AuditItem GetAuditInfo();
    }

    public interface ISupportDiagramHeader
    {
        void InitStyle();

        Brush Color { get; set; }

        string Description { get; set; }

        string Header { get; set; }

        Brush Foreground { get; set; }
    }
}

namespace BRIVOVEX.Core.DataDictionary
{
    using BRIVOVEX.Core.Profile.Defaults;
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.ServiceModel;

    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IDataDictionary"), BRIVOVEX.Core.Utility.WCF("Core/DataDictionary.svc")]
    public interface IDataDictionary
    {
        [OperationContract]
        void Delete(string Token, long DictionaryID);
        [OperationContract]
        DictionaryData Load(string Token, bool ReadOnly, long DictionaryID);
        [OperationContract]
        dsdDictionaryTable Load_Table(string Token, bool ReadOnly, long DictionaryID, long DictionaryTableID);
        [OperationContract]
        DictionaryData Save(string Token, dsdDictionary DictionaryData, string LockToken, bool UnlockAfterSave);
        [OperationContract]
        void Unlock(string Token, string LockToken);
        [OperationContract]
        dsdDictionaryPrefix LoadDictionaryPrefixByLogicalName(string Token, string DictionaryLogicalName);
        /// <summary>
        /// Combines the supplied dictionary with schema information from the given server and
        /// database, and returns the merged dataset.
        /// </summary>
        [OperationContract]
        dsdDictionary MergeDatabaseInfo(string Token, dsdDictionary dsDictionaryData, string ServerName, string DatabaseName);
    }
}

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
