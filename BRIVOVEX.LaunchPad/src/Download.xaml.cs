/*
 * Works out which files of AvailDeploymentData are missing locally or differ in size or checksum,
 * then copies them from the deployment service on a background thread while the window shows
 * progress. That thread touches the window only through the Dispatcher. It ends the dialog with
 * true when every file was written and with false after an error, and it leaves the result unset
 * after a cancel. AvailDeploymentData must be set before DoesRequireUpdates is called or the
 * window loads. LockDeployment and UnlockDeployment share a lock file in BaseFolder that holds the
 * user name of whoever took it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Downloads the files of the given deployments that are missing or differ from the server's,
    /// into BaseFolder\[deployment name]\. A lock file in BaseFolder keeps two users of the same
    /// folder from updating it at once.
    /// </summary>
    public partial class Download : Window
    {
        private const string LockFileName = "Download.lock";
        /// <summary>
        /// Set on the UI thread by Cancel or by closing the window and read by the download thread
        /// between files, hence volatile; the file being copied always finishes first.
        /// </summary>
        private volatile bool _cancel;

        public Download()
        {
            InitializeComponent();
            Icon = LaunchpadHelper.WindowIcon;
            BaseFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + @"\";
            Loaded += Window_Loaded;
            Closed += (s, e) => _cancel = true;
        }

        public dsdAvailDeployments3 AvailDeploymentData { get; set; }
        public DateTime LastCheckedOn { get; set; }
        public bool DebugDownloads { get; set; }
        public string BaseFolder { get; set; }

        public DateTime MaxFileUpdateDate
        {
            // Newest FileUpdatedOn of all listed files, or LastCheckedOn when there are none:
            // files updated at T1 and at a later T2 give T2.
            get { return AvailDeploymentData.DeploymentFile.Select(x => x.FileUpdatedOn).DefaultIfEmpty(LastCheckedOn).Max(); }
        }

        /// <summary>Takes the lock: "" when it is ours, otherwise the name of the user who holds it.</summary>
        public string LockDeployment()
        {
            string lockFile = BaseFolder + LockFileName;
            if (File.Exists(lockFile))
            {
                string lockedBy = File.ReadAllText(lockFile).Trim();
                // A lock file that is empty or holds this user's name, in any letter case, is
                // taken over; only another name blocks.
                if (lockedBy != "" && !string.Equals(lockedBy, Environment.UserName, StringComparison.OrdinalIgnoreCase))
                    return lockedBy;
            }
            Directory.CreateDirectory(BaseFolder);
            File.WriteAllText(lockFile, Environment.UserName);
            return "";
        }

        public void UnlockDeployment()
        {
            string lockFile = BaseFolder + LockFileName;
            // Only a lock written by this user is removed, so another user's lock survives.
            if (File.Exists(lockFile) && string.Equals(File.ReadAllText(lockFile).Trim(), Environment.UserName, StringComparison.OrdinalIgnoreCase))
                File.Delete(lockFile);
        }

        public bool DoesRequireUpdates()
        {
            return GetFilesToDownload().Any();
        }

        private string GetTargetFile(dsdAvailDeployments3.DeploymentFileRow file)
        {
            // Example: BaseFolder C:\LP\, deployment Main and relative name \bin\a.dll give
            // C:\LP\Main\bin\a.dll; the TrimStart keeps the separator single.
            return BaseFolder + file.DeploymentRow.Name + @"\" + file.RelativeDestinationFilename.TrimStart('\\');
        }

        private List<dsdAvailDeployments3.DeploymentFileRow> GetFilesToDownload()
        {
            return AvailDeploymentData.DeploymentFile.Where(file =>
            {
                string target = GetTargetFile(file);
                // The size is compared first, so a checksum is computed only for files of the
                // right size; a row with no checksum is judged by existence and size alone.
                return !File.Exists(target)
                    || Helpers3.GetFileSize(target) != file.FileLength
                    || (!string.IsNullOrEmpty(file.FileChecksum) && Helpers3.GetFileChecksum(target) != file.FileChecksum);
            }).ToList();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed so that a second Loaded cannot start another download thread.
            Loaded -= Window_Loaded;
            try
            {
                pnlImage.Content = LaunchpadHelper.DownloadImage;
            }
            catch { }

            var files = GetFilesToDownload();
            // The list shows only files changed since LastCheckedOn, while every file in files is
            // downloaded and counted in the progress bar.
            lstChanged.ItemsSource = files.Where(x => x.FileUpdatedOn > LastCheckedOn).Select(x => x.DeploymentRow.Name + @"\" + x.RelativeDestinationFilename.TrimStart('\\')).ToList();
            prgFile.Maximum = files.Count;

            var thread = new Thread(() => DownloadFiles(files));
            thread.IsBackground = true;
            thread.Start();
        }

        private void DownloadFiles(List<dsdAvailDeployments3.DeploymentFileRow> files)
        {
            bool result = false;
            try
            {
                var deploymentAPI = WCF.Create<IDeployment3>(ConfigurationManager.AppSettings["LaunchPadBaseURI"]);
                int done = 0;
                foreach (var file in files)
                {
                    // Returning here still runs the finally, which then leaves DialogResult unset.
                    if (_cancel)
                        return;
                    string target = GetTargetFile(file);
                    Dispatcher.BeginInvoke(new Action(() => txtFile.Text = target));

                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream download = deploymentAPI.DownloadFile(Cache.SessionToken, file.DeploymentFileID))
                    using (Stream source = file.IsCompressed ? new GZipStream(download, CompressionMode.Decompress) : download)
                    using (Stream output = File.Create(target))
                        source.CopyTo(output);
                    File.SetLastWriteTimeUtc(target, file.FileCreatedOn);

                    if (DebugDownloads)
                        BRIVOVEX.Core.Trace.Trace.Record("LaunchpadDebug", "BRIVOVEX", "Downloaded File", target, Encoding.Default.GetBytes(file.FileChecksum ?? ""));

                    done++;
                    Dispatcher.BeginInvoke(new Action(() => prgFile.Value = done));
                }
                result = true;
            }
            catch (Exception ex)
            {
                // Invoke waits for the message box to be dismissed before the finally ends the
                // dialog with false.
                Dispatcher.Invoke(new Action(() => MessageBox.Show(this, "Error downloading updates: " + ex.Message, "Download Error", MessageBoxButton.OK, MessageBoxImage.Error)));
            }
            finally
            {
                Dispatcher.BeginInvoke(new Action(() => { if (!_cancel) DialogResult = result; }));
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            _cancel = true;
        }
    }
}
