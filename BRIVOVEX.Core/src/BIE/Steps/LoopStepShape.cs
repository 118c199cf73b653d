/*
 * Provides the diagram shape for a loop step and moves its relation name and filter XML between a
 * LoopStepUI editor and the dsdSteps dataset. LoadStep either creates a placeholder step row for a
 * new GUID or copies the stored properties into the editor, and SaveStep writes the editor values
 * back. The true connection is labelled Loop and the false one End Loop, matching the two results
 * LoopStep returns.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls;
using System.Data;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors.Filtering;
using DevExpress.Data.Filtering;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;

namespace BRIVOVEX.Core.BIE.Steps
{
	public class LoopStepShape : RadDiagramShape, IFlowchartStepUI, ISupportDiagramHeader
	{
		LoopStepUI _ui;

		#region Constructor
		public LoopStepShape()
		{
			UseDefaultConnectors = true;
			_ui = new LoopStepUI();
			Content = _ui;
			this.Cursor = Cursors.SizeAll;

			// Style shape
			InitStyle();
		}
		#endregion

		#region IFlowchartStepUI
		public void LoadStep(dsdSteps StepData, string GUID)
		{
			var StepDataRow = StepData.BIEStepType.Where(x => x.BIEStepTypeKey == "LoopStep").FirstOrDefault();

			var stepRow = StepData.BIEFlowchartStep.Where(x => x.GUID == GUID).FirstOrDefault();
			// A new step keeps the header "Loop" set by InitStyle.
			if (stepRow != null)
				Header = stepRow.Name;
			if (stepRow == null)
			{
				// Minimum name is a required field
				// Add a step to BIEFlowchartSteps table
				StepData.BIEFlowchartStep.AddBIEFlowchartStepRow(StepData.BIEFlowchart[0], StepDataRow, "name", "description", "tech Desc", null, null, GUID);
			}
			else
			{
				dsdSteps.BIEFlowchartStepPropertyRow[] properties = stepRow.GetBIEFlowchartStepPropertyRows();
				foreach (var property in properties)
				{
					switch (property.Name)
					{
						case "FilterCriteriaXml":
							_ui.FilterCriteriaXml = property.Value;
							break;
						case "RelationName":
							_ui.RelationName = property.Value;
							break;
					}
				}
			}
		}

		public void SaveStep(dsdSteps StepData, IShape Shape, RadDiagram Diagram)
		{
			dsdSteps.BIEFlowchartStepRow stepRow;
			var stepProperties = BIEHelper.SaveStepAndGetPropertyRows(StepData, Shape, Diagram, out stepRow);
			stepRow.Name = this.Header;

			// No property rows yet means a first save, so both rows are added; otherwise the
			// existing rows are updated in place.
			if (stepProperties.Count() == 0)
			{
				StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(stepRow, "FilterCriteriaXml", _ui.FilterCriteriaXml);
				StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(stepRow, "RelationName", _ui.RelationName);
			}
			else
			{
				BIEHelper.SetPropertyRow(stepProperties, "FilterCriteriaXml", _ui.FilterCriteriaXml);
				BIEHelper.SetPropertyRow(stepProperties, "RelationName", _ui.RelationName);
			}
		}

		public bool GetFalseSupported()
		{
			return true;
		}

		public void SetData(DataSet Data)
		{
			// The filter editor is bound to the RIV_Case table whatever RelationName is set to.
			_ui.filterControl.SourceControl = Data.Tables["RIV_Case"];
		}
		#endregion

		public void CreateConnections(RadDiagram Diagram, RadDiagramShape Shape)
		{
			BIEHelper.CreateTrueConnection(Diagram, Shape, "Loop");
			BIEHelper.CreateFalseConnection(Diagram, Shape, "End Loop");
		}

		public void InitStyle()
		{
			Style = System.Windows.Application.Current.FindResource("HeaderedRadDiagramShape") as Style;
			Header = "Loop";
			// Makes this shape the binding source, so the style's bindings resolve against its own
			// properties such as Header.
			DataContext = this;
		}

		public string Header { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Maps to BorderBrush, so setting Color recolours the shape's border.
		/// </summary>
		public Brush Color
		{
			get { return BorderBrush; }
			set { BorderBrush = value; }
		}

		public new Brush Foreground
		{
			get { return base.Foreground; }
			set { base.Foreground = value; }
		}
	}
}
