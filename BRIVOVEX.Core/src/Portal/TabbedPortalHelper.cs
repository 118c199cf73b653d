/*
 * Finds the tabbed portal window and decides whether the application may shut down, asking the
 * user before it discards open viewers or child windows. CheckAndCloseWindows first closes every
 * registered viewer on that viewer's own dispatcher when any dispatchers are active. It then scans
 * the application's windows on the calling thread and closes the hidden child windows. A visible
 * child window triggers a confirmation unless the user has already answered Yes. A false result
 * tells the caller to cancel the close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BRIVOVEX.Core.Plugin.MultiPass;
using BRIVOVEX.Core.Styles.Themes;
using BRIVOVEX.Core.SystemMessages;
using BRIVOVEX.Core.Trace;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.Utility;
using System.Windows.Media.Animation;
using System.Threading;
using BRIVOVEX.Core.Viewer;

namespace BRIVOVEX.Core.Portal
{
    public static class TabbedPortalHelper
    {
        static Window _tabbedPortal = null;
        public static Window TabbedPortal
        {
            get
            {
                // The field stays null until a window of the matching type exists, so each call
                // scans again until one is found; after that the same window is returned and never
                // looked up again.
                if (_tabbedPortal == null)
                {
                    foreach (Window w in System.Windows.Application.Current.Windows)
                    {
                        if (w.GetType().FullName.ToUpper() == "BRIVOVEX.CORE.PORTAL.TABBEDPORTAL")
                        {
                           _tabbedPortal = w;
                           break;
                        }
                    }
                }

                return _tabbedPortal;
            }
        }

        /// <summary>
        /// Returns false only when the user declines a prompt; an exception anywhere ends in the
        /// outer catch and the method still returns true.
        /// </summary>
        public static bool CheckAndCloseWindows(Window owner = null)
        {
            try
            {
                // OK here means the user has not been asked yet, so the prompt appears at most
                // once: if the viewer check already got Yes, visible child windows do not prompt
                // again.
                MessageBoxResult result = MessageBoxResult.OK;
                if (Cache.ActiveDispatcherCount != 0)
                {
                    result = CloseAllWindowsMsg(owner);
                    if (result == MessageBoxResult.Yes)
                    {
                        // force the viewer to check itself
                        foreach (ViewerBase viewer in ViewerBase.RegisteredViewers)
                        {
                            // CloseManager runs synchronously on the viewer's own UI thread before
                            // that dispatcher is told to shut down, and the registry is emptied
                            // only after every viewer has been handled.
                            viewer._mainWindow.Dispatcher.Invoke(new ThreadStart(() =>
                            {
                                viewer.CloseManager();
                            }));
                            viewer._mainWindow.Dispatcher.InvokeShutdown();
                        }
                        ViewerBase.RegisteredViewers.Clear();
                    }
                    else
                        return false;
                }

                HotkeyHelpWindow.Kill();
                SystemMessageBackgroundWorker.CancelAsync();

                List<Window> windowsToClose = new List<Window>();

                int countNotClosed = 0;
                // Only windows created on the calling thread are considered; the portal itself,
                // windows whose type name contains RUNALL, the XAML diagnostics adorner window and
                // the main window are skipped, and errors while reading a window are ignored.
                for (int i = 0; i < System.Windows.Application.Current.Windows.Count; i++)
                {
                    try
                    {
                        Window window = System.Windows.Application.Current.Windows[i];

                        //if window is not one of the 'base' windows
                        if (!(window.GetType().FullName.ToUpper().Contains("RUNALL") || window.GetType().FullName.ToUpper() == "BRIVOVEX.CORE.PORTAL.TABBEDPORTAL" || window.GetType().FullName.ToUpper() == "MICROSOFT.XAMLDIAGNOSTICS.WPFTAP.WPFVISUALTREESERVICE.ADORNERS.ADORNERLAYERWINDOW" || window == System.Windows.Application.Current.MainWindow))
                        {
                            //only handle windows owned by this dispatcher
                            if (window.Dispatcher.CheckAccess())
                            {
                                //if still visible then increment count, otherwise close it
                                if (window.IsVisible)
                                    countNotClosed++;
                                else
                                    windowsToClose.Add(window);
                            }
                        }
                    }
                    catch { }
                }

                if (countNotClosed > 0)
                {
                    if (result == MessageBoxResult.OK)
                        result = CloseAllWindowsMsg(owner);
                    if (result != MessageBoxResult.Yes)
                        return false;
                }

                // Only the hidden windows collected above are closed here; visible ones stay open
                // even after the user answers Yes.
                foreach (Window w in windowsToClose)
                {
                    try
                    {
                        w.Close();
                    }
                    catch { }
                }
            }
            catch
            {
            }

            return true;
        }

        private static MessageBoxResult CloseAllWindowsMsg(Window owner)
        {
            // Yes lets the caller continue, while No and Cancel both lead the callers to return
            // false.
            return Utility.MsgBox.MsgBox.Show(owner, "Windows are currently open.  Do you want to lose all unsaved data and close all application windows?", "CloseMPDashboard Child Windows", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }
    }
}
