/*
 * Marks the start of a flowchart run by logging a start message with the step's Name and passing
 * the incoming row through with a true result.
 */
using System.Collections.Generic;
using System.Data;

namespace BRIVOVEX.Core.BIE.Steps
{
    public class StartStep : StepBase, IGetAuditInfo
    {
        #region Constructor
        public StartStep()
        {
			
        }
		#endregion

		#region Local members
		private AuditItem _auditItem;

		#endregion

		#region StepBase members
		public override StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null)
		{
			// A new audit item is made on each call, so GetAuditInfo returns only the latest run.
			_auditItem = new AuditItem("Start Step", StepID);
			_auditItem.LogText = "--- Started Processing " + this.Name + " ---";
			_auditItem.StepResult = true;
			// Nothing to do here, just pass data back.
			return new StepResult() { CurrentData = row, ExecuteResult = true };
		}

		/// <summary>
		/// Takes no properties, so anything supplied is ignored.
		/// </summary>
		public override void LoadStepProperties(Dictionary<string, string> stepProperties)
		{
		}

		public AuditItem GetAuditInfo()
		{
			return _auditItem;
		}
		#endregion
	}
}
