using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace BRIVOVEX.Core.BIE
{
  /// <summary>
  /// Shared work of the step shapes: drawing their outgoing True, False and plain links, writing a
  /// shape's links into its step row (the only place the links reach the data the Engine walks),
  /// updating step properties, and the row filter of a parent row's children.
  /// </summary>
  public static class BIEHelper
  {
    /// <summary>
    /// Connections with this name are the step's False link; every other connection leaving a shape
    /// is its True link.
    /// </summary>
    private const string FalseConnectionName = "FalseConnection";

    public static void CreateTrueConnection(RadDiagram Diagram, RadDiagramShape Shape, string Label)
    {
      CreateConnection(Diagram, Shape, "TrueConnection", Label, Brushes.Green, "Bottom");
    }

    public static void CreateFalseConnection(RadDiagram Diagram, RadDiagramShape Shape, string Label)
    {
      CreateConnection(Diagram, Shape, FalseConnectionName, Label, Brushes.Red, "Right");
    }

    public static void CreateLinkConnection(RadDiagram Diagram, RadDiagramShape Shape, string Label)
    {
      CreateConnection(Diagram, Shape, "LinkConnection", Label, Brushes.Black, "Bottom");
    }

    /// <summary>
    /// As the start step does: only the source end is attached, the target end lies 100 units away
    /// from the connector so the user can drag it onto the next step.
    /// </summary>
    private static void CreateConnection(RadDiagram Diagram, RadDiagramShape Shape, string Name, string Label, Brush Stroke, string Position)
    {
      Point start = Shape.Connectors[Position].AbsolutePosition;

      RadDiagramConnection connection = new RadDiagramConnection();
      connection.Stroke = Stroke;
      connection.StrokeThickness = 2;
      connection.AllowDelete = true;
      connection.Name = Name;
      connection.SourceConnectorPosition = Position;
      connection.ConnectionType = ConnectionType.Polyline;
      connection.StartPoint = new Point(start.X, start.Y);
      connection.EndPoint = Position == "Right" ? new Point(start.X + 100, start.Y) : new Point(start.X, start.Y + 100);
      connection.TargetCapType = CapType.Arrow2Filled;
      connection.Source = Shape;
      connection.Content = Label;

      Diagram.AddConnection(connection, false);
    }

    /// <summary>
    /// Finds the step row of the shape (GUID = shape Id), writes the targets of the shape's outgoing
    /// connections into its True and False GUIDs ("" where there is none) and returns the step's
    /// property rows.
    /// </summary>
    public static dsdSteps.BIEFlowchartStepPropertyRow[] SaveStepAndGetPropertyRows(dsdSteps StepData, IShape Shape, RadDiagram Diagram, out dsdSteps.BIEFlowchartStepRow StepRow)
    {
      StepRow = StepData.BIEFlowchartStep.First(x => x.RowState != DataRowState.Deleted && x.GUID == Shape.Id);

      string trueGuid = "";
      string falseGuid = "";
      foreach (RadDiagramConnection connection in Diagram.Connections.Where(c => c.Source != null && c.Source.Id == Shape.Id))
      {
        string target = connection.Target == null ? "" : connection.Target.Id;
        if (connection.Name == FalseConnectionName)
          falseGuid = target;
        else
          trueGuid = target;
      }
      if (StepRow.TrueFlowchartStepGUID != trueGuid)
        StepRow.TrueFlowchartStepGUID = trueGuid;
      if (StepRow.FalseFlowchartStepGUID != falseGuid)
        StepRow.FalseFlowchartStepGUID = falseGuid;

      return StepRow.GetBIEFlowchartStepPropertyRows();
    }

    /// <summary>
    /// Sets the value of the named property; a property the step does not have yet is added to the
    /// step that owns the given rows.
    /// </summary>
    public static void SetPropertyRow(dsdSteps.BIEFlowchartStepPropertyRow[] Rows, string Name, string Value)
    {
      dsdSteps.BIEFlowchartStepPropertyRow row = Rows.FirstOrDefault(x => x.Name == Name);
      if (row == null)
        ((dsdSteps.BIEFlowchartStepPropertyDataTable)Rows[0].Table).AddBIEFlowchartStepPropertyRow(Rows[0].BIEFlowchartStepRow, Name, Value);
      else if (row.Value != Value)
        row.Value = Value;
    }

    /// <summary>
    /// A DataView row filter that keeps the rows of Child belonging to Parent, through the relation
    /// between their tables, e.g. "[CaseID] = 12".
    /// </summary>
    public static string GetChildRowFilter(DataRow Parent, DataTable Child)
    {
      DataRelation relation = Parent.Table.ChildRelations.Cast<DataRelation>().First(r => r.ChildTable == Child);
      string[] parts = new string[relation.ChildColumns.Length];
      for (int i = 0; i < parts.Length; i++)
      {
        object value = Parent[relation.ParentColumns[i]];
        string column = "[" + relation.ChildColumns[i].ColumnName.Replace("]", "\\]") + "]";
        if (value == DBNull.Value)
          parts[i] = column + " IS NULL";
        else if (value is string || value is Guid || value is char)
          parts[i] = column + " = '" + value.ToString().Replace("'", "''") + "'";
        else if (value is DateTime)
          parts[i] = column + " = #" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
        else
          parts[i] = column + " = " + Convert.ToString(value, CultureInfo.InvariantCulture);
      }
      return string.Join(" AND ", parts);
    }
  }
}
