/*
 * Designer shape for an audit log step. LoadStep finds the step's flowchart row by GUID, creating
 * it if absent, and fills the embedded UI from its property rows. SaveStep writes the header and
 * the UI values back as the LogText and ExecuteTrue properties. The shape has a single outgoing
 * link, as GetFalseSupported returns false.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

using BRIVOVEX.Core.BIE;

namespace BRIVOVEX.Core.BIE.Steps
{
  public class AuditLogStepShape : RadDiagramShape, IFlowchartStepUI, ISupportDiagramHeader
  {
    AuditLogStepUI _ui;

    public AuditLogStepShape()
    {
      this.UseDefaultConnectors = true;
      this._ui = new AuditLogStepUI();
      Content = _ui;
      this.Cursor = Cursors.SizeAll;

      this.InitStyle();
    }

    public void LoadStep(dsdSteps StepData, string GUID)
    {
      dsdSteps.BIEStepTypeRow rowStepType = null;

      // If no step type with this key exists, a new row gets a null step type.
      rowStepType = StepData.BIEStepType.Where(x => x.BIEStepTypeKey == "AuditLogStep").FirstOrDefault();
      Console.WriteLine(GetType().ToString());
      
      dsdSteps.BIEFlowchartStepRow row = StepData.BIEFlowchartStep.Where(x => x.GUID == GUID).FirstOrDefault();
      // An existing row supplies the header; a new row is added under the first BIEFlowchart row
      // with the current Header, "Audit Log" by default, so StepData must hold at least one
      // flowchart row.
      if (row != null)
        Header = row.Name;
      if (row == null)
      {
        StepData.BIEFlowchartStep.AddBIEFlowchartStepRow(StepData.BIEFlowchart[0], rowStepType,
                                                         this.Header, "description", "tech Desc", null, null,
                                                         GUID);
      }
      else
      {
        dsdSteps.BIEFlowchartStepPropertyRow[] rowProps = row.GetBIEFlowchartStepPropertyRows();
        foreach (dsdSteps.BIEFlowchartStepPropertyRow rowProp in rowProps)
        {
          switch (rowProp.Name)
          {
            case "LogText":
              _ui.LogText = rowProp.Value;
              break;
            case "ExecuteTrue":
              bool boolVal;
              // A value that doesn't parse leaves boolVal false, so the checkbox ends up cleared.
              Boolean.TryParse(rowProp.Value, out boolVal);
              _ui.ExecuteTrue = boolVal;
              break;
          }
        }
      }
    }

    public void SaveStep(dsdSteps StepData, IShape Shape, RadDiagram Diagram)
    {
      dsdSteps.BIEFlowchartStepRow rowStep;
      dsdSteps.BIEFlowchartStepPropertyRow[] rowProperties = BIEHelper.SaveStepAndGetPropertyRows(StepData, Shape, Diagram, out rowStep);
      rowStep.Name = Header;

      // The first save adds both property rows; later saves update the existing ones by name.
      if (rowProperties.Count() == 0)
      {
        StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(rowStep, "LogText", _ui.LogText);
        StepData.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(rowStep, "ExecuteTrue", _ui.ExecuteTrue.ToString());
      }
      else
      {
        BIEHelper.SetPropertyRow(rowProperties, "LogText", _ui.LogText);
        BIEHelper.SetPropertyRow(rowProperties, "ExecuteTrue", _ui.ExecuteTrue.ToString());
      }
    }

    public bool GetFalseSupported()
    {
      return false;
    }

    public void SetData(DataSet Data) { }

    public void CreateConnections(RadDiagram Diagram, RadDiagramShape Shape)
    {
      // One link with an empty label, matching the single outcome this shape supports.
      BIEHelper.CreateLinkConnection(Diagram, Shape, "");
    }

    public void InitStyle()
    {
      // FindResource throws if the application has no resource with this key.
      this.Style = Application.Current.FindResource("HeaderedRadDiagramShape") as Style;
      this.Header = "Audit Log";
      this.DataContext = this;
    }

    public string Header
    {
      get;
      set;
    }

    public string Description
    {
      get;
      set;
    }

    /// <summary>
    /// Color maps straight onto the shape's BorderBrush.
    /// </summary>
    public Brush Color
    {
      get
      {
        return this.BorderBrush;
      }
      set
      {
        this.BorderBrush = value;
      }
    }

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
