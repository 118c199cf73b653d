using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Runs an action later on the current dispatcher, so the click, hotkey or double-click handler
    /// that asks for it returns first. With showWaitCursor the wait cursor shows from the request
    /// until the action has run.
    /// </summary>
    public static class DispatchLauncher
    {
        public static void Launch(Action action, bool showWaitCursor = false)
        {
            if (showWaitCursor)
                Mouse.OverrideCursor = Cursors.Wait;

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    action();
                }
                finally
                {
                    if (showWaitCursor)
                        Mouse.OverrideCursor = null;
                }
            }));
        }
    }
}
