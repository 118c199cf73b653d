using System;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using BRIVOVEX.Core.Viewer;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Starts a dashboard command. On its own thread, the command runs on a new STA thread whose
    /// dispatcher then keeps the viewers it opened running; the last of them shuts that dispatcher
    /// down when it closes (ViewerBase.IsOnOwnThread). Otherwise the command runs at once on the
    /// calling thread.
    /// </summary>
    public static class DispatchLauncher
    {
        public static void Launch(Action action, bool onOwnThread = true)
        {
            if (!onOwnThread)
            {
                action();
                return;
            }

            Thread thread = new Thread(() =>
            {
                action();

                // A command that opened no viewer (a delete, or an editor that was already open)
                // leaves nothing for a dispatcher to run.
                if (ViewerBase.RegisteredViewers.Any(x => x.MainWindow != null && x.MainWindow.Dispatcher == Dispatcher.CurrentDispatcher))
                    Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
