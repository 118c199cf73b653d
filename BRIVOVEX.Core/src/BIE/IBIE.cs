/*
 * Declares the flowchart service contract and the interfaces a step shape on the diagram
 * implements. The contract's five calls each take the session token first, and all but Unlock
 * return a BIE_PAYLOAD. A shape gets the case data through SetData, shows a step row through
 * LoadStep, writes it back through SaveStep and adds its outgoing links through CreateConnections.
 * EndStepShape implements each of these as doing nothing.
 */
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

        /// <summary>
        /// EndStepShape keeps Color in its border brush and Foreground in the control's own
        /// foreground.
        /// </summary>
        Brush Color { get; set; }

        string Description { get; set; }

        string Header { get; set; }

        Brush Foreground { get; set; }
    }
}
