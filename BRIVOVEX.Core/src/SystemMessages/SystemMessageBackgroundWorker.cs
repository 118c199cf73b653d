/*
 * Polls for system messages in the background and passes them to SystemMessageCache.ShowMessages.
 * The first run picks messages tied to the "Login" event without waiting. Each later run sleeps
 * one minute, refreshes the cache when the user has SystemMessageRead, and picks "Show
 * Immediately" messages. Picked rows are copied into a static dataset and deleted from the shared
 * cache. RunWorkerCompleted shows that dataset and starts the worker again, so the loop runs until
 * cancellation, an error, or loss of SystemMessageRead access.
 */
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Threading;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// Static class to aid in the showing of ppSystemMessageViewer
    /// </summary>
    public static class SystemMessageBackgroundWorker
    {
        static SystemMessageBackgroundWorker()
        {
            _worker = new System.ComponentModel.BackgroundWorker();
            _firstTick = true;
            _IsError = false;

            // Without this, CancelAsync throws InvalidOperationException.
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        #region Fields

        private static System.ComponentModel.BackgroundWorker _worker;
        private static dsdSystemMessageSimple _dsMessagesToShow;

        private static bool _firstTick;

        private static bool _IsError;

        #endregion

        #region Properties

        /// <summary>
        /// The DoWork and RunWorkerCompleted handlers are attached only to the instance built by
        /// the static constructor. CancelAsync and the restart act on whatever instance is stored
        /// here.
        /// </summary>
        public static System.ComponentModel.BackgroundWorker Worker
        {
            get { return _worker; }
            set { _worker = value; }
        }

        #endregion

        #region Eventhandlers

        private static void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string eventName = "";

                // A fresh dataset on each run means the completion handler shows only the rows
                // picked in this pass.
                _dsMessagesToShow = new dsdSystemMessageSimple();

                // CancellationPending is never read here. A cancel requested during the sleep
                // takes effect only when RunWorkerCompleted declines to restart.
                if (!_firstTick)
                {
                    // wait a minute between the system message checks, the login event won't wait
                    System.Threading.Thread.Sleep(60000);
                }

                // Without the right, the cache is not refreshed, but the event scan below still
                // runs over whatever is already cached.
                if (BRIVOVEX.Core.Utility.Roles.HasAccess("SystemMessageRead"))
                {
                    // Update the system message cache
                    SystemMessageCache.UpdateCache();

                    if (SystemMessageCache.SystemMessages == null ||
                        SystemMessageCache.SystemMessages.SystemMessage == null)
                        return;
                }

                // determine what event type we are processing
                if (_firstTick)
                {
                    eventName = "Login";
                    _firstTick = false;
                }
                else
                {
                    eventName = "Show Immediately";
                }

                // get the messages to be displayed for the session
                foreach (dsdSystemMessageSimple.SystemMessageRow row in SystemMessageCache.SystemMessages.SystemMessage.Where(
                    c => c.RowState != DataRowState.Deleted))
                {
                    if (row.GetSystemMessageEventRows().Any(
                                Event => Event.EventName == eventName))
                    {
                        // ImportRow puts a copy in the display dataset. Deleting the cached row
                        // hides it from later scans, which skip deleted rows, so each cached
                        // message is picked at most once.
                        _dsMessagesToShow.SystemMessage.ImportRow(row);
                        row.Delete();
                    }
                }
            }
            catch
            {
                // Nothing in this class clears the flag, so one failure stops the polling loop for
                // the rest of the process.
                _IsError = true;
                throw;
            }
        }

        private static void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_dsMessagesToShow != null &&
                _dsMessagesToShow.SystemMessage != null &&
                _dsMessagesToShow.SystemMessage.Count > 0)
                SystemMessageCache.ShowMessages(_dsMessagesToShow);

            if (BRIVOVEX.Core.Utility.Roles.HasAccess("SystemMessageRead"))
            {
                // The worker restarts only when no cancel was requested and neither this run nor
                // any earlier run failed.
                if (!_worker.CancellationPending && !_IsError && !e.Cancelled && e.Error == null)
                    _worker.RunWorkerAsync();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// This only requests cancellation. The running pass finishes, and the completion handler
        /// then skips the restart.
        /// </summary>
        public static void CancelAsync()
        {
            _worker.CancelAsync();
        }
        #endregion

    }
}
