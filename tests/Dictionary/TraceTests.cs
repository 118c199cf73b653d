using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BRIVOVEX.Core.Profile.Defaults;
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
        public Exception FirstCallError;

        public TraceFixture()
        {
            Fakes.Use(typeof(ISession), typeof(FakeSession));
            Fakes.Use(typeof(IProp), typeof(FakeProp));
            Fakes.Use(typeof(ITrace), typeof(FakeTrace));
            Cache.SessionToken = "trace-token";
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
            FakeTrace.LoadTypesFails = false;
        }
    }

    /// <summary>
    /// Trace against its local store (SQLite through the VistaDB stand-in) with the server side
    /// swapped: recording, the type filter, flushing and what is deleted after a flush.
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
            CoreTrace.Cleanup();
            FakeTrace.Batches.Clear();
        }

        [Fact]
        public void AFailedFirstCallIsTriedAgainByTheNextCall()
        {
            Assert.NotNull(_fixture.FirstCallError);
            CoreTrace.Record("Feature", "TEST", "second", "");
            CoreTrace.Cleanup();
            Assert.Equal("second", FakeTrace.Batches.Single().Single().Title);
        }

        [Fact]
        public void RecordedTracesAreSentWithTheirLookupsAndDeletedAfterTheSave()
        {
            CoreTrace.Record("Feature", "TEST", "by session", "desc", new byte[] { 1, 2 }, Tuple.Create("Key", "Value"));
            CoreTrace.Record("Feature", "TEST", "by profile", "", 42, null);
            CoreTrace.Cleanup();

            List<TraceM> sent = FakeTrace.Batches.Single();
            Assert.Equal(new[] { "by session", "by profile" }, sent.Select(x => x.Title));
            Assert.Equal(3, sent[0].ProfileID);
            Assert.Equal(new byte[] { 1, 2 }, sent[0].Data);
            Assert.Equal("Key=Value", string.Join(",", sent[0].TraceLookups.Select(x => x.LookupKey + "=" + x.LookupValue)));
            Assert.Equal(42, sent[1].ProfileID);
            Assert.Empty(sent[1].TraceLookups);

            CoreTrace.Cleanup();
            Assert.Single(FakeTrace.Batches);
        }

        [Fact]
        public void RowsStayWhenTheSaveFailsAndRowsRecordedDuringTheSaveAreKept()
        {
            CoreTrace.Record("Feature", "TEST", "A", "");
            FakeTrace.SaveResult = false;
            CoreTrace.Cleanup();

            FakeTrace.SaveResult = true;
            FakeTrace.DuringSave = () => CoreTrace.Record("Feature", "TEST", "B", "");
            CoreTrace.Cleanup();
            FakeTrace.DuringSave = null;
            CoreTrace.Cleanup();

            Assert.Equal(new[] { "A", "A", "B" }, FakeTrace.Batches.Select(x => string.Join(",", x.Select(t => t.Title))));
        }

        [Fact]
        public void DisabledTypesAreDroppedAndUnknownTypesAreRecordedAsHandledExceptions()
        {
            CoreTrace.Record("SystemAdmin", "TEST", "disabled", "");
            CoreTrace.Record("NoSuchType", "TEST", "unknown", "", new byte[] { 9 });
            CoreTrace.Cleanup();

            TraceM handled = FakeTrace.Batches.Single().Single();
            Assert.Equal("HandledException", handled.TraceTypeKey);
            Assert.Equal("Trace::Save - Invalid Trace Type", handled.Title);
            TraceM rejected = (TraceM)new BinaryFormatter().Deserialize(new MemoryStream(handled.Data));
            Assert.Equal("unknown", rejected.Title);
            Assert.Equal(new byte[] { 9 }, rejected.Data);
        }
    }

    /// <summary>The trace service: the types it knows, and the batches it is sent.</summary>
    public class FakeTrace : ITrace
    {
        public static bool LoadTypesFails;
        public static bool SaveResult = true;
        public static Action DuringSave;
        public static List<List<TraceM>> Batches = new List<List<TraceM>>();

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

        public bool Save(string token, List<TraceM> data)
        {
            Batches.Add(data);
            if (DuringSave != null)
                DuringSave();
            return SaveResult;
        }

        public List<TraceM> Load(string token, long traceID) { throw new NotSupportedException(); }
        public List<TraceM> LoadMulti(string token, long[] traceIDs) { throw new NotSupportedException(); }
    }

    /// <summary>Profile properties: a flush delay long enough that the worker never flushes during the tests.</summary>
    public class FakeProp : IProp
    {
        public string GetProfileProperty(string Token, string PropertyName) { return "3600000"; }

        public string GetProfilePropertyByProfileID(string Token, long ProfileID, string PropertyName) { throw new NotSupportedException(); }
        public List<DefaultProperty> GetProfilePropertyDefaults(string Token) { throw new NotSupportedException(); }
        public List<DefaultProperty> GetProfilePropertyDefaultsByProfileID(string token, long profileID) { throw new NotSupportedException(); }
        public void SetProfilePropertyDefaults(string Token, long ProfileID, dsdFabricatedData Props) { throw new NotSupportedException(); }
        public void DeleteProfileProperty(string token, long profileID, string propertyName) { throw new NotSupportedException(); }
        public bool PropertyExists(string token, string PropertyName) { throw new NotSupportedException(); }
        public dsdProperty GetUserPropertyList(string token) { throw new NotSupportedException(); }
    }
}
