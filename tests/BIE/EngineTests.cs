/*
 * Runs the Engine over flowcharts that the tests build as dsdSteps rows and hand out through
 * FakeBIE by key. Each test links steps by GUID into true and false paths, executes the flowchart
 * over the rows of a Case table with a related Item table, and then inspects the validation data
 * the steps left on the dynamic bag, the audit log, or the exception. FirstItemStep and
 * CallFlowchartStep are custom steps loaded from the test assembly by type name: the first passes
 * a child row on to the next step, and the second re-enters the engine with another flowchart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using BRIVOVEX.Core.BIE;
using BRIVOVEX.Core.DataManager;
using Xunit;

namespace BRIVOVEX.Tests.BIE
{
    /// <summary>
    /// The Engine walking flowcharts built from the program's steps, loaded through IBIE.
    /// </summary>
    public class EngineTests
    {
        public EngineTests()
        {
            // xUnit creates a new instance for each test, so FakeBIE is registered for IBIE before
            // every test.
            Fakes.Use(typeof(IBIE), typeof(FakeBIE));
        }

        /// <summary>
        /// Per case row: Start, a warning on the case, an audit step that takes its False link, a step
        /// that hands on the case's first item (as a loop hands on child rows), and an error on that
        /// item. (LoopStep itself cannot run here: its ExecuteStep also builds the WPF filter control.)
        /// </summary>
        [Fact]
        public void RunsAFlowchartOverEveryRowFollowingTheLinksWithTheRowEachStepHandsOn()
        {
            var steps = NewFlowchart("CASES");
            AddStep(steps, "s", "StartStep", "v1", null);
            AddStep(steps, "v1", "ValidationStep", "a", null, "ValidationName", "Case", "ValidationDescription", "Case checked", "ValidationType", "w", "ValidationColumnName", "CaseID");
            // ExecuteTrue "False" makes the audit step's result false, so the walk takes its false
            // link to "c"; no step exists under the GUID "never".
            AddStep(steps, "a", "AuditLogStep", "never", "c", "LogText", "checked", "ExecuteTrue", "False");
            AddStep(steps, "c", "FirstItem", null, null);
            AddStep(steps, "v2", "ValidationStep", "end", null, "ValidationName", "Qty", "ValidationDescription", "Quantity is missing", "ValidationType", "E", "ValidationColumnName", "Qty");
            // The FirstItem step's true link leads to the item validation.
            steps.BIEFlowchartStep.Single(r => r.GUID == "c").TrueFlowchartStepGUID = "v2";
            FakeBIE.Flowcharts["CASES"] = steps;

            // The validation steps store their results on the bag as ValidationData, which is read
            // back below.
            dynamic bag = new ExpandoObject();
            var engine = new Engine();
            engine.Execute("CASES", NewCases().Tables["Case"], bag);

            dsdValidation validations = bag.ValidationData;
            // Each case is flagged once on its own row, and the item passed on is flagged with
            // lower-case "w" reported as "W". The second case's item is the third Item row,
            // ordinal 2, and the first case's second item, ordinal 1, is never visited.
            Assert.Equal(new[] { "W Case:0 CaseID", "E Item:0 Qty", "W Case:1 CaseID", "E Item:2 Qty" },
                         validations.ValidationRef.Select(r => r.ValidationRow.Type + " " + r.TableName + ":" + r.RowOrdinal + " " + r.ColumnName).ToArray());
            Assert.Equal("Quantity is missing", validations.Validation[1].Description);
            // The log has four entries per case for five steps run: the FirstItem step adds none.
            Assert.Equal(new[] { "Start Step", "Validation Step", "Audit Log", "Validation Step", "Start Step", "Validation Step", "Audit Log", "Validation Step" },
                         engine.GetAuditLog().Select(a => a.Type).ToArray());
            Assert.False(engine.GetAuditLog()[2].StepResult);
        }

        [Fact]
        public void StepsThatCannotBeCreatedEndTheWalkAndAreLogged()
        {
            var steps = NewFlowchart("BROKEN");
            // This type names a class that the assembly does not contain.
            steps.BIEStepType.Rows.Add("Missing", "BRIVOVEX.Core.dll", "BRIVOVEX.Core.BIE.Steps.NoSuchStep");
            AddStep(steps, "s", "StartStep", "bad", null);
            // "maybe" is not a boolean, so loading the step's properties fails with a
            // FormatException. The walk for that row ends there and the next row starts again at
            // Start.
            AddStep(steps, "bad", "AuditLogStep", "s", null, "ExecuteTrue", "maybe");
            AddStep(steps, "x", "Missing", null, null);
            FakeBIE.Flowcharts["BROKEN"] = steps;

            var engine = new Engine();
            engine.Execute("BROKEN", NewCases().Tables["Case"], new ExpandoObject());
            var log = engine.GetAuditLog();
            Assert.Equal(new[] { "Start Step", "Failure initializing step", "Start Step", "Failure initializing step" }, log.Select(a => a.Type).ToArray());
            Assert.Contains("FormatException", log[1].ErrorText);

            // Relinking Start to the missing type turns the failure into one of loading rather
            // than initialising.
            steps.BIEFlowchartStep.Single(r => r.GUID == "s").TrueFlowchartStepGUID = "x";
            engine = new Engine();
            engine.Execute("BROKEN", NewCases().Tables["Case"], new ExpandoObject());
            Assert.Equal(new[] { "Start Step", "Failure loading assembly", "Start Step", "Failure loading assembly" }, engine.GetAuditLog().Select(a => a.Type).ToArray());
        }

        [Fact]
        public void AFlowchartThatRunsItselfAgainIsStoppedAsALoop()
        {
            var steps = NewFlowchart("SELF");
            // The step type is resolved from the test assembly by its full type name.
            steps.BIEStepType.Rows.Add("Call", "BRIVOVEX.Tests.dll", typeof(CallFlowchartStep).FullName);
            AddStep(steps, "s", "StartStep", "c", null);
            AddStep(steps, "c", "Call", null, null, "Flowchart", "SELF");
            FakeBIE.Flowcharts["SELF"] = steps;

            var engine = new Engine();
            // The nested Execute on the same key is caught as a loop; the exception escapes
            // Execute instead of being logged and skipped.
            var ex = Assert.Throws<Exception>(() => engine.Execute("SELF", NewCases().Tables["Case"], new ExpandoObject()));

            Assert.Contains("Call chain is: SELF => SELF", ex.Message);
            Assert.Equal("Loop Detected", engine.GetAuditLog().Last().Type);
        }

        private static dsdSteps NewFlowchart(string key)
        {
            var steps = new dsdSteps();
            steps.BIEFlowchart.Rows.Add(key, 1L, key, "", "", "");
            // Each type key is the string that AddStep looks up; the built-in steps are found by
            // name in BRIVOVEX.Core.dll.
            foreach (var type in new[] { "StartStep", "ValidationStep", "AuditLogStep" })
                steps.BIEStepType.Rows.Add(type, "BRIVOVEX.Core.dll", "BRIVOVEX.Core.BIE.Steps." + type);
            steps.BIEStepType.Rows.Add("FirstItem", "BRIVOVEX.Tests.dll", typeof(FirstItemStep).FullName);
            return steps;
        }

        /// <summary>Adds a step whose shape GUID is guid, linked to trueGuid/falseGuid, with name/value property pairs.</summary>
        private static void AddStep(dsdSteps steps, string guid, string type, string trueGuid, string falseGuid, params string[] properties)
        {
            // Single throws if the type key was not registered in NewFlowchart or was registered
            // twice.
            var row = steps.BIEFlowchartStep.AddBIEFlowchartStepRow(steps.BIEFlowchart[0], steps.BIEStepType.Single(t => t.BIEStepTypeKey == type),
                                                                    guid, "", "", trueGuid, falseGuid, guid);
            for (int i = 0; i < properties.Length; i += 2)
                steps.BIEFlowchartStepProperty.AddBIEFlowchartStepPropertyRow(row, properties[i], properties[i + 1]);
        }

        /// <summary>Two cases; the first has two items, the second one.</summary>
        private static DataSet NewCases()
        {
            var data = new DataSet();
            var cases = data.Tables.Add("Case");
            cases.Columns.Add("CaseID", typeof(long));
            var items = data.Tables.Add("Item");
            items.Columns.Add("CaseID", typeof(long));
            items.Columns.Add("Qty", typeof(int));
            // FirstItemStep reads the items through this relation by name.
            data.Relations.Add("Case_Item", cases.Columns["CaseID"], items.Columns["CaseID"]);
            cases.Rows.Add(1L);
            cases.Rows.Add(2L);
            items.Rows.Add(1L, 0);
            items.Rows.Add(1L, 0);
            items.Rows.Add(2L, 0);
            return data;
        }
    }

    /// <summary>A custom step (as step assemblies provide them) that hands on the row's first child.</summary>
    public class FirstItemStep : StepBase
    {
        public override StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null)
        {
            // Indexing 0 throws for a case without items; every case in NewCases has at least one.
            return new StepResult { CurrentData = row.GetChildRows("Case_Item")[0], ExecuteResult = true };
        }

        public override void LoadStepProperties(Dictionary<string, string> stepProperties)
        {
        }
    }

    /// <summary>A custom step (as step assemblies provide them) that runs another flowchart on the same engine.</summary>
    public class CallFlowchartStep : StepBase
    {
        private string _flowchart;

        public override StepResult ExecuteStep(Engine engine, DataRow row, object dataBag, StepBase previousStep = null)
        {
            // Runs the named flowchart over the whole table of the current row, on the same engine
            // that is running this step.
            engine.Execute(_flowchart, row.Table, dataBag);
            return new StepResult { CurrentData = row, ExecuteResult = true };
        }

        public override void LoadStepProperties(Dictionary<string, string> stepProperties)
        {
            // The indexer throws if the step has no Flowchart property.
            _flowchart = stepProperties["Flowchart"];
        }
    }

    /// <summary>Hands out the flowcharts a test put in Flowcharts, by key.</summary>
    public class FakeBIE : IBIE
    {
        /// <summary>
        /// Static, so it is shared by every test and every FakeBIE instance; tests replace entries
        /// by key.
        /// </summary>
        public static readonly Dictionary<string, dsdSteps> Flowcharts = new Dictionary<string, dsdSteps>();

        public BIE_PAYLOAD Load(string Token, string FlowchartKey, bool ReadOnly)
        {
            // An unknown key throws KeyNotFoundException.
            return new BIE_PAYLOAD { Data = Flowcharts[FlowchartKey] };
        }

        /// <summary>
        /// The remaining members throw so that any unexpected call fails the test.
        /// </summary>
        public BIE_PAYLOAD CreateNewBIEPayload(string Token) { throw new NotSupportedException(); }
        public BIE_PAYLOAD GetBIESteps(string Token) { throw new NotSupportedException(); }
        public BIE_PAYLOAD Save(string Token, BIE_PAYLOAD Payload, string LockToken, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public void Unlock(string Token, string LockToken) { throw new NotSupportedException(); }
    }
}
