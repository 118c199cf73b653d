/*
 * Diagram shape for a validation step: it hosts a ValidationStepUI and moves the step's settings
 * between that control and the dsdSteps data set. LoadStep looks up the BIEFlowchartStep row by
 * GUID. When the row is found, it copies the saved name into Header and the four validation
 * properties into the control; when it is missing, it adds a row with placeholder values. SaveStep
 * writes Header back to the step row and then adds or updates the ValidationName,
 * ValidationDescription, ValidationType and ValidationColumnName property rows. These are the same
 * keys ValidationStep.LoadStepProperties reads when the flowchart runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Input;

namespace BRIVOVEX.Core.BIE.Steps
{
    public class ValidationStepShape:RadDiagramShape,IFlowchartStepUI,ISupportDiagramHeader
    {
        ValidationStepUI _ui;

        public ValidationStepShape()
        {
            this.UseDefaultConnectors = true;
            _ui = new ValidationStepUI();
            Content = _ui;

            this.Cursor = Cursors.SizeAll;
            // Runs after Content is set and gives Header its default of "Validation", which
            // LoadStep replaces only when a saved row exists.
            InitStyle();
        }
        /// <summary>
        /// Load the current step data
        /// </summary>
        public void LoadStep(dsdSteps StepData, string GUID)
        {
            dsdSteps.BIEStepTypeRow StepTypeRow = null;
            // Null if no step type has this key; it is used only when a new step row is created
            // below.
            StepTypeRow = StepData.BIEStepType.Where(x => x.BIEStepTypeKey == "ValidationStep").FirstOrDefault();

            //Find the BIEFlowChartStep row that represents this Step
            var row = StepData.BIEFlowchartStep.Where(x => x.GUID == GUID).FirstOrDefault();
            if (row != null) Header = row.Name;

            //Add a reocd if the step does not exist
            if (row == null)
            {
                //Create a new step
                StepData.BIEFlowchartStep.AddBIEFlowchartStepRow(StepData.BIEFlowchart[0], StepTypeRow, "name", "description", "tech Desc", null, null, GUID);
            }
            else
            {
                //load the step properties
                var stepProperties = row.GetBIEFlowchartStepPropertyRows();
                // Property names other than the four below are skipped; if a name appears twice,
                // the later row's value wins.
                foreach (dsdSteps.BIEFlowchartStepPropertyRow prop in stepProperties)
                {
                    switch (prop.Name)
                    { 
                        case "ValidationName":
                            _ui.ValidationName = prop.Value;
                            break;
                        case "ValidationDescription":
                            _ui.ValidationDescription = prop.Value;
                            break;
                        case "ValidationType":
                            _ui.ValidationType = prop.Value;
                            break;
                        case "ValidationColumnName":
                            _ui.ValidationColumnName = prop.Value;
                            break;

                    }
                }

            }
        }
        /// <summary>
        /// Save Step data to the Database
        /// </summary>
        public void SaveStep(dsdSteps StepData, IShape Shape, RadDiagram Diagram)
        {
            dsdSteps.BIEFlowchartStepRow FlowchartStepRow;
            // The helper hands back the step row through the out parameter, and that row's Name
            // then takes the current Header.
            var stepProperties = BIEHelper.SaveStepAndGetPropertyRows(StepData, Shape, Diagram, out FlowchartStepRow);
            //Save Header
            FlowchartStepRow.Name = Header;

            //save the step properties
            if (stepProperties.Count() == 0)
            {
                // No property rows means the step has never been saved with properties, such as a
                // row just added by LoadStep, so all four are added.
                StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(FlowchartStepRow, "ValidationName", _ui.ValidationName);
                StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(FlowchartStepRow, "ValidationDescription", _ui.ValidationDescription);
                StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(FlowchartStepRow, "ValidationType", _ui.ValidationType);
                StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(FlowchartStepRow, "ValidationColumnName", _ui.ValidationColumnName);
            }
            else
            {
                // Otherwise each value is written to the existing row of that name through
                // BIEHelper.SetPropertyRow.
                BIEHelper.SetPropertyRow(stepProperties, "ValidationName", _ui.ValidationName);
                BIEHelper.SetPropertyRow(stepProperties, "ValidationDescription", _ui.ValidationDescription);
                BIEHelper.SetPropertyRow(stepProperties, "ValidationType", _ui.ValidationType);
                BIEHelper.SetPropertyRow(stepProperties, "ValidationColumnName", _ui.ValidationColumnName);
            }

        }

        /// <summary>
        /// This step doesnt support false statements
        /// </summary>
        /// <returns></returns>
        public bool GetFalseSupported()
        {
            return false;
        }

        /// <summary>
        /// The validation settings need no table list, so the data set is not used.
        /// </summary>
        public void SetData(DataSet Data)
        { 
        }

        public void CreateConnections(Telerik.Windows.Controls.RadDiagram Diagram, RadDiagramShape Shape)
        {
            // The outgoing link is built by BIEHelper rather than here.
            BIEHelper.CreateLinkConnection(Diagram, Shape, "");     
        }
        /// <summary>
        /// Initialise Style and Other defaults
        /// </summary>
        public void InitStyle()
        { 
            // FindResource searches the application's resources and throws if the key is missing;
            // the as cast leaves Style null if the resource is not a Style.
            this.Style = Application.Current.FindResource("HeaderedRadDiagramShape") as Style;
            Header = "Validation";
            this.DataContext = this;
        }
        /// <summary>
        /// The title for this step displays below it
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// Description displays when you hover over the step
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// The color of this item
        /// </summary>
        public Brush Color
        {
            get
            {
                // Color is the shape's BorderBrush under another name, so setting either one
                // changes the outline.
                return this.BorderBrush;
            }
            set
            {
                this.BorderBrush = value;
            }
        }
        /// <summary>
        /// Foreground Color
        /// </summary>
        public Brush Foreground
        {
            get
            {
                return base.Foreground;
            }
            set
            {
                base.Foreground = value;
            }
        }
    }

    
}
