/*
 * Handles a launch request URL given to the launcher. It decodes the URL, loads local settings and
 * proxy data into the static Cache, and validates the session token with the server. It then trims
 * the list of available releases, picks a release from the session, a dialog or the only one
 * available, and downloads updates once per session. Next it may mirror the deployments into the
 * temp folder, and finally it launches programs for the requested module. State is shared through
 * Cache (token and proxy values) and through the dsdSettings dataset, which is written back to
 * LaunchPadSettings.xml only when CheckDownloads changed it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Stateless apart from the static Cache and Tick members it sets; ProcessCommandLine drives
    /// every private helper.
    /// </summary>
    public class CommandLineEngine
    {
        public void ProcessCommandLine(string CommandLine)
        {
            // The still-encoded URL, passed unchanged to launched programs as -IntegrationRequest.
            string RawCommandLine = CommandLine;
            // UrlDecode also turns "+" into a space, so within the URL only "-" prefixes reach
            // CLIParser as parameter names.
            CommandLine = HttpUtility.UrlDecode(CommandLine);

            string TestString = "";
            CLIParser CLI = null;
            string LaunchPadBaseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"];
            // Normalised to exactly one trailing backslash; it serves as the install folder for
            // deployments and as the location of the settings file.
            string UpdateFolderBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\\";
            string BaseFolder = UpdateFolderBase;
            // Each flag is true only when the config value is exactly "1"; a missing key or any
            // other text means false.
            bool UseTempFolder = ConfigurationManager.AppSettings["UseTempFolder"] != null && ConfigurationManager.AppSettings["UseTempFolder"] == "1";
            bool ForceTempFolderCopy = ConfigurationManager.AppSettings["ForceTempFolderCopy"] != null && ConfigurationManager.AppSettings["ForceTempFolderCopy"] == "1";
            bool ForceSoftwareRendering = false;
            dsdAvailRelease.ReleaseRow SelectedRelease = null;
            dsdSettings SettingsData = null;
            string SettingsFilename = UpdateFolderBase + "LaunchPadSettings.xml";

            Window CommandLoadingWindow = new Window();
            CommandLoadingWindow.Visibility = Visibility.Collapsed;
            CommandLoadingWindow.WindowState = WindowState.Minimized;
            CommandLoadingWindow.WindowStyle = WindowStyle.None;
            CommandLoadingWindow.ShowInTaskbar = false;
            CommandLoadingWindow.Show();

            try
            {
                // Built before ReadXml, so a missing or unreadable file leaves an empty dataset
                // and every GetSetting call returns "".
                SettingsData = new dsdSettings();
                SettingsData.ReadXml(SettingsFilename);
                // Marks the loaded rows as unchanged, so the HasChanges check near the end
                // reflects only values written by SetSetting during this run.
                SettingsData.AcceptChanges();
            }
            catch
            {
            }

            // Get Proxy settings from settings data
            Cache.CacheStorage = new StaticCacheStorage();
            Cache.ProxyServer = this.GetSetting(SettingsData, "ProxyServer");
            Cache.ProxyAuthUser = this.GetSetting(SettingsData, "ProxyUsername");
            // The stored password is Base64 text of UTF-16 bytes; an empty or absent setting
            // decodes to an empty string.
            Cache.ProxyAuthPassword = Encoding.Unicode.GetString(Convert.FromBase64String(this.GetSetting(SettingsData, "ProxyPassword")));
            Cache.ProxyAuthType = this.GetSetting(SettingsData, "ProxyAuth");
            ForceSoftwareRendering = this.GetSetting(SettingsData, "ForceSoftwareRendering") == "1";

            // If this is not a launch loadpad request; just exit.
            if (!CommandLine.ToUpper().StartsWith("SBNETDEV://") && !CommandLine.ToUpper().StartsWith("SBNET://"))
            {
                // The scheme check above ignores case, because the command line is upper-cased
                // before StartsWith.
                MessageBox.Show("Unknown Command. Cannot process.", "Unknown Command", MessageBoxButton.OK, MessageBoxImage.Error);
                CommandLoadingWindow.Close();
                return;
            }

            // Strip out the first bit of text from the command line for processing
            CommandLine = CommandLine.Substring(CommandLine.IndexOf("://") + 3);
            // Needs a "/" after the module name; without one, IndexOf returns -1 and Substring
            // throws ArgumentOutOfRangeException.
            TestString = CommandLine.Substring(0, CommandLine.IndexOf('/')).ToUpper();
            // Skips the module name plus its slash, so that only the parameter tokens remain for
            // splitting on spaces.
            CommandLine = CommandLine.Substring(TestString.Length + 1);

            // Pull apart the command line arguments
            CLI = new CLIParser(CommandLine.Split(new char[] { ' ' }));
            // Session service client at the configured base URI; it is used again below to read
            // and store session properties.
            ISession SessionAPI = WCF.Create<ISession>(LaunchPadBaseURI);
            try
            {
                // A false result and an exception from the token check lead to the same message
                // and an early return, before any deployment call is made.
                if (!SessionAPI.Tick(CLI["Token"]))
                {
                    MessageBox.Show("Invalid Login. The provided token is expired and is no longer valid.", "Invalid Token", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch
            {
                MessageBox.Show("Invalid Login. The provided token is expired and is no longer valid.", "Invalid Token", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Set cache tokens
            Cache.SessionToken = CLI["Token"];
            // Get session data so we can see if we've already checked for updates
            dsdSessionInfo SessionData = SessionAPI.GetSessionInfo(Cache.SessionToken);
            // Non-null when this session already completed an update check; it decides whether
            // CheckDownloads runs and how CheckForTempFolderUsage compares files.
            dsdSessionInfo.SessionPropertyRow SessionProperty = SessionData.SessionProperty.Where(x =>
                x.PropertyName == "Session_CheckedForProgramUpdates" && x.PropertyValue == "True").FirstOrDefault();


            IDeployment3 DeploymentAPI = WCF.Create<IDeployment3>(LaunchPadBaseURI);
            dsdAvailRelease ReleaseData = DeploymentAPI.GetAvailableReleases(Cache.SessionToken);

            string launchPadName = ConfigurationManager.AppSettings["LaunchPadName"];
            // Drops every deployment with DeploymentStageID 6 except the one whose name matches
            // the LaunchPadName setting; ToArray materialises the query before rows are deleted
            // from the table it reads.
            IEnumerable<dsdAvailRelease.DeploymentRow> RowsToDelete = ReleaseData.Deployment.Where(x => x.Name != launchPadName && x.DeploymentStageID == 6);
            foreach (dsdAvailRelease.DeploymentRow row in RowsToDelete.ToArray())
                row.Delete();
            // AcceptChanges removes the deleted rows from the table, so the release filter below
            // and the selection dialog no longer see them.
            ReleaseData.AcceptChanges();

            // Drops releases that have no deployment links left, so SelectRelease only counts and
            // offers releases that can actually be installed.
            foreach (dsdAvailRelease.ReleaseRow row in ReleaseData.Release.Where(x => x.GetReleaseDeploymentLinkRows().Count() <= 0).ToArray())
                row.Delete();
            ReleaseData.AcceptChanges();

            // Next we need to find out if we have a release key to check against
            // if we don't have a release key, then we need to prompt the user to select a release

            dsdSessionInfo.SessionPropertyRow SessionPropertyRow = SessionData.SessionProperty.Where(x =>
                x.PropertyName == "Session_SelectedReleaseKey").FirstOrDefault();

            // A release key the user no longer has counts as none: the user chooses again.
            if (SessionPropertyRow != null)
                SelectedRelease = ReleaseData.Release.Where(x => x.ReleaseKey == SessionPropertyRow.PropertyValue).FirstOrDefault();

            // Runs when there is no stored key, or when the stored key matched none of the
            // remaining releases.
            if (SelectedRelease == null)
            {
                SelectedRelease = this.SelectRelease(ReleaseData);
                if (SelectedRelease != null)
                {
                    // Storing the choice on the session lets later launches with the same token
                    // skip the prompt.
                    SessionAPI.SetSessionProperty(CLI["Token"], "Session_SelectedReleaseKey", SelectedRelease.ReleaseKey);
                }
                else
                {
                    // Reached when the user has no releases or cancelled the dialog.
                    SettingsData.Dispose();
                    return;
                }
            }

            // Only the first launch in a session checks for updates; later launches go straight to
            // the temp-folder step.
            if (SessionProperty == null)
            {
                CheckingForUpdates CheckWindow = new CheckingForUpdates();
                CheckWindow.Show();

                // The checking window is handed over so that CheckDownloads can close it before
                // any prompt or download dialog appears.
                bool Result = this.CheckDownloads(SelectedRelease, LaunchPadBaseURI, UpdateFolderBase, SettingsData, CheckWindow);
                if (!Result)
                {
                    MessageBox.Show("The release could not be downloaded.");
                    return;
                }

                // Set only after a successful check, so a failed or cancelled download is retried
                // on the next launch.
                SessionAPI.SetSessionProperty(CLI["Token"], "Session_CheckedForProgramUpdates", "True");
            }

            string NewBaseFolder = "";
            // NewBaseFolder receives either UpdateFolderBase or the temp path, and that folder is
            // used to locate the programs. Passing SessionProperty == null tells the copier that
            // updates were just checked in this run.
            if (!this.CheckForTempFolderUsage(SelectedRelease, UpdateFolderBase, UseTempFolder, ForceTempFolderCopy, SessionProperty == null, out NewBaseFolder))
            {
                SettingsData.Dispose();
                return;
            }

            // The modules ABI, FTZ, FTZPTT and ISF all share one launch path; TICK does nothing
            // beyond the token check and update steps already done above.
            switch (TestString)
            {
                case "TEST":
                    MessageBox.Show("Received Command. Parameters: [" + CLI.ToString() + "]", "TEST", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                case "ABI":
                case "FTZ":
                case "FTZPTT":
                case "ISF":
                    this.LaunchPrograms(SelectedRelease, RawCommandLine, LaunchPadBaseURI, NewBaseFolder, ForceSoftwareRendering, DeploymentAPI);
                    break;
                case "TICK":
                    // Do nothing
                    break;
                default:
                    MessageBox.Show("Unknown module: " + TestString.ToLower() + ". Cannot continue.", "Error: Unknown Module", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
            }

            // Only CheckDownloads writes a setting, so the file is rewritten only after a download
            // that completed.
            if (SettingsData.HasChanges())
            {
                try
                {
                    SettingsData.WriteXml(SettingsFilename);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error writing settings: " + ex.Message);
                }
            }

            SettingsData.Dispose();
        }

        /// <summary>
        /// Returns "" for a missing row or a null value, so callers can compare against "" and
        /// never see null.
        /// </summary>
        private string GetSetting(dsdSettings SettingsData, string settingName)
        {
            dsdSettings.SettingRow sr = SettingsData.Setting.FindByName(settingName);
            return sr == null || sr.Value == null ? "" : sr.Value;
        }

        /// <summary>
        /// Updates the row if it exists and adds it otherwise; either way the dataset then reports
        /// changes.
        /// </summary>
        private void SetSetting(dsdSettings SettingsData, string SettingName, string SettingValue)
        {
            dsdSettings.SettingRow sr = SettingsData.Setting.FindByName(SettingName);
            if (sr == null)
                SettingsData.Setting.AddSettingRow(SettingName, SettingValue);
            else
                sr.Value = SettingValue;
        }

        /// <summary>
        /// Returns false when the user declines to wait for another user's lock or cancels the
        /// download dialog, and true otherwise. On success it may store a new last-update time in
        /// SettingsData.
        /// </summary>
        private bool CheckDownloads(dsdAvailRelease.ReleaseRow ReleaseRow, string BaseURI, string BaseFolder, dsdSettings SettingsData, CheckingForUpdates CheckWindow)
        {
            Window parentWindow = new Window();
            // One timestamp per release, e.g. LastUpdatedOn_<ReleaseKey>, so switching releases
            // does not reuse another release's cutoff.
            string settingName = "LastUpdatedOn_" + ReleaseRow.ReleaseKey;
            DateTime defaultDate = new DateTime(1753, 1, 1);
            // A fixed early default that precedes any file date, so an absent or unparseable
            // setting makes every file count as updated.
            DateTime afterDate = defaultDate;
            if (this.GetSetting(SettingsData, settingName) != "")
            {
                try
                {
                    // Parsed with the invariant culture to match the MM/dd/yyyy HH:mm:ss format
                    // written at the end of a successful download.
                    afterDate = Convert.ToDateTime(this.GetSetting(SettingsData, settingName), CultureInfo.InvariantCulture);
                }
                catch
                {
                    afterDate = defaultDate;
                }
            }

            Tick.ClearOldLocks();
            Tick.IgnoreLockFiles = true;
            Tick.SessionBaseURI = BaseURI;
            Tick.StartTick(parentWindow);

            IDeployment3 DeploymentAPI = WCF.Create<IDeployment3>(BaseURI);

            if (ReleaseRow == null)
            {
                Application.Current.Shutdown();
                return true;
            }

            string User = "";
            // Requests only the files of this release's deployments that were changed after
            // afterDate.
            dsdAvailDeployments3 DownloadData = DeploymentAPI.GetUpdateDeploymentList(Cache.SessionToken, ReleaseRow.GetReleaseDeploymentLinkRows().Select(x => x.DeploymentID).ToList(), afterDate);
            if (DownloadData != null && DownloadData.DeploymentFile.Count > 0)
            {
                Download Downloader = new Download();
                Downloader.AvailDeploymentData = DownloadData;

                if (CheckWindow != null)
                {
                    CheckWindow.Close();
                    CheckWindow = null;
                }

                // LockDeployment returns "" once the lock is obtained, and otherwise the name of
                // the user holding it. The loop keeps asking until the lock is free or the user
                // answers No.
                while ((User = Downloader.LockDeployment()) != "")
                {
                    MessageBoxResult Result = MessageBox.Show("User " + User + " is currently in the process of updating the system.\r\n\r\nWould you like to check again to see if the user is still updating?\r\n\r\nClicking yes will retry, clicking no will exit.", "Retry Update?", MessageBoxButton.YesNo);
                    if (Result == MessageBoxResult.No)
                        return false;
                }

                try
                {
                    if (Downloader.ShowDialog() != true)
                        return false;

                    // One second is added so that the next query's "after" date excludes the
                    // newest file already fetched; a newest file at 14:30:00 stores 14:30:01.
                    this.SetSetting(SettingsData, settingName, Downloader.MaxFileUpdateDate.AddSeconds(1).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                }
                finally
                {
                    // Clean up lock file
                    Downloader.UnlockDeployment();
                }
            }
            else
            {
                if (CheckWindow != null)
                {
                    CheckWindow.Close();
                    CheckWindow = null;
                }
            }

            // Cleanup of inactive deployments is offered whether or not anything was downloaded.
            dsdAvailDeployments3 InactiveDeploymentData = DeploymentAPI.GetAllInactiveDeployments(Cache.SessionToken);
            this.ScanForAndDeleteDeployments(InactiveDeploymentData, BaseFolder);
            return true;
        }

        /// <summary>
        /// Returns null when the user has no releases or cancels the dialog; with exactly one
        /// release, that release is chosen without asking.
        /// </summary>
        private dsdAvailRelease.ReleaseRow SelectRelease(dsdAvailRelease ReleaseData)
        {
            int ReleaseCount = ReleaseData.Release.Count;
            dsdAvailRelease.ReleaseRow SelectedRelease = null;

            if (ReleaseCount <= 0)
            {
                MessageBox.Show("Your username and password were verified but you do not have access to any software packages.\r\n\r\nPlease contact support for assistance.", "Access Denied");
            }
            else if (ReleaseCount > 1)
            {
                ChooseDeployment deploymentWindow = new ChooseDeployment();
                deploymentWindow.SetReleaseData(ReleaseData);
                if (!(bool)deploymentWindow.ShowDialog())
                    return null;

                SelectedRelease = deploymentWindow.SelectedRelease;
            }
            else
            {
                SelectedRelease = ReleaseData.Release[0];
            }
            return SelectedRelease;
        }

        /// <summary>
        /// Returns false only when the user cancels a failed copy. Nothing is copied when neither
        /// flag is set, or when copying is not forced and BaseFolder lies under the user profile (a
        /// case-insensitive prefix match). Otherwise the top-level files of each deployment folder
        /// are mirrored into the temp path, and NewBaseFolder points there.
        /// </summary>
        private bool CheckForTempFolderUsage(dsdAvailRelease.ReleaseRow ReleaseRow, string BaseFolder, bool UseTempFolder, bool ForceTempFolderCopy, bool IsChecked, out string NewBaseFolder)
        {
            NewBaseFolder = BaseFolder;
            if (!UseTempFolder && !ForceTempFolderCopy)
                return true;

            if (!ForceTempFolderCopy && BaseFolder.ToUpper().StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile).ToUpper()))
                return true;

            Download Downloader = new Download();

            string OldBaseFolder = BaseFolder;
            Downloader.BaseFolder = NewBaseFolder = System.IO.Path.GetTempPath().TrimEnd('\\') + "\\";


            foreach (dsdAvailRelease.ReleaseDeploymentLinkRow ReleaseDeploymentLinkRow in ReleaseRow.GetReleaseDeploymentLinkRows())
            {
                dsdAvailRelease.DeploymentRow DeploymentRow = ReleaseDeploymentLinkRow.DeploymentRow;
                string newFolder = Downloader.BaseFolder + DeploymentRow.Name + "\\";
                if (DeploymentRow.DeploymentStageID == 6L) // No need to copy temporary DG35LaunchPad
                    continue;

                if (!System.IO.Directory.Exists(newFolder))
                    System.IO.Directory.CreateDirectory(newFolder);

                // Directory.GetFiles without a search option lists only top-level files, so
                // subfolders of a deployment are not mirrored.
                foreach (string file in System.IO.Directory.GetFiles(OldBaseFolder + DeploymentRow.Name + "\\"))
                {
                    // Keeps only the part after the last backslash, e.g. a path ending in
                    // \App\run.exe gives run.exe.
                    string fileName = file.Substring(file.LastIndexOf('\\')).TrimStart('\\');
                    string newFileName = newFolder + fileName;

                    // When updates were not checked in this run, only missing files are copied;
                    // after a check, files whose Helpers3.GetFileDate values differ are copied as
                    // well.
                    if (!IsChecked)
                    {
                        if (!System.IO.File.Exists(newFileName))
                        {
                            // Retries until the copy succeeds or the user presses Cancel, which
                            // abandons the whole step and makes ProcessCommandLine return.
                            while (!this.CopyFile(newFolder, OldBaseFolder + DeploymentRow.Name + "\\", fileName))
                            {
                                MessageBoxResult Result = MessageBox.Show(string.Format("The file {0} cannot be updated.\r\n\r\nClose all related programs and press OK or press Cancel if you wish to halt the update process and try again at a later time.", newFileName), "Cannot Update File", MessageBoxButton.OKCancel, MessageBoxImage.Error);
                                if (Result == MessageBoxResult.Cancel)
                                    return false;
                            }
                        }
                    }
                    else
                    {
                        if (!System.IO.File.Exists(newFileName) || Helpers3.GetFileDate(file) != Helpers3.GetFileDate(newFileName))
                        {
                            while (!this.CopyFile(newFolder, OldBaseFolder + DeploymentRow.Name + "\\", fileName))
                            {
                                MessageBoxResult Result = MessageBox.Show(string.Format("The file {0} cannot be updated.\r\n\r\nClose all related programs and press OK or press Cancel if you wish to halt the update process and try again at a later time.", newFileName), "Cannot Update File", MessageBoxButton.OKCancel, MessageBoxImage.Error);
                                if (Result == MessageBoxResult.Cancel)
                                    return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes any existing target first, because File.Copy without overwrite throws when the
        /// target exists. Any exception yields false, which callers turn into a retry prompt.
        /// </summary>
        private bool CopyFile(string DestFolder, string SourceFolder, string FileName)
        {
            if (!System.IO.Directory.Exists(DestFolder))
                System.IO.Directory.CreateDirectory(DestFolder);
            try
            {
                if (System.IO.File.Exists(DestFolder + FileName))
                    System.IO.File.Delete(DestFolder + FileName);
                System.IO.File.Copy(SourceFolder + FileName, DestFolder + FileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A folder qualifies for removal only when its deployment is listed as inactive, its
        /// DeploymentStageID is not 6, it exists under BaseFolder, and a timestamp can be appended
        /// to test.txt inside it; any exception from that write leaves it out. One Yes/No prompt
        /// covers all folders, and each failed delete is reported without stopping the rest.
        /// </summary>
        private void ScanForAndDeleteDeployments(dsdAvailDeployments3 InactiveDeploymentData, string BaseFolder)
        {
            List<string> susceptibleForDeletionFolders = new List<string>();
            StringBuilder TestString = new StringBuilder();

            foreach (dsdAvailDeployments3.DeploymentRow RowRef in InactiveDeploymentData.Deployment)
            {
                TestString.Clear();
                if (RowRef.DeploymentStageID != 6L && System.IO.Directory.Exists(BaseFolder + RowRef.Name))
                {
                    TestString.AppendFormat("{0}", DateTime.Now.ToString());
                    try
                    {
                        System.IO.File.AppendAllText(BaseFolder + RowRef.Name + "\\test.txt", TestString.ToString());
                        susceptibleForDeletionFolders.Add(BaseFolder + RowRef.Name);
                    }
                    catch
                    {
                    }
                }
            }
            TestString = null;

            if (susceptibleForDeletionFolders.Count > 0)
            {
                MessageBoxResult Result = MessageBox.Show("There are old versions that can be removed to clear up disk space. Would you like to clean up unused versions and reclaim disk space?", "Confirm Remove", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (Result == MessageBoxResult.Yes)
                {
                    foreach (string Folder in susceptibleForDeletionFolders)
                    {
                        try
                        {
                            System.IO.Directory.Delete(Folder, true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one argument string shared by every program started for the release. It holds the
        /// token and the raw request with quotes encoded as %22, the base URI, the non-empty proxy
        /// values, the rendering flag and the deployment properties. Each launch file of each
        /// deployment whose DeploymentStageID is not 6 is then started from its deployment folder,
        /// without a shell or a console window, and is not waited on.
        /// </summary>
        private void LaunchPrograms(dsdAvailRelease.ReleaseRow ReleaseData, string CommandLine, string LaunchpadURI, string BaseFolder, bool ForceSoftwareRendering, IDeployment3 DeploymentAPI)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("-token \"{0}\"", (Cache.SessionToken ?? "").Replace("\"", "%22"));
            sb.AppendFormat(" -LaunchPadBaseURI \"{0}\"", LaunchpadURI);
            sb.Append(" -IntegrationRequest \"" + (CommandLine ?? "").Replace("\"", "%22") + "\"");

            string serverName = Cache.ProxyServer;
            if (serverName != null && serverName != "")
                sb.AppendFormat(" -proxyserver \"{0}\"", serverName);

            string authType = Cache.ProxyAuthType;
            if (authType != null && authType != "")
                sb.AppendFormat(" -proxyauthtype \"{0}\"", authType);

            string userName = Cache.ProxyAuthUser;
            if (userName != null && userName != "")
                sb.AppendFormat(" -proxyauthuser \"{0}\"", userName);

            string password = Cache.ProxyAuthPassword;
            // The decoded proxy password is passed as a plain argument, like the other proxy
            // values.
            if (password != null && password != "")
                sb.AppendFormat(" -proxyauthpassword \"{0}\"", password);

            if (ForceSoftwareRendering)
                sb.Append(" -ForceSoftwareRendering 1");

            // The query is lazy, so it is evaluated again by each of the two loops below.
            IEnumerable<dsdAvailRelease.ReleaseDeploymentLinkRow> ReleaseDeploymentRows =
                ReleaseData.GetReleaseDeploymentLinkRows().Where(x => x.DeploymentRow.DeploymentStageID != 6L);
            foreach (dsdAvailRelease.ReleaseDeploymentLinkRow ReleaseDeploymentRow in ReleaseDeploymentRows)
            {
                dsdAvailRelease.DeploymentRow DeploymentRow = ReleaseDeploymentRow.DeploymentRow;
                foreach (dsdAvailRelease.DeploymentPropertyRow DeploymentProperty in DeploymentRow.GetDeploymentPropertyRows())
                {
                    // Matches " -Name " with a trailing space, which is how each appended property
                    // begins, so only the first value of a name is kept. If two deployments both
                    // define Theme, only the first value is passed, and the match is
                    // case-sensitive.
                    if (!sb.ToString().Contains(" -" + DeploymentProperty.PropertyName + " "))
                        sb.AppendFormat(" -{0} \"{1}\"", DeploymentProperty.PropertyName, DeploymentProperty.PropertyValue);
                }
            }

            foreach (dsdAvailRelease.ReleaseDeploymentLinkRow ReleaseDeploymentRow in ReleaseDeploymentRows)
            {
                dsdAvailRelease.DeploymentRow DeploymentRow = ReleaseDeploymentRow.DeploymentRow;
                List<DeploymentFileMetadata> FileList = DeploymentAPI.GetLaunchFiles(Cache.SessionToken, DeploymentRow.DeploymentID);

                foreach (DeploymentFileMetadata FileInfo in FileList)
                {
                    // The relative path has its leading backslashes trimmed so it joins the
                    // deployment folder with exactly one separator.
                    string fileCheck = BaseFolder + DeploymentRow.Name + "\\" + FileInfo.RelativeDestinationFilename.TrimStart('\\');

                    ProcessStartInfo StartInfo = new ProcessStartInfo(fileCheck, sb.ToString());

                    StartInfo.WorkingDirectory = BaseFolder + DeploymentRow.Name;
                    StartInfo.UseShellExecute = false;
                    StartInfo.CreateNoWindow = true;
                    Process.Start(StartInfo);
                }
            }
        }
    }
}
