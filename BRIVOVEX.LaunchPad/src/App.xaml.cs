using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// The LaunchPad's start: the self-update (unless SkipUpdater.txt says the last one failed), then
    /// either the sbnet:// or sbnetdev:// request that started it, or the Login window, which ends
    /// the process when it closes.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string launchpadFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + @"\";

            if (!File.Exists(launchpadFolder + "SkipUpdater.txt"))
            {
                var updates = GetLaunchPadUpdates(launchpadFolder);
                if (updates.Count > 0)
                {
                    var update = new LaunchpadUpdate(updates);
                    bool? updated = update.ShowDialog();
                    if (update.NeedsToRerun)
                    {
                        Process.Start(Process.GetCurrentProcess().MainModule.FileName, string.Join(" ", e.Args.Select(a => "\"" + a + "\"")));
                        Shutdown();
                        return;
                    }
                    // A failed update has already opened the Login window, unless a request started the LaunchPad.
                    if (updated == false && e.Args.Length == 0)
                        return;
                }
            }

            string request = e.Args.FirstOrDefault(a => a.StartsWith("sbnet://", StringComparison.OrdinalIgnoreCase) || a.StartsWith("sbnetdev://", StringComparison.OrdinalIgnoreCase));
            if (request != null)
            {
                new CommandLineEngine().ProcessCommandLine(request);
                Shutdown();
                return;
            }

            MainWindow = new Login();
            MainWindow.Show();
        }

        /// <summary>
        /// The LaunchPad's own files that the server publishes newer, at LaunchPadBaseURI/LaunchPadName/file.
        /// </summary>
        private static List<string> GetLaunchPadUpdates(string launchpadFolder)
        {
            var updates = new List<string>();
            string baseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"].TrimEnd('/') + "/" + ConfigurationManager.AppSettings["LaunchPadName"] + "/";
            if (!baseURI.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return updates;

            foreach (var file in Directory.GetFiles(launchpadFolder, "*.exe").Concat(Directory.GetFiles(launchpadFolder, "*.dll")))
            {
                string url = baseURI + Path.GetFileName(file);
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "HEAD";
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.LastModified.ToUniversalTime() > File.GetLastWriteTimeUtc(file))
                            updates.Add(url);
                    }
                }
                catch (WebException)
                {
                    // Not published on the server: this file is not updated.
                }
            }
            return updates;
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var errorDetails = new ErrorDetails();
            errorDetails.txtData.Text = e.Exception.ToString();
            errorDetails.ShowDialog();
        }
    }
}
