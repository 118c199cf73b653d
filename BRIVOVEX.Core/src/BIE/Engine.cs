/*
 * Runs a flowchart, loaded through the BIE WCF service, over every row of a DataTable. For each
 * start step and each row it walks the diagram. GetStep loads the step class named by the
 * step-type row, InitStep configures it and ExecuteStep runs it, and the True or False GUID of
 * that step's row picks the next shape until none is found. A stack of flowchart names in progress
 * turns a re-entered name into an audit entry and an exception. Step audit info and load or init
 * failures all go into one list, which GetAuditLog returns as the live object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.BIE
{
  public class Engine
  {
    public dynamic StepBag = new ExpandoObject();
    private List<AuditItem> _auditLog = new List<AuditItem>();
    /// <summary>
    /// Names of flowcharts whose Execute is still running on this engine; pushed on entry and
    /// popped after a normal finish.
    /// </summary>
    private Stack<string> _flowchartStack = new Stack<string>();

    public string FileName { get; set; }

    public void Execute(string FlowchartName, DataTable Table, object DataBag, string ServiceURI = "")
    {
      dsdSteps StepData;

      StepData = LoadFlowchartStepData(FlowchartName, ServiceURI);

      // The check comes after the step data is loaded, so a repeated name still costs one service
      // call before the loop is reported.
      if (_flowchartStack.Contains(FlowchartName))
      {
        // Builds the chain by popping every entry, which also empties the stack: with A then B
        // pushed and A requested again, it yields "A => B => A".
        var stack = FlowchartName;
        while (_flowchartStack.Count > 0)
          stack = _flowchartStack.Pop() + " => " + stack;

        ManualAddToAuditLog(new AuditItem
                            {
                              Type = "Loop Detected",
                              LogText = "ERROR: Loop detected while processing " + FlowchartName,
                              ErrorText = "Loop in the following diagram chain: " + stack,
                              Timestamp = DateTime.Now
                            });
        throw new Exception("ERROR: Loop detected when processing BIE Diagram. Call chain is: " + stack);
      }
      _flowchartStack.Push(FlowchartName);

      // Every start step runs over every row, so two start steps and three rows give six separate
      // walks.
      foreach (dsdSteps.BIEFlowchartStepRow startStep in StepData.BIEFlowchartStep.Select("StepTypeKey = 'StartStep'"))
      {
        foreach (DataRow row in Table.Rows)
        {
          // GetStep builds a new instance on each call, so no step object or audit item is shared
          // between rows or visits.
          StepBase step = GetStep(startStep);
          // Each step works on the row the previous step handed on (a loop hands on its child rows,
          // then the parent again).
          DataRow current = row;
          while (step != null)
          {
            // A DataBag that isn't an ExpandoObject reaches the step as null.
            StepResult result = step.ExecuteStep(this, current, DataBag as ExpandoObject);
            current = result.CurrentData;

            if (step is IGetAuditInfo)
              _auditLog.Add(((IGetAuditInfo)step).GetAuditInfo());

            // The step's ID leads back to its flowchart row, whose True or False GUID names the
            // next shape.
            var thisStep = StepData.BIEFlowchartStep.FirstOrDefault(c => c.BIEFlowchartStepID == step.StepID);

            dsdSteps.BIEFlowchartStepRow nextStep;

            if (result.ExecuteResult)
            {
              // if true, look up shape coresponding to the value of TrueFlowchartStepGUID in FlowchartStep table
              nextStep = StepData.BIEFlowchartStep.FirstOrDefault(c => c.GUID == thisStep.TrueFlowchartStepGUID);
            }
            else
            {
              // if false, look up shape coresponding to the value of FalseFlowchartStepGUID in FlowchartStep table
              nextStep = StepData.BIEFlowchartStep.FirstOrDefault(c => c.GUID == thisStep.FalseFlowchartStepGUID);
            }

            // A missing link, an unmatched GUID or a step that failed to load gives null and ends
            // this row's walk.
            step = GetStep(nextStep);
          }
        }
      }

      // Only reached when nothing throws; an exception leaves this name on the stack.
      _flowchartStack.Pop();
    }

    /// <summary>
    /// Returns null for a null row and, after adding an audit item, for any failure to load, create
    /// or initialize the step.
    /// </summary>
    private StepBase GetStep(dsdSteps.BIEFlowchartStepRow flowchartStepRow)
    {
      if (flowchartStepRow == null)
        return null;

      StepBase step;

      try
      {
        //look up step type, get assembly and class names of the step
        Assembly a = Assembly.LoadFile(System.IO.Path.Combine(System.Environment.CurrentDirectory, flowchartStepRow.BIEStepTypeRow.AssemblyFile));
        Type t = a.GetType(flowchartStepRow.BIEStepTypeRow.ClassName);
        // A class name not found in the assembly, or a class not derived from StepBase, throws
        // here and is logged as a load failure.
        step = (StepBase)Activator.CreateInstance(t);
      }
      catch (Exception e)
      {
        _auditLog.Add(
          new AuditItem
            {
              Type = "Failure loading assembly",
              LogText = flowchartStepRow.StepTypeKey,
              ErrorText = e.ToString(),
              Timestamp = DateTime.Now
            });

        return null;
      }


      try
      {
        InitStep(step, flowchartStepRow);
      }
      catch (Exception e)
      {
        _auditLog.Add(
          new AuditItem
            {
              Type = "Failure initializing step",
              LogText = flowchartStepRow.StepTypeKey,
              ErrorText = e.ToString(),
              Timestamp = DateTime.Now
            });
        return null;
      }

      return step;
    }

    /// <summary>
    /// Duplicate property names make Dictionary.Add throw, which GetStep records as an
    /// initialization failure.
    /// </summary>
    private void InitStep(StepBase step, dsdSteps.BIEFlowchartStepRow flowchartStepRow)
    {
      step.StepID = flowchartStepRow.BIEFlowchartStepID;
      step.Name = flowchartStepRow.Name;
      step.Description = flowchartStepRow.Description;
      var p = new Dictionary<string, string>();
      foreach (dsdSteps.BIEFlowchartStepPropertyRow r in flowchartStepRow.GetBIEFlowchartStepPropertyRows())
        p.Add(r.Name, r.Value);
      step.LoadStepProperties(p);
    }

    public List<AuditItem> GetAuditLog()
    {
      return _auditLog;
    }

    /// <summary>
    /// Reads the step data set from XML at the given name plus ".data"; for example, "Flow1"
    /// becomes "Flow1.data".
    /// </summary>
    private dsdSteps LoadStepDataFromMainWindowDiagram(string FileName)
    {
      var d = new dsdSteps();
      d.ReadXml(FileName + ".data");
      return d;
    }

    private dsdSteps LoadFlowchartStepData(string flowChartName, string ServiceURI)
    {
      // Both branches load the same way; an empty URI only switches WCF.Create to its
      // parameterless overload.
      if (!string.IsNullOrEmpty(ServiceURI))
      {
        IBIE svc = WCF.Create<IBIE>(ServiceURI);
        BIE_PAYLOAD payload = svc.Load(Cache.SessionToken, flowChartName, true);
        return payload.Data;
      }
      else
      {
        IBIE svc = WCF.Create<IBIE>();
        BIE_PAYLOAD payload = svc.Load(Cache.SessionToken, flowChartName, true);
        return payload.Data;
      }
    }

    public void ManualAddToAuditLog(AuditItem aud)
    {
      if (_auditLog == null)
      {
        _auditLog = new List<AuditItem>();
      }
      _auditLog.Add(aud);
    }
  }
}
