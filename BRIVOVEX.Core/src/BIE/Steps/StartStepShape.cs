using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Input;
using BRIVOVEX.Core.DataManager;
using Telerik.Windows.Controls.Diagrams;

namespace BRIVOVEX.Core.BIE.Steps
{
    /// <summary>
    /// This is the shape/UI that is displayed on the Diagram representing a StartStep
    /// </summary>
    public class StartStepShape : RadDiagramShape, IFlowchartStepUI, ISupportDiagramHeader
    {
        /// <summary>
        /// The starting table lives on the UI control. The shape only forwards it when loading and
        /// saving.
        /// </summary>
        StartStepUI _ui = null;
        public StartStepShape()
        {
            // Default connectors give the shape its Bottom connector, which CreateConnections
            // relies on. Connector editing is turned off so users cannot change them.
            UseDefaultConnectors = true;
            IsConnectorsManipulationEnabled = false;
            _ui = new StartStepUI();
            Content = _ui;

            this.Cursor = Cursors.SizeAll;
            // InitStyle runs after Content is set. It applies the header template and sets the
            // default "Start" header.
            InitStyle();
        }
        /// <summary>
        /// Load the current step data
        /// </summary>
        public void LoadStep(dsdSteps StepData,string GUID)
        {
            dsdSteps.BIEStepTypeRow StepTypeRow = null;
            // This can be null if no "StartStep" type row exists. It is only used when a new step
            // row has to be added.
            StepTypeRow = StepData.BIEStepType.Where(x => x.BIEStepTypeKey == "StartStep").FirstOrDefault();
            
            //Find the BIEFlowChartStep row that represents this Step
            var row = StepData.BIEFlowchartStep.Where(x => x.GUID == GUID).FirstOrDefault();
            // A stored name replaces the default "Start" header. With no row, a new one is added
            // under the first flowchart with placeholder texts, and the UI keeps its defaults.
            if (row != null) Header = row.Name;

            //Add a reocd if the step does not exist
            if (row == null)
            {
                //Create a new step
                StepData.BIEFlowchartStep.AddBIEFlowchartStepRow(StepData.BIEFlowchart[0], StepTypeRow, "name", "description", "tech Desc", null, null,GUID);
            }
            else
            { 
                //load the step properties
                var stepProperties = row.GetBIEFlowchartStepPropertyRows();
                foreach (dsdSteps.BIEFlowchartStepPropertyRow prop in stepProperties)
                {
                    // Only "StartingTable" is read. Any other property names on the row are
                    // ignored.
                    switch (prop.Name)
                    { 
                        case "StartingTable":
                            _ui.StartingTable = prop.Value;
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
            // This returns the step's existing property rows and hands back its flowchart row
            // through the out parameter.
            var stepProperties = BIEHelper.SaveStepAndGetPropertyRows(StepData, Shape, Diagram, out FlowchartStepRow);
            //Save Header
            FlowchartStepRow.Name = Header;
            
            //save the step properties
            if (stepProperties.Count() == 0)
            {
                // On the first save there are no property rows yet, so one is added. Later saves
                // update it in place, so the property is never duplicated.
                StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(FlowchartStepRow, "StartingTable", _ui.StartingTable);
            }
            else
            {
                BIEHelper.SetPropertyRow(stepProperties, "StartingTable", _ui.StartingTable);
            }
        }

        /// <summary>
        /// This step doesnt support false statements
        /// </summary>
        /// <returns></returns>
        public bool GetFalseSupported()
        {
            // A start step has only one outgoing link and no false branch.
            return false;
        }

        public void SetData(DataSet Data)
        {
            // Only the first call fills the table list. See StartStepUI.SetData.
            _ui.SetData(Data);
        }

        /// <summary>
        /// Only the source end is attached. The target stays loose, 100 units straight below the
        /// Bottom connector, so the user can drag it onto the next step.
        /// </summary>
        public void CreateConnections(RadDiagram Diagram, RadDiagramShape Shape)
        {
            //Create Link to Next Step
            RadDiagramConnection connection = new RadDiagramConnection();
            connection.Stroke = Brushes.Green;
            connection.StrokeThickness = 2;
            connection.AllowDelete = true;
            connection.Name = "StartConnection";
            connection.SourceConnectorPosition = "Bottom";
            connection.ConnectionType = ConnectionType.Polyline;
            connection.StartPoint = new Point(Shape.Connectors["Bottom"].AbsolutePosition.X, Shape.Connectors["Bottom"].AbsolutePosition.Y);
            connection.EndPoint = new Point(Shape.Connectors["Bottom"].AbsolutePosition.X, Shape.Connectors["Bottom"].AbsolutePosition.Y + 100);
            connection.TargetCapType = CapType.Arrow2Filled;
            connection.Source = Shape;

            Border lbl = new Border();
            System.Windows.Controls.Label inner = new System.Windows.Controls.Label();
            inner.Background = Brushes.Green;
            inner.Foreground = Brushes.White;
            inner.FontWeight = FontWeights.Bold;
            inner.HorizontalContentAlignment = HorizontalAlignment.Center;
            inner.Content = "Start";

            lbl.BorderBrush = Brushes.DarkGreen;
            lbl.BorderThickness = new Thickness(2);
            lbl.CornerRadius = new CornerRadius(3);
            lbl.Child = inner;

            connection.Content = lbl;
            Diagram.AddConnection(connection, false);    
        }
        /// <summary>
        /// Initialise Style and Other defaults
        /// </summary>
        public void InitStyle()
        {
            // FindResource throws if "HeaderedRadDiagramShape" is missing from the application
            // resources. The header is drawn by this style.
            this.Style = Application.Current.FindResource("HeaderedRadDiagramShape") as Style;
            Header = "Start";
            // The shape is its own DataContext so the template can bind to Header, Description and
            // Color.
            DataContext = this;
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
                // Color is simply the shape's BorderBrush.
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
                // This passes straight through to the inherited Foreground.
                return base.Foreground;
            }
            set
            {
                base.Foreground = value;
            }
        }
    }
}
