using System;
using System.Windows.Threading;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Starts the work behind a dashboard command or double-click (opening an editor, preloading a
    /// list) on the calling thread's dispatcher, so the handler returns and the UI repaints first.
    /// </summary>
    public static class DispatchLauncher
    {
        /// <summary>
        /// Queues the action when queued is true (the form every caller uses by default); otherwise
        /// runs it at once.
        /// </summary>
        public static void Launch(Action action, bool queued = true)
        {
            if (queued)
                Dispatcher.CurrentDispatcher.BeginInvoke(action, DispatcherPriority.Background);
            else
                action();
        }
    }
}
