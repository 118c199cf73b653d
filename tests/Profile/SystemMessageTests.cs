/*
 * Checks SystemMessageCache and SystemMessageBackgroundWorker against FakeSystemMessage and
 * FakePermission. FakeSystemMessage answers each LoadSystemMessagesByLastModified call with the
 * next data set queued in Responses and records the date passed in Sent, so a test queues one
 * response per expected call and reads back what the cache asked for. The constructor clears the
 * static cache fields and both lists before each test, because the cache and the worker are static
 * and would otherwise carry state from one test to the next. Messages builds an accepted
 * dsdSystemMessageSimple with one event row and one role row per message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using BRIVOVEX.Core.Permission;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.SystemMessages;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Profile
{
    /// <summary>
    /// System messages as the portal receives them: the cache fed by ISystemMessage and the
    /// polling worker's first tick.
    /// </summary>
    public class SystemMessageTests
    {
        public SystemMessageTests()
        {
            Fakes.Use(typeof(ISession), typeof(FakeSession));
            Fakes.Use(typeof(IPermission), typeof(FakePermission));
            Fakes.Use(typeof(ISystemMessage), typeof(FakeSystemMessage));
            // A null LastModified makes the next UpdateCache ask with a null date, as the first
            // assertion checks.
            SystemMessageCache.SystemMessages = null;
            SystemMessageCache.LastModified = null;
            FakeSystemMessage.Sent.Clear();
            FakeSystemMessage.Responses.Clear();
        }

        [Fact]
        public void TheCacheTakesMessagesWithTheirEventsAndAsksOnlyForNewerOnes()
        {
            Cache.SessionToken = "messages-token";
            DateTime ten = new DateTime(2026, 1, 5, 10, 0, 0);
            // Message 1 is five minutes newer than message 2, so LastModified has to become the
            // largest ModifiedOn, not the last row's.
            FakeSystemMessage.Responses.Enqueue(Messages(Tuple.Create(1L, ten.AddMinutes(5), "Transmit"), Tuple.Create(2L, ten, "Login")));
            SystemMessageCache.UpdateCache();

            Assert.Null(FakeSystemMessage.Sent[0]);
            Assert.Equal(ten.AddMinutes(5), SystemMessageCache.LastModified);
            // Rows.Find needs a primary key, so SystemMessageID is expected to be the table's key.
            var first = (dsdSystemMessageSimple.SystemMessageRow)SystemMessageCache.SystemMessages.SystemMessage.Rows.Find(1L);
            Assert.Equal("Transmit", first.GetSystemMessageEventRows().Single().EventName);

            // Message 2 changed on the server before it was shown: its new copy replaces the
            // cached one instead of stopping the cache on a duplicate ID.
            FakeSystemMessage.Responses.Enqueue(Messages(Tuple.Create(2L, ten.AddMinutes(7), "Show Immediately")));
            SystemMessageCache.UpdateCache();

            // The second request sends the newest date seen so far, ten plus five minutes.
            Assert.Equal(ten.AddMinutes(5), FakeSystemMessage.Sent[1]);
            // Replaced rows may stay in the table as Deleted, and reading fields of a Deleted row
            // throws, so they are skipped here.
            var live = SystemMessageCache.SystemMessages.SystemMessage.Where(r => r.RowState != DataRowState.Deleted).OrderBy(r => r.SystemMessageID).ToArray();
            Assert.Equal(new[] { 1L, 2L }, live.Select(r => r.SystemMessageID).ToArray());
            // Message 2's old "Login" event went with its old copy; only the new event is
            // attached.
            Assert.Equal(new[] { "Show Immediately" }, live[1].GetSystemMessageEventRows().Select(e => e.EventName).ToArray());
            Assert.Equal(ten.AddMinutes(7), SystemMessageCache.LastModified);

            // Shown messages leave the cache; the date does not move back with them.
            foreach (var row in live) row.Delete();
            FakeSystemMessage.Responses.Enqueue(Messages());
            SystemMessageCache.UpdateCache();
            // An empty answer leaves LastModified at its last value instead of clearing it.
            Assert.Equal(ten.AddMinutes(7), SystemMessageCache.LastModified);
        }

        [Fact]
        public void ReferenceDataIsLoadedOnceAndHandedOutAsCopies()
        {
            Cache.SessionToken = "reference-token";
            var first = SystemMessageCache.ReferenceData;
            // The count is read after the first access, so the check holds whether or not an
            // earlier test already loaded the reference data.
            int calls = FakeSystemMessage.ReferenceCalls;

            // Clearing the rows of the returned copy must not change what the next read gets.
            first.SystemMessageEventType.Rows.Clear();
            var second = SystemMessageCache.ReferenceData;

            Assert.Equal("Login", second.SystemMessageEventType[0].EventName);
            Assert.Equal(calls, FakeSystemMessage.ReferenceCalls);
        }

        /// <summary>
        /// The worker's first run handles the "Login" event at once; without SystemMessageRead it
        /// neither asks the server nor starts again.
        /// </summary>
        [Fact]
        public void WithoutSystemMessageReadTheFirstTickNeitherRefreshesNorRearms()
        {
            Cache.SessionToken = "worker-token";
            // Denied is a static set that the constructor does not clear, so this entry remains
            // for later tests in the same run.
            FakePermission.Denied.Add("SystemMessageRead");
            // One cached message with a "Show Immediately" event; its row state shows whether the
            // worker changed it.
            SystemMessageCache.SystemMessages = Messages(Tuple.Create(5L, DateTime.Now, "Show Immediately"));

            SystemMessageBackgroundWorker.Worker.RunWorkerAsync();
            // Waits up to 100 times 50 ms, five seconds in all, for the run to end.
            for (int i = 0; i < 100 && SystemMessageBackgroundWorker.Worker.IsBusy; i++)
                Thread.Sleep(50);
            // The extra 200 ms gives a restart time to begin before IsBusy is checked again.
            Thread.Sleep(200);

            Assert.False(SystemMessageBackgroundWorker.Worker.IsBusy);
            // No date was requested, so the cache was not refreshed.
            Assert.Empty(FakeSystemMessage.Sent);
            // The message row stays Unchanged, so the run did not alter it.
            Assert.Equal(DataRowState.Unchanged, SystemMessageCache.SystemMessages.SystemMessage[0].RowState);
        }

        private static dsdSystemMessageSimple Messages(params Tuple<long, DateTime, string>[] messages)
        {
            var data = new dsdSystemMessageSimple();
            foreach (var m in messages)
            {
                // ModifiedOn set here is what the cache takes LastModified from.
                var row = data.SystemMessage.NewTypedRow();
                row.SystemMessageID = m.Item1;
                row.ModifiedOn = m.Item2;
                row.Message = "text " + m.Item1;
                data.SystemMessage.Rows.Add(row);
                // Event and role rows are filled by position: the message ID first, then for
                // events the event name.
                data.SystemMessageEvent.Rows.Add(m.Item1, m.Item3);
                data.SystemMessageRole.Rows.Add(m.Item1);
            }
            // AcceptChanges leaves every row Unchanged, so any change made by the code under test
            // shows in its row state.
            data.AcceptChanges();
            return data;
        }
    }

    /// <summary>A permission service that grants every key but those in Denied.</summary>
    public class FakePermission : IPermission
    {
        public static readonly HashSet<string> Denied = new HashSet<string>();

        /// <summary>
        /// Grants access unless any requested key is in Denied; token and profile ID are not looked
        /// at.
        /// </summary>
        public bool HasAccess(string Token, long ProfileID, string[] PermissionKeys) { return !PermissionKeys.Any(Denied.Contains); }
        /// <summary>
        /// The remaining members are not used here; each throws NotSupportedException.
        /// </summary>
        public PermissionPayload LoadPermission(string Token, string PermissionName, bool ReadOnly) { throw new NotSupportedException(); }
        public PermissionPayload SavePermission(string Token, PermissionPayload Payload, string LockToken, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public void DeletePermission(string Token, string PermissionName) { throw new NotSupportedException(); }
        public void UnlockPermission(string Token, string LockToken) { throw new NotSupportedException(); }
        public dsdReferenceData LoadReferenceData(string Token) { throw new NotSupportedException(); }
        public bool IsPermissionKeyDuplicate(string Token, string PermissionKey) { throw new NotSupportedException(); }
        public dsdPermission LoadPermissionList(string Token) { throw new NotSupportedException(); }
        public bool DoesModuleKeyExist(string Token, string ModuleKey) { throw new NotSupportedException(); }
        public dsdPermission GetPermissionList(string Token, bool MatchingUserActivePermsOnly) { throw new NotSupportedException(); }
        public bool HasAccessOnAnyProfile(string Token, string[] PermissionKeys) { throw new NotSupportedException(); }
    }

    /// <summary>A system-message service answering from Responses and recording the dates asked for.</summary>
    public class FakeSystemMessage : ISystemMessage
    {
        /// <summary>
        /// Dequeue throws InvalidOperationException on an empty queue, so a call with no queued
        /// response fails the test.
        /// </summary>
        public static readonly Queue<dsdSystemMessageSimple> Responses = new Queue<dsdSystemMessageSimple>();
        public static readonly List<DateTime?> Sent = new List<DateTime?>();
        public static int ReferenceCalls;

        public dsdSystemMessageSimple LoadSystemMessagesByLastModified(string Token, DateTime? LastModified)
        {
            // Recorded before answering, so the date is kept even if the dequeue throws.
            Sent.Add(LastModified);
            return Responses.Dequeue();
        }

        public dsdSystemMessageReferenceData LoadSystemMessageReferenceData(string Token)
        {
            // Counted on each load, so the reference test can tell a cached read from a new load.
            ReferenceCalls++;
            var data = new dsdSystemMessageReferenceData();
            // The single event type is "Login", which the reference test reads back.
            data.SystemMessageEventType.Rows.Add("Login");
            return data;
        }

        /// <summary>
        /// These members are not reached by the tests; each throws NotSupportedException.
        /// </summary>
        public void UnlockSystemMessage(string Token, string LockToken) { throw new NotSupportedException(); }
        public SystemMessagePayload LoadSystemMessage(string Token, bool ReadOnly, long SystemMessageID) { throw new NotSupportedException(); }
        public dsdSystemMessageSimple LoadSystemMessageByID(string token, long systemMessageID) { throw new NotSupportedException(); }
        public SystemMessagePayload SaveSystemMessage(string Token, SystemMessagePayload SystemMessagePayload, bool UnlockAfterSave, bool UpdateModifiedOn) { throw new NotSupportedException(); }
        public SystemMessagePayload DeleteSystemMessage(string Token, long SystemMessageID) { throw new NotSupportedException(); }
        public bool AddSystemMessageViewLogRecord(string Token, dsdSystemMessageViewLog dsd) { throw new NotSupportedException(); }
        public bool DoNotShowSystemMessage(string token, long userID, long systemMessageID, DateTime systemMessageModifiedOn) { throw new NotSupportedException(); }
        public bool DeleteSystemMessageLogRecords(string token, long systemMessageID, long userID) { throw new NotSupportedException(); }
    }
}
