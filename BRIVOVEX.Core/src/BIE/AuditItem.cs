using System;

namespace BRIVOVEX.Core.BIE
{
  /// <summary>
  /// One entry of the engine's audit log: what ran (Type, StepID), how it went (StepResult,
  /// LogText, ErrorText) and when. The step constructor stamps the time; the empty one leaves
  /// Timestamp to the caller.
  /// </summary>
  public class AuditItem
  {
    public AuditItem()
    {
    }

    public AuditItem(string type, long stepID)
    {
      Type = type;
      StepID = stepID;
      Timestamp = DateTime.Now;
    }

    public string Type { get; set; }

    public long StepID { get; set; }

    public bool StepResult { get; set; }

    public string LogText { get; set; }

    public string ErrorText { get; set; }

    public DateTime Timestamp { get; set; }
  }
}
