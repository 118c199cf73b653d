/*
 * Tests CoreTrace against its local store with fake session, property and trace services
 * registered. TraceFixture runs once for the class: it deletes the store file and makes the first
 * Record call while the fake's LoadTypes throws, keeping any exception. Each TraceTests instance
 * then resets the fake's switches, calls Cleanup to flush whatever is pending, and empties Sent,
 * so a test sees only what it records. FakeTrace keeps every sent trace in a static list guarded
 * by a lock on that list, and can fail saves or record a further trace from inside a save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BRIVOVEX.Core.Prop;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Trace;
using BRIVOVEX.Core.Trace.Models;
using BRIVOVEX.Core.Utility;
using Xunit;
using CoreTrace = BRIVOVEX.Core.Trace.Trace;

namespace BRIVOVEX.Tests.Dictionary
{
    /// <summary>
    /// Builds the trace store once for the class: its file (beside BRIVOVEX.Core.dll) is removed
    /// first, and the first call is made while the server's type list cannot be read.
    /// </summary>
    public class TraceFixture
    {
        /// <summary>
        /// Whatever the first Record threw while the type list could not be read; it stays null if
        /// that call threw nothing.
        /// </summary>
        public Exception FirstCallError;

        public TraceFixture()
        {
            Fakes.Use(typeof(ISession), typeof(FakeSession));
            // Its answer is no number, so the worker flushes every second, as with the property missing.
            Fakes.Use(typeof(IProp), typeof(BRIVOVEX.Tests.Frame.FakeProp));
            Fakes.Use(typeof(ITrace), typeof(FakeTrace));
            Cache.SessionToken = "trace-token";
            // Removing the store file first means the class starts from an empty local store
            // rather than one left by an earlier run.
            File.Delete(Path.Combine(Path.GetDirectoryName(typeof(CoreTrace).Assembly.Location), "TRACE.VDB4"));

            FakeTrace.LoadTypesFails = true;
            try
            {
                CoreTrace.Record("Feature", "TEST", "first", "");
            }
            catch (Exception ex)
            {
                FirstCallError = ex;
            }
            // Failing loads are switched off after the try, whether or not Record threw, so later
            // calls can read the type list.
            FakeTrace.LoadTypesFails = false;
        }
    }

    /// <summary>
    /// Trace against its local store (SQLite through the VistaDB stand-in) with the server side
    /// swapped: recording, the type filter, flushing and what is deleted after a flush. The worker
    /// flushes too, so the tests look at everything sent, whoever sent it.
    /// </summary>
    public class TraceTests : IClassFixture<TraceFixture>
    {
        private readonly TraceFixture _fixture;

        public TraceTests(TraceFixture fixture)
        {
            _fixture = fixture;
            Cache.SessionToken = "trace-token";
            FakeTrace.SaveResult = true;
            FakeTrace.DuringSave = null;
            // Cleanup flushes traces left pending by an earlier test; Sent is cleared after it so
            // those traces do not appear in this test.
            CoreTrace.Cleanup();
            FakeTrace.Sent.Clear();
        }

        [Fact]
        public void AFailedFirstCallIsTriedAgainByTheNextCall()
        {
            Assert.NotNull(_fixture.FirstCallError);
            CoreTrace.Record("Feature", "TEST", "second", "");
            // Cleanup pushes the pending trace to the fake, and the sent list, emptied in the
            // constructor, must then hold only this one.
            CoreTrace.Cleanup();
            Assert.Equal("second", FakeTrace.Titles());
        }

        [Fact]
        public void RecordedTracesAreSentWithTheirLookupsAndDeletedAfterTheSave()
        {
            // This overload takes the profile from the session, whose fake user row ends in 3; the
            // next call passes 42 and a null lookup, which arrives as an empty lookup list.
            CoreTrace.Record("Feature", "TEST", "by session", "desc", new byte[] { 1, 2 }, Tuple.Create("Key", "Value"));
            CoreTrace.Record("Feature", "TEST", "by profile", "", 42, null);
            CoreTrace.Cleanup();

            Assert.Equal("by session,by profile", FakeTrace.Titles());
            List<TraceM> sent = FakeTrace.Sent.ToList();
            Assert.Equal(3, sent[0].ProfileID);
            Assert.Equal(new byte[] { 1, 2 }, sent[0].Data);
            Assert.Equal("Key=Value", string.Join(",", sent[0].TraceLookups.Select(x => x.LookupKey + "=" + x.LookupValue)));
            Assert.Equal(42, sent[1].ProfileID);
            Assert.Empty(sent[1].TraceLookups);

            // A second Cleanup adds nothing to Sent, which shows the saved rows were deleted from
            // the store after the first successful save.
            CoreTrace.Cleanup();
            Assert.Equal("by session,by profile", FakeTrace.Titles());
        }

        [Fact]
        public void RowsStayWhenTheSaveFailsAndRowsRecordedDuringTheSaveAreKept()
        {
            FakeTrace.SaveResult = false;
            CoreTrace.Record("Feature", "TEST", "A", "");
            CoreTrace.Cleanup();
            // With every save answering false, A may be sent several times by the worker and
            // Cleanup; Distinct shows that A was the only title ever sent.
            Assert.Equal("A", FakeTrace.Titles().Split(',').Distinct().Single());

            // DuringSave records B while the first successful save is still running; the second
            // Cleanup then sends B, so the delete after that save removed only the rows it had
            // sent.
            FakeTrace.DuringSave = () => CoreTrace.Record("Feature", "TEST", "B", "");
            FakeTrace.SaveResult = true;
            CoreTrace.Cleanup();
            CoreTrace.Cleanup();

            // EndsWith allows for the earlier failed sends of A, and exactly one B shows that B
            // was neither lost nor sent twice.
            Assert.EndsWith("A,B", FakeTrace.Titles());
            Assert.Single(FakeTrace.Sent.Where(x => x.Title == "B"));
        }

        [Fact]
        public void DisabledTypesAreDroppedAndUnknownTypesAreRecordedAsHandledExceptions()
        {
            // SystemAdmin is disabled in the fake's type list and sends nothing; NoSuchType is
            // absent from it and is replaced by a HandledException trace.
            CoreTrace.Record("SystemAdmin", "TEST", "disabled", "");
            CoreTrace.Record("NoSuchType", "TEST", "unknown", "", new byte[] { 9 });
            CoreTrace.Cleanup();

            TraceM handled = FakeTrace.Sent.Single();
            Assert.Equal("HandledException", handled.TraceTypeKey);
            Assert.Equal("Trace::Save - Invalid Trace Type", handled.Title);
            // The rejected trace travels binary-serialized in the handled trace's Data, and it
            // keeps its own title and bytes.
            TraceM rejected = (TraceM)new BinaryFormatter().Deserialize(new MemoryStream(handled.Data));
            Assert.Equal("unknown", rejected.Title);
            Assert.Equal(new byte[] { 9 }, rejected.Data);
        }
    }

    /// <summary>The trace service: the types it knows, and every trace it is sent.</summary>
    public class FakeTrace : ITrace
    {
        public static bool LoadTypesFails;
        /// <summary>
        /// Static, since the tests hold only the fake's type and never the instance that the trace
        /// code calls.
        /// </summary>
        public static bool SaveResult = true;
        public static Action DuringSave;
        public static List<TraceM> Sent = new List<TraceM>();

        public static string Titles()
        {
            // Locked because the worker can call Save while a test is reading the list.
            lock (Sent)
                return string.Join(",", Sent.Select(x => x.Title));
        }

        public List<TraceTypeM> LoadTypes(string token)
        {
            if (LoadTypesFails)
                throw new InvalidOperationException("trace service unreachable");
            return new List<TraceTypeM>
            {
                new TraceTypeM { TraceTypeKey = "Feature", IsEnabled = true },
                new TraceTypeM { TraceTypeKey = "SystemAdmin", IsEnabled = false },
                new TraceTypeM { TraceTypeKey = "HandledException", IsEnabled = true }
            };
        }

        /// <summary>DuringSave runs in the first successful save only.</summary>
        public bool Save(string token, List<TraceM> data)
        {
            lock (Sent)
                Sent.AddRange(data);
            // DuringSave is taken and cleared before it runs, so the Record it makes, and any save
            // that Record leads to, cannot run it a second time.
            Action during = SaveResult ? DuringSave : null;
            if (during != null)
            {
                DuringSave = null;
                during();
            }
            return SaveResult;
        }

        public List<TraceM> Load(string token, long traceID) { throw new NotSupportedException(); }
        public List<TraceM> LoadMulti(string token, long[] traceIDs) { throw new NotSupportedException(); }
    }
}
