/*
 * Step that chooses its branch by deserializing a DevExpress CriteriaOperator from the XML in
 * ExpressionText, filtering a view of the named table in the row's DataSet, and returning true
 * only when every row of that table passes. An empty expression or any exception gives false, with
 * the reason in the audit item. The incoming row is always handed on unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using DevExpress.Xpf.Editors.Filtering;
using DevExpress.Data.Filtering;

namespace BRIVOVEX.Core.BIE.Steps
{
  public class DecisionStep : StepBase, IGetAuditInfo
  {
    private string _expressionText = "";
    private string _selectedTable = "";
    AuditItem _auditItem;

    public override StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null)
    {
      _auditItem = new AuditItem("Decision Step", StepID);

      StepResult displayResult = new StepResult();
      displayResult.CurrentData = row;
      if (string.IsNullOrEmpty(_expressionText))
      {
        _auditItem.StepResult = false;
        _auditItem.LogText = "Expression was empty.";
        displayResult.ExecuteResult = false;
        return displayResult;
      }
      try
      {
        // The table is looked up by name in the DataSet that owns the current row, so that row
        // must belong to a table in a DataSet.
        DataView viewFiltered = new DataView(row.Table.DataSet.Tables[_selectedTable]);
        FilterControl control = new FilterControl();
        control.SourceControl = viewFiltered;

        XmlSerializer serializer = new XmlSerializer(typeof (DevExpress.Data.Filtering.CriteriaOperator));
        // The expression text is written to a memory stream so XmlSerializer can read it as XML.
        MemoryStream stream = new MemoryStream();
        StreamWriter writter = new StreamWriter(stream);
        writter.Write(this._expressionText);
        writter.Flush();
        stream.Position = 0;
        CriteriaOperator filter = (CriteriaOperator)serializer.Deserialize(stream);
        stream.Close();
        
        control.FilterCriteria = filter;
        control.ApplyFilter();
        // With five rows in the table, five passing gives true and four gives false; an empty
        // table gives 0 == 0 and so true.
        _auditItem.StepResult = viewFiltered.Count == row.Table.DataSet.Tables[_selectedTable].Rows.Count;
        _auditItem.LogText = "[" + filter.ToString() + "] = " + (_auditItem.StepResult ? "TRUE" : "FALSE");
        displayResult.ExecuteResult = _auditItem.StepResult;
      }
      catch (Exception ex)
      {
        _auditItem.StepResult = false;
        _auditItem.LogText = "ERROR: " + ex.Message;
        displayResult.ExecuteResult = false;
      }
      return displayResult;
    }

    /// <summary>
    /// Missing keys keep the empty defaults, and an empty expression makes the step return false.
    /// </summary>
    public override void LoadStepProperties(Dictionary<string, string> stepProperties)
    {
      string p;
      if (stepProperties.TryGetValue("ExpressionText", out p))
        this._expressionText = p;
      if (stepProperties.TryGetValue("SelectedTable", out p))
        this._selectedTable = p;
    }

    public AuditItem GetAuditInfo()
    {
      return _auditItem;
    }
  }
}
