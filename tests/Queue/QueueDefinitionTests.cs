/*
 * Tests how queue definitions are looked up by service file and listed in the listener and
 * processor pickers, all fed by a fake queue service that returns four definitions and counts its
 * calls. The constructor clears the cached definition list and the call counter before each test,
 * so the first lookup in a test always reaches the service. The lookup test checks
 * case-insensitive matching, the null result for an unknown file and the use of the cache. The
 * picker test checks exact part-type matching and that an empty session token leaves the list
 * empty without calling the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Queue.Admin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Validations;
using Xunit;

namespace BRIVOVEX.Tests.Queue
{
    /// <summary>
    /// The queue editors find a plug-in's definition by its service file, from the list the queue
    /// service gives once per cache; the listener and processor pickers each list their own kind.
    /// </summary>
    public class QueueDefinitionTests
    {
        public QueueDefinitionTests()
        {
            Fakes.Use(typeof(IQueueAdmin), typeof(FakeQueueAdmin));
            // Without clearing, the expected call counts would depend on which test ran first.
            Cache.ClearObject("QueueDefinitions");
            FakeQueueAdmin.DefinitionCalls = 0;
            // Lookups send this token to the service; the picker test later replaces it with an
            // empty one.
            Cache.SessionToken = "queue-token";
        }

        [Fact]
        public void LooksUpByServiceFileFromTheCachedList()
        {
            // The path differs from the fake's "Queue/FtpListener.svc" only in letter case, so the
            // match ignores case.
            QueueDefinition def = QueueDefinition.GetQueueDefByServiceFile("queue/ftplistener.SVC");
            Assert.Equal("FTP Listener", def.Name);
            // An unknown file gives null rather than an exception.
            Assert.Null(QueueDefinition.GetQueueDefByServiceFile("Queue/Unknown.svc"));
            // All four definitions are returned, including the one of neither picker kind.
            Assert.Equal(4, QueueDefinition.GetAllQueueDefs().Length);
            // Three lookups and one service call: the list is fetched once and then read from the
            // cache.
            Assert.Equal(1, FakeQueueAdmin.DefinitionCalls);
        }

        [Fact]
        public void PickerListsHoldOnlyTheirExactPartType()
        {
            // "Mail Listener" has the part type "listener" in lower case and is left out, so the
            // part type must match exactly, case included; "Archive" appears in neither list.
            Assert.Equal(new[] { "FTP Listener" }, new QueueDefinitionListenersViewModel().Select(x => x.Name).ToArray());
            Assert.Equal(new[] { "EDI Processor" }, new QueueDefinitionProcessorsViewModel().Select(x => x.Name).ToArray());

            Cache.SessionToken = "";
            Cache.ClearObject("QueueDefinitions");
            Assert.Empty(new QueueDefinitionListenersViewModel());
            // The cache was cleared and the token emptied, yet the count stays at the one call
            // made by the two pickers above, so with no token the service is not asked.
            Assert.Equal(1, FakeQueueAdmin.DefinitionCalls);
        }
    }

    /// <summary>A queue service that hands out four plug-in definitions and counts the requests.</summary>
    public class FakeQueueAdmin : IQueueAdmin
    {
        /// <summary>
        /// Static for the same reason as the recorded list in the role tests: the fake is
        /// registered by type, and the test never holds the instance.
        /// </summary>
        public static int DefinitionCalls;

        public QueueDefinition[] GetAvailableListenersAndProcessors(string Token)
        {
            DefinitionCalls++;
            // The four entries cover an exact listener, an exact processor, a listener with a
            // lower-case part type, and a part of another kind.
            return new[]
            {
                new QueueDefinition { Name = "FTP Listener", QueuePartType = "Listener", WCFServiceFile = "Queue/FtpListener.svc" },
                new QueueDefinition { Name = "EDI Processor", QueuePartType = "Processor", WCFServiceFile = "Queue/EdiProcessor.svc" },
                new QueueDefinition { Name = "Mail Listener", QueuePartType = "listener", WCFServiceFile = "Queue/MailListener.svc" },
                new QueueDefinition { Name = "Archive", QueuePartType = "Other", WCFServiceFile = "Queue/Archive.svc" }
            };
        }

        /// <summary>
        /// Every other member throws, so an unexpected call fails the test.
        /// </summary>
        public QueueAdminPayload LoadQueue(string Token, long QueueID, bool ReadOnly) { throw new NotSupportedException(); }
        public QueueAdminPayload LoadQueueByKey(string Token, string QueueKey) { throw new NotSupportedException(); }
        public QueueAdminPayload LoadQueuesByCategory(string Token, string QueueCategoryKey) { throw new NotSupportedException(); }
        public QueueAdminPayload LoadQueueMulti(string Token, long[] QueueIDs, bool ReadOnly) { throw new NotSupportedException(); }
        public dsdQueueAndMessageReference LoadQueueAndMessageReference(string Token) { throw new NotSupportedException(); }
        public QueueAdminPayload SaveQueue(string Token, QueueAdminPayload Data, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public void CloseQueue(string Token, QueueAdminPayload Data) { throw new NotSupportedException(); }
        public dsdMessageAdmin LoadQueueMessages(string Token, long QueueID, bool UseDateFilter, bool UseCreatedOn, DateTime StartDateTime, DateTime EndDateTime, string SearchString) { throw new NotSupportedException(); }
        public ValidationCollection Validate(string Token, QueueAdminPayload Payload, ValidationType ValidationLevel) { throw new NotSupportedException(); }
        public int ValidationProgress() { throw new NotSupportedException(); }
        public bool ReprocessMessage(string Token, long MessageID) { throw new NotSupportedException(); }
        public dsdMessageAdmin LoadMessage(string Token, long MessageID) { throw new NotSupportedException(); }
        public bool AllowMessageReprocessing(string Token, long QueueID) { throw new NotSupportedException(); }
        public dsdQueueCategory LoadQueueCategory(string Token, string QueueCategoryKey) { throw new NotSupportedException(); }
        public dsdQueueCategory SaveQueueCategory(string Token, dsdQueueCategory Data) { throw new NotSupportedException(); }
        public dsdQueueCategory GetQueueCategoryList(string Token) { throw new NotSupportedException(); }
        public void DeleteQueueCategory(string Token, string QueueCategoryKey) { throw new NotSupportedException(); }
        public ValidationCollection ValidateQueueCategory(string token, dsdQueueCategory data, ValidationType validationLevel) { throw new NotSupportedException(); }
        public List<byte[]> GetMessageTraceData(string Token, long MessageID) { throw new NotSupportedException(); }
        public dsdQueueReference GetQueueReferenceData(string Token) { throw new NotSupportedException(); }
    }
}
