/*
 * Outcome of one step: branch taken and row handed on.
 */
using System.Data;

namespace BRIVOVEX.Core.BIE
{
  public class StepResult
  {
    public bool ExecuteResult { get; set; }

    public DataRow CurrentData { get; set; }
  }
}
