/*
 * Runs a background STA thread that every DelayMS milliseconds (30000 by default) checks the
 * application's windows on the UI dispatcher and closes all of them once none is visible.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace BRIVOVEX.Core.Utility
{
    public static class WindowWatcher
    {
        public static string SessionBaseURI = "";
        public static int DelayMS;
        public static bool IgnoreLockFiles = false;

        public static Thread WatchThread = null;

        public static void StartWatch()
        {
            StartWatch(30000);
        }

        public static void StartWatch(int delayMS)
        {
            DelayMS = delayMS;
            WatchThread = new Thread(WatchLoop);

            WatchThread.SetApartmentState(ApartmentState.STA);
            // Marked as a background thread, so the endless loop does not keep the process alive.
            WatchThread.IsBackground = true;

            WatchThread.Start();
        }

        private static void WatchLoop()
        {
            while (true)
            {
                var list = new List<Window>();
                Thread.Sleep(DelayMS);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (Window window in Application.Current.Windows) { try { if (!window.IsVisible) list.Add(window); } catch { } }
                    // Closing happens only when every window is hidden. With 3 windows all hidden,
                    // all 3 close; with 2 of 3 hidden, nothing closes. Errors from single windows
                    // are ignored.
                    if (list.Count == Application.Current.Windows.Count)
                    {
                        foreach (Window window in list) { try { window.Close(); } catch { } }
                    }
                }));
            }
        }
    }
}
