/*
 * Walks the child rows of a data row one per call, so the engine can run a loop body for each
 * child and then leave on the false branch. The first call for a StepID builds a queue of child
 * rows and keeps it in engine.StepBag, keyed by StepID, together with the starting row. That queue
 * can be narrowed by a serialized DevExpress filter. Later calls dequeue the next child. Once the
 * queue is empty, the state is removed and the starting row is returned with a false result, so a
 * later call begins a fresh loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Data.Filtering;
using System.IO;
using System.Xml.Serialization;

namespace BRIVOVEX.Core.BIE.Steps
{
	public class LoopStep : StepBase, IGetAuditInfo
	{
		#region Local members
		/// <summary>
		/// Replaced on every ExecuteStep call, so GetAuditInfo reports only the latest pass.
		/// </summary>
		private AuditItem _auditItem;
		/// <summary>
		/// Both settings start empty and are filled by LoadStepProperties; an empty filter means
		/// every child row of the relation is queued.
		/// </summary>
		private string _relationName = "";
		private string _filterCriteriaXml = "";

		#endregion

		#region StepBase members
		public override StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null)
		{
			_auditItem = new AuditItem("Loop Step", StepID);

			// Create step context if it dont exist
			if(!((IDictionary<string, object>)engine.StepBag).ContainsKey("LoopStepTracking"))
				engine.StepBag.LoopStepTracking = new Dictionary<Int64, Queue<DataRow>>();
			// Both dictionaries are keyed by StepID, so different loop steps keep separate queues
			// and starting rows in the shared bag.
			if (!((IDictionary<string, object>)engine.StepBag).ContainsKey("LoopStepOriginalRow"))
				engine.StepBag.LoopStepOriginalRow = new Dictionary<Int64, DataRow>();

			#region Get context
			Dictionary<Int64, Queue<DataRow>> loopStepTracking = engine.StepBag.LoopStepTracking;
			Queue<DataRow> rows;
			#endregion

			#region Check for entry/exit
			// No queue for this step means a loop is starting, either for the first time or after
			// the previous loop finished and removed its entry.
			if (!loopStepTracking.ContainsKey(StepID))
			{
				// Starting a loop, so assign children to tracking queue
				if (_relationName == string.Empty || !row.Table.ChildRelations.Contains(_relationName))
				{
					_auditItem.StepResult = false;
					_auditItem.LogText = string.Format("Relation name {0} doesnt exist as a child relation to table {1}", _relationName, row.Table.TableName);
					return new StepResult() { CurrentData = row, ExecuteResult = false };
				}

				// Set original row for loop setup.
				engine.StepBag.LoopStepOriginalRow.Add(StepID, row);

				if (_filterCriteriaXml == "")
				{
					rows = new Queue<DataRow>(row.GetChildRows(_relationName));
					loopStepTracking.Add(StepID, rows);
				}
				else
				{
					DataView dv = new DataView(row.Table.ChildRelations[_relationName].ChildTable);

					DevExpress.Xpf.Editors.Filtering.FilterControl fc = new DevExpress.Xpf.Editors.Filtering.FilterControl();
					fc.SourceControl = dv;
					XmlSerializer xser = new XmlSerializer(typeof(CriteriaOperator));
					MemoryStream s = new MemoryStream();
					StreamWriter sw = new StreamWriter(s);
					sw.Write(_filterCriteriaXml);
					sw.Flush();
					s.Position = 0;
					DevExpress.Data.Filtering.CriteriaOperator xpCriteria = (DevExpress.Data.Filtering.CriteriaOperator)xser.Deserialize(s);
					s.Close();
					fc.FilterCriteria = xpCriteria;
					fc.ApplyFilter();

					// ANDs the helper's filter for this row with whatever RowFilter the view holds
					// after ApplyFilter, so only rows meeting both are queued.
					dv.RowFilter = string.Format("({0}) AND ({1})", BIEHelper.GetChildRowFilter(row, row.Table.ChildRelations[_relationName].ChildTable), dv.RowFilter);

					rows = new Queue<DataRow>();
					foreach (DataRowView drv in dv)
						rows.Enqueue(drv.Row);

					loopStepTracking.Add(StepID, rows);
				}
			}
			else
			{
				rows = loopStepTracking[StepID];
			}

			// Also reached on the entry call when no child rows match, so an empty relation goes
			// straight to the false branch and clears its state at once.
			if (rows.Count == 0)
			{
				// Did complete the loop.
				loopStepTracking.Remove(StepID);
				DataRow originalRow = engine.StepBag.LoopStepOriginalRow[StepID];
				engine.StepBag.LoopStepOriginalRow.Remove(StepID);
				_auditItem.LogText = "Queue count has reached 0, execute result is false.";
				_auditItem.StepResult = false;
				return new StepResult(){CurrentData=originalRow,ExecuteResult=false};
			}			
			#endregion

            _auditItem.LogText = "Queue count has not reached 0, Execute Result is true.";
            _auditItem.StepResult = true;
			return new StepResult() { CurrentData = rows.Dequeue(), ExecuteResult = true };
		}

		public override void LoadStepProperties(Dictionary<string, string> stepProperties)
		{
			string value;
			if (stepProperties.TryGetValue("RelationName", out value))
				_relationName = value;
			if (stepProperties.TryGetValue("FilterCriteriaXml", out value))
				_filterCriteriaXml = value;
		}

		public AuditItem GetAuditInfo()
		{
			return _auditItem;
		}
		#endregion
	}
}
