/*
 * Puts a decision step on the BIE diagram as a headed shape whose content is a DecisionStepUI
 * holding the chosen table and filter expression. LoadStep either copies an existing step row's
 * name and properties into the shape or adds a new step row under the first flowchart. SaveStep
 * writes the header, the link targets and both properties back. SaveStep needs an undeleted step
 * row whose GUID is the shape's Id, such as LoadStep adds, because the helper it calls uses First
 * and throws when none matches.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace BRIVOVEX.Core.BIE.Steps
{
    /// <summary>
    /// Designer shape of a DecisionStep. It keeps the step's SelectedTable and ExpressionText (the
    /// filter as CriteriaOperator XML) as property rows of its step row, and draws a True and a
    /// False link.
    /// </summary>
    public class DecisionStepShape : RadDiagramShape, IFlowchartStepUI, ISupportDiagramHeader
    {
        DecisionStepUI _ui;

        public DecisionStepShape()
        {
            // Default connectors supply the named Bottom and Right connectors that BIEHelper looks
            // up when drawing the True and False links.
            UseDefaultConnectors = true;
            _ui = new DecisionStepUI();
            Content = _ui;
            this.Cursor = Cursors.SizeAll;
            InitStyle();
        }

        public void LoadStep(dsdSteps StepData, string GUID)
        {
            dsdSteps.BIEStepTypeRow StepTypeRow = StepData.BIEStepType.Where(x => x.BIEStepTypeKey == "DecisionStep").FirstOrDefault();

            var row = StepData.BIEFlowchartStep.Where(x => x.GUID == GUID).FirstOrDefault();
            if (row != null) Header = row.Name;

            if (row == null)
            {
                // A new row gets placeholder texts, and the shape keeps the Decision header from
                // InitStyle; SaveStep later overwrites the row's name with that header.
                StepData.BIEFlowchartStep.AddBIEFlowchartStepRow(StepData.BIEFlowchart[0], StepTypeRow, "name", "description", "tech Desc", null, null, GUID);
            }
            else
            {
                foreach (dsdSteps.BIEFlowchartStepPropertyRow prop in row.GetBIEFlowchartStepPropertyRows())
                {
                    // Property names other than these two are ignored.
                    switch (prop.Name)
                    {
                        case "SelectedTable":
                            _ui.SelectedTable = prop.Value;
                            break;
                        case "ExpressionText":
                            _ui.ExpressionText = prop.Value;
                            break;
                    }
                }
            }
        }

        public void SaveStep(dsdSteps StepData, IShape Shape, RadDiagram Diagram)
        {
            dsdSteps.BIEFlowchartStepRow FlowchartStepRow;
            var stepProperties = BIEHelper.SaveStepAndGetPropertyRows(StepData, Shape, Diagram, out FlowchartStepRow);
            FlowchartStepRow.Name = Header;

            // On the first save the step has no property rows, and SetPropertyRow reads Rows[0]
            // when it must add one, so both rows are added directly here.
            if (stepProperties.Count() == 0)
            {
                StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(FlowchartStepRow, "SelectedTable", _ui.SelectedTable);
                StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(FlowchartStepRow, "ExpressionText", _ui.ExpressionText);
            }
            else
            {
                // Later saves change a value only when it differs; a property missing from an
                // older step, say ExpressionText, is added under the same step row.
                BIEHelper.SetPropertyRow(stepProperties, "SelectedTable", _ui.SelectedTable);
                BIEHelper.SetPropertyRow(stepProperties, "ExpressionText", _ui.ExpressionText);
            }
        }

        /// <summary>
        /// A decision has a False branch.
        /// </summary>
        public bool GetFalseSupported()
        {
            return true;
        }

        public void SetData(DataSet Data)
        {
            _ui.SetData(Data);
        }

        public void CreateConnections(RadDiagram Diagram, RadDiagramShape Shape)
        {
            BIEHelper.CreateTrueConnection(Diagram, Shape, "True");
            // The helper names this link FalseConnection, which is how SaveStep tells its target
            // apart from the True link's; the labels are only display text.
            BIEHelper.CreateFalseConnection(Diagram, Shape, "False");
        }

        public void InitStyle()
        {
            this.Style = Application.Current.FindResource("HeaderedRadDiagramShape") as Style;
            Header = "Decision";
            DataContext = this;
        }

        public string Header { get; set; }

        public string Description { get; set; }

        public Brush Color
        {
            get { return this.BorderBrush; }
            set { this.BorderBrush = value; }
        }

        public new Brush Foreground
        {
            get { return base.Foreground; }
            set { base.Foreground = value; }
        }
    }
}
