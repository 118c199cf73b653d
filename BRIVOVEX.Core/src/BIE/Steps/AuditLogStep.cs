/*
 * Step that records a configured log text and returns the configured ExecuteTrue value as its
 * branch, passing the row on unchanged. Engine reads the AuditItem through GetAuditInfo after each
 * run.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace BRIVOVEX.Core.BIE.Steps
{
  public class AuditLogStep : StepBase, IGetAuditInfo
  {
    AuditItem _auditItem;

    private string _logText = "Default Log Text";
    private bool _executeTrue = true;

    public override StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null)
    {
      _auditItem = new AuditItem();
      _auditItem.Type = "Audit Log";
      _auditItem.StepID = StepID;
      _auditItem.StepResult = _executeTrue;
      _auditItem.LogText = _logText;
      return new StepResult { CurrentData = row, ExecuteResult = _executeTrue };
    }

    public override void LoadStepProperties(Dictionary<string, string> stepProperties)
    {
      string p;
      if (stepProperties.TryGetValue("ExecuteTrue", out p))
        _executeTrue = Convert.ToBoolean(p);
      if (stepProperties.TryGetValue("LogText", out p))
        _logText = p;
    }

    public AuditItem GetAuditInfo()
    {
      return _auditItem;
    }
  }
}
