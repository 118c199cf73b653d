using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace BRIVOVEX.Core.BIE.Steps
{
    /// <summary>
    /// The end of a flowchart. It has no step row and no outgoing link: a link that points at it
    /// resolves to no step, which is where the Engine ends the walk of the current row.
    /// </summary>
    public class EndStepShape : RadDiagramShape, IFlowchartStepUI, ISupportDiagramHeader
    {
        public EndStepShape()
        {
            UseDefaultConnectors = true;
            IsConnectorsManipulationEnabled = false;
            Content = new TextBlock() { Text = "End", FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center };
            this.Cursor = Cursors.SizeAll;
            InitStyle();
        }

        /// <summary>
        /// Nothing to load: the end has no step row.
        /// </summary>
        public void LoadStep(dsdSteps StepData, string GUID)
        {
        }

        /// <summary>
        /// Nothing to save: the end has no step row.
        /// </summary>
        public void SaveStep(dsdSteps StepData, IShape Shape, RadDiagram Diagram)
        {
        }

        public bool GetFalseSupported()
        {
            return false;
        }

        public void SetData(DataSet Data)
        {
        }

        /// <summary>
        /// The end has no outgoing link.
        /// </summary>
        public void CreateConnections(RadDiagram Diagram, RadDiagramShape Shape)
        {
        }

        public void InitStyle()
        {
            this.Style = Application.Current.FindResource("HeaderedRadDiagramShape") as Style;
            Header = "End";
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
