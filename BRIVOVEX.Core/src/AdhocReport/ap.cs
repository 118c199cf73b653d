/*
 * Declares the WCF service contracts and data shapes for ad hoc reports, auditing and Windows
 * authentication, along with a picker cache-mode enum and a report-designer controller interface.
 * Every service operation here takes a string Token first, except AuthenticateUser, which takes a
 * username and password. Results come back as plain DataSet, byte arrays, strings, the field-data
 * struct below or the dsd types.
 */
namespace BRIVOVEX.Core.AdhocReport
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// DataContractSerializer carries only members marked DataMember, so a new field needs that
    /// attribute to travel. The three here send the report ID, its available-field set and an array
    /// of relation path strings.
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
    /// WCF identifies this contract by its Namespace plus interface name, and each operation by its
    /// method name, so renaming any of them stops matching a deployed service and its existing
    /// clients.
    /// </summary>
    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IAdhocReport"), BRIVOVEX.Core.Utility.WCF("Core/AdhocReport.svc")]
    public interface IAdhocReport
    {
        [OperationContract]
        AdhocDefinitionData LoadDefinition(string Token, bool ReadOnly, long AdhocReportID);
        /// <summary>
        /// Definitions and templates follow the same load, save, unlock and delete pattern. Save
        /// and unlock are keyed by a caller-held LockToken string rather than the record ID, and
        /// UnlockAfterSave is passed alongside the save.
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
        /// The C# compiler fills in the defaults for IsWatchList and ProfileID at each call site,
        /// so callers through this interface that omit them send false and null. The service still
        /// receives every parameter. RunReport has the identical signature.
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
        /// <summary>
        /// The report is picked by template name rather than ID, with a filter string and
        /// name-value parameters, and the result comes back as a raw byte array.
        /// </summary>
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
    /// Members take implicit values 0, 1 and 2 in declaration order, so inserting or reordering one
    /// shifts any stored or serialized numbers.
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

    /// <summary>
    /// Only a DevExpress XtraReport goes in, with no return value. Anything coming back surfaces
    /// through the Save event's single string argument.
    /// </summary>
    public interface IDesignController
    {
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
    /// This contract has a single operation taking a token and a plain DataSet. Unlike the other
    /// two contracts, its WCF attribute carries a second argument, false.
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
        /// Username and Password travel as plain string parameters, and the result is a single
        /// string.
        /// </summary>
        [OperationContract]
        string AuthenticateUser(string Username, string Password);
    }
}
