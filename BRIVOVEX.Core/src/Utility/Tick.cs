using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using BRIVOVEX.Core.Session;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Keeps the server session alive: a background thread calls ISession.Tick for Cache.SessionToken
    /// every minute while its owner's dispatcher runs and the server accepts the token. Unless
    /// IgnoreLockFiles is set, a lock file beside the program marks this process as using its files
    /// while it ticks; ClearOldLocks removes those left by processes that have ended.
    /// </summary>
    public static class Tick
    {
        private const string LockPattern = "*.tick";

        public static string SessionBaseURI = "";
        public static bool IgnoreLockFiles = false;
        public static int DelayMS = 60000;
        public static Thread TickThread = null;

        private static string LockFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static void StartTick(FrameworkElement owner)
        {
            var dispatcher = owner.Dispatcher;
            string baseURI = string.IsNullOrEmpty(SessionBaseURI) ? Cache.WCFRoot : SessionBaseURI;
            string lockFile = IgnoreLockFiles ? null : Path.Combine(LockFolder, Process.GetCurrentProcess().Id + ".tick");

            TickThread = new Thread(() => TickLoop(dispatcher, baseURI, lockFile));
            TickThread.IsBackground = true;
            TickThread.Start();
        }

        private static void TickLoop(System.Windows.Threading.Dispatcher dispatcher, string baseURI, string lockFile)
        {
            try
            {
                if (lockFile != null)
                    File.WriteAllText(lockFile, Cache.SessionToken ?? "");
                bool alive = true;
                while (alive && !dispatcher.HasShutdownStarted)
                {
                    Thread.Sleep(DelayMS);
                    try
                    {
                        alive = WCF.Create<ISession>(baseURI).Tick(Cache.SessionToken);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine("Tick failed: " + ex.Message);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                if (lockFile != null)
                    try { File.Delete(lockFile); } catch { }
            }
        }

        public static void ClearOldLocks()
        {
            var running = Process.GetProcesses().Select(p => p.Id.ToString()).ToList();
            foreach (var file in Directory.GetFiles(LockFolder, LockPattern))
            {
                if (!running.Contains(Path.GetFileNameWithoutExtension(file)))
                    try { File.Delete(file); } catch { }
            }
        }
    }
}
