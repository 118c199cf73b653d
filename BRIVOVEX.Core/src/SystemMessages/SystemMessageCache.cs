using System;
using System.Linq;
using System.Data;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// Static class for system messages
    /// </summary>
    public static class SystemMessageCache
    {
        #region Fields

        /// <summary>
        /// Process-wide caches: reference data loaded once, and messages merged in by modification
        /// date.
        /// </summary>
        private static dsdSystemMessageReferenceData _ref = null;
        private static dsdSystemMessageSimple _systemMessages = null;
        private static DateTime? _lastModified = null;

        #endregion

        #region Methods

        /// <summary>
        /// SystemMessages property. Gets the cache object, creating it if necessary.
        /// </summary>
        public static dsdSystemMessageSimple SystemMessages
        {
            get
            {
                if (_systemMessages == null)
                    _systemMessages = new dsdSystemMessageSimple();
                return _systemMessages;
            }
            set
            {
                _systemMessages = value;
            }
        }

        /// <summary>
        /// Fetches only messages changed after _lastModified; null is sent until a load has set it.
        /// </summary>
        public static void UpdateCache()
        {
            // Get the system messages modified since the last check
            BRIVOVEX.Core.SystemMessages.ISystemMessage iSystemMessage = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.SystemMessages.ISystemMessage>();

            dsdSystemMessageSimple systemMessageTemp = iSystemMessage.LoadSystemMessagesByLastModified(BRIVOVEX.Core.Utility.Cache.SessionToken, _lastModified);

            foreach (dsdSystemMessageSimple.SystemMessageRow item in systemMessageTemp.SystemMessage)
            {
                // A message that comes again because it changed replaces the copy not yet shown,
                // whose ID would otherwise clash with it.
                DataRow cached = SystemMessages.SystemMessage.Rows.Find(item.SystemMessageID);
                if (cached != null && cached.RowState != DataRowState.Deleted)
                    cached.Delete();

                // Event and role child rows are imported too, so GetSystemMessageEventRows works
                // on the cached copies.
                SystemMessages.SystemMessage.ImportRow(item);
                // add related records
                foreach (dsdSystemMessageSimple.SystemMessageEventRow row in item.GetSystemMessageEventRows())
                    SystemMessages.SystemMessageEvent.ImportRow(row);
                foreach (dsdSystemMessageSimple.SystemMessageRoleRow row in item.GetSystemMessageRoleRows())
                    SystemMessages.SystemMessageRole.ImportRow(row);
            }

            // get the maximum modified date for the current session
            if (_systemMessages != null &&
                SystemMessages.SystemMessage.Where(
                    c => c.RowState != DataRowState.Deleted).Count() > 0)
            {
                // _lastModified only moves forward. With it at 10:02 and cached rows modified at
                // 10:00 and 10:05, it becomes 10:05. If every row is deleted, it is left
                // unchanged.
                DateTime newModifiedDate = SystemMessages.SystemMessage.Where(
                    c => c.RowState != DataRowState.Deleted).Select(
                    x => x.ModifiedOn).Max();

                if (_lastModified == null ||
                    newModifiedDate > (DateTime)_lastModified)
                    _lastModified = newModifiedDate;
            }
        }

        /// <summary>
        /// ReferenceData property. Gets the system message reference data, using cache or loading it if necessary.
        /// </summary>
        public static dsdSystemMessageReferenceData ReferenceData
        {
            get
            {
                // Loaded from the service on first use only; later calls reuse it for the rest of
                // the process, and each call returns a new copy.
                if (_ref == null)
                {
                    BRIVOVEX.Core.SystemMessages.ISystemMessage iSystemMessage = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.SystemMessages.ISystemMessage>();
                    _ref = iSystemMessage.LoadSystemMessageReferenceData(BRIVOVEX.Core.Utility.Cache.SessionToken);
                }

                // return a copy of the dataset so as not to affect the original
                // containing the reference data
                return (dsdSystemMessageReferenceData)_ref.Copy();
            }
        }

        /// <summary>
        /// LastModified property. Gets the cached last modified date.
        /// </summary>
        public static DateTime? LastModified
        {
            get
            {
                return _lastModified;
            }
            set
            {
                _lastModified = value;
            }
        }

        /// <summary>
        /// Shows messages using a SystemMessageManager viewer
        /// </summary>
        public static void ShowMessages(dsdSystemMessageSimple SystemMessageDataset)
        {
            // A null dataset or table shows nothing.
            if (SystemMessageDataset == null ||
                SystemMessageDataset.SystemMessage == null)
                return;

            foreach (dsdSystemMessageSimple.SystemMessageRow row in SystemMessageDataset.SystemMessage)
            {
                // Show the message
                BRIVOVEX.Core.SystemMessages.SystemMessageManager manager = new SystemMessageManager();
                // Each message gets its own manager. The whole dataset is passed along with the ID
                // that picks the row.
                manager.DisplayMessage((dsdSystemMessageSimple)row.Table.DataSet, row.SystemMessageID);
            }
        }

        /// <summary>
        /// Show all transmit system messages in the cache
        /// </summary>
        public static void ShowTransmitSystemMessages()
        {
            // get the messages to be displayed for the session
            dsdSystemMessageSimple messages = new dsdSystemMessageSimple();
            // Messages with a "Transmit" event are moved out of the cache, so later scans, which
            // skip deleted rows, do not show them again.
            foreach (dsdSystemMessageSimple.SystemMessageRow row in SystemMessages.SystemMessage.Where(
                    c => c.RowState != DataRowState.Deleted))
            {
                if (row.GetSystemMessageEventRows().Any(
                                Event => Event.EventName == "Transmit"))
                {
                    messages.SystemMessage.ImportRow(row);
                    row.Delete();
                }
            }

            if (messages != null &&
                messages.SystemMessage != null &&
                messages.SystemMessage.Count > 0)
            {
                ShowMessages(messages);
            }        
        }
        #endregion

    }

}
