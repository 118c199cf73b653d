/*
 * Abstract base for flowchart steps: Engine sets StepID, Name and Description and calls
 * LoadStepProperties before ExecuteStep, whose result picks the True or False next shape.
 */
using System.Collections.Generic;
using System.Data;

namespace BRIVOVEX.Core.BIE
{
  public abstract class StepBase
  {
    public long StepID { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public long TrueStepID { get; set; }

    public long FalseStepID { get; set; }

    public abstract StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null);

    public abstract void LoadStepProperties(Dictionary<string, string> stepProperties);
  }
}
