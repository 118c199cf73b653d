/*
 * Runs the login window: it signs the user in, lets them pick a release, brings its deployments up
 * to date and then starts their programs. Settings come from the application config and from
 * LaunchPadSettings.xml. ReadSettings loads them into fields and into the shared Cache, and
 * SetSetting writes the whole file back on every change. cmdLogin_Click is the main path: login,
 * tick start-up, release choice, locked download, optional copy to the temp folder, clean-up of
 * inactive deployment folders, then launch. Only a login that gets through all of these steps
 * reaches Close, and closing always ends the process.
 */
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Trace;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Read here at construction and read again on every ReadSettings call, so the value from
        /// the config file is the one used for all service calls.
        /// </summary>
        string _baseURI = System.Configuration.ConfigurationManager.AppSettings["LaunchPadBaseURI"];
        /// <summary>
        /// App.OnStartup skips the self-update while this marker file exists; Window_Loaded deletes
        /// it so the next start checks for updates again.
        /// </summary>
        string _errFile = "SkipUpdater.txt";

        string _baseFolder;
        string _settingsFile;
        string _launchpadFolder;

        dsdSettings _settingsData;

        /// <summary>
        /// Becomes true once a login has been attempted, after which saved advanced settings make
        /// the window close and restart the LaunchPad.
        /// </summary>
        bool _requireRestart = false;
        /// <summary>
        /// Read by Window_Closing, which starts a new copy of the current executable before the
        /// process exits.
        /// </summary>
        bool _doRestart = false;

        bool _forceSoftwareRender = false;

        /// <summary>
        /// Both temp-folder flags come only from the application config, not from the XML settings
        /// file.
        /// </summary>
        bool _useTempFolder = true;
        bool _forceTempFolderCopy = false;
        bool _launchpadDebug = false;

        /// <summary>
        /// The last-update date used for a release that has no LastUpdatedOn_ setting, so the
        /// downloader compares against a date before any file date.
        /// </summary>
        DateTime _minDateTime = new DateTime(1753, 1, 1);
        /// <summary>
        /// Keyed by the full setting name, for example LastUpdatedOn_ followed by the release key,
        /// and rebuilt from the settings file on each ReadSettings call.
        /// </summary>
        Dictionary<string, DateTime> _lastUpdatedOnList = new Dictionary<string, DateTime>();

        public Login()
        {
            InitializeComponent();

            Loaded += Window_Loaded;

            Icon = LaunchpadHelper.WindowIcon;

            _launchpadFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + @"\";
            _settingsFile = _launchpadFolder + "LaunchPadSettings.xml";
            _baseFolder = _launchpadFolder;

            // Must run after InitializeComponent, because it sets chkRememberMe and txtUsername as
            // well as the fields.
            ReadSettings();
        }

        /// <summary>
        /// Runs once: the handler removes itself, so a later Loaded event does not delete files or
        /// reset focus again.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Window_Loaded;

            // The existing content is kept so that, if loading the login image throws, the panel
            // shows what the XAML put there.
            var content = pnlContent.Content;
            try
            {
                pnlContent.Content = LaunchpadHelper.LoginImage;
            }
            catch (Exception)
            {
                pnlContent.Content = content;
            }

            if (txtUsername.Text == "")
                Keyboard.Focus(txtUsername);
            else
                Keyboard.Focus(txtPassword);

            // Files ending in _old are removed here; one that is still locked is left for a later
            // start, because each failed delete is ignored.
            foreach (var fileName in Directory.GetFiles(_launchpadFolder, "*_old"))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch { }
            }

            if (File.Exists(_launchpadFolder + _errFile))
            {
                File.Delete(_launchpadFolder + _errFile);
            }

            CapsLockCheck();
        }

        /// <summary>
        /// The remember-me choice is saved on every close, including the close after a successful
        /// launch, so the stored username follows the checkbox as it was left.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Save the username?
            if (chkRememberMe.IsChecked.Value)
            {
                SetSetting("RememberMe", "1");
                SetSetting("Username", txtUsername.Text);
            }
            else
            {
                SetSetting("RememberMe", "0");
                SetSetting("Username", "");
            }

            if (_doRestart)
            {
                var curProcess = System.Diagnostics.Process.GetCurrentProcess();
                System.Diagnostics.Process.Start(curProcess.MainModule.FileName);
            }

            // Ends the whole process at once, whatever other windows are open, so nothing after
            // Close in the caller runs.
            Environment.Exit(0);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            CapsLockCheck();
        }

        /// <summary>
        /// Each early return inside the try leaves the login window open for another attempt. The
        /// finally block still resets the cursor on those returns and when an exception is thrown.
        /// </summary>
        private void cmdLogin_Click(object sender, RoutedEventArgs e)
        {
            // Set before the service call, so even a failed login makes later advanced-settings
            // changes ask for a restart.
            _requireRestart = true;

            var session = WCF.Create<ISession>(_baseURI);
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The returned string carries the outcome: an empty string means refused, LOCKED
                // or CHANGE (checked without regard to case) mean those states, and anything else
                // is used as the session token.
                string sessionToken = session.Login(txtUsername.Text, txtPassword.Password);

                #region Check for empty (access denied), locked, expired password

                // The cursor set above is cleared by the finally block when this return leaves the
                // method.
                if (sessionToken == "")
                {
                    MessageBox.Show("Access Denied\r\n\r\nInvalid username and/or password.", "Access Denied", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                if (sessionToken.ToUpper() == "LOCKED")
                {
                    MessageBox.Show("Account has been locked out due to too many login attempts.\r\n\r\nPlease contact your administrator.", "Account Lockout", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (sessionToken.ToUpper() == "CHANGE")
                {
                    MessageBox.Show("Your current password has expired.  Please enter the new password to continue.", "Password Expired", MessageBoxButton.OK, MessageBoxImage.Warning);

                    Mouse.OverrideCursor = null;
                    var cp = new BRIVOVEX.Core.User.Admin.ChangePassword(false);
                    cp.SetChangeRequestFrom = BRIVOVEX.Core.Utility.Cache.ChangeRequestFrom.Launchpad;
                    cp.Username = txtUsername.Text;
                    cp.CurrentPassword = txtPassword.Password;
                    // A confirmed change supplies a new token from the dialog, and the flow goes
                    // on as if the login had succeeded; a cancelled change ends this attempt.
                    if (cp.ShowDialog() == true)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        sessionToken = cp.Token;
                    }
                    else
                    {
                        return;
                    }
                }

                #endregion

                #region Set up and load tick

                // The token is stored in the shared Cache before the tick starts, and later calls
                // such as GetAvailableDeploymentList read it from there.
                Core.Utility.Cache.SessionToken = sessionToken;

                Core.Utility.Tick.ClearOldLocks();
                Core.Utility.Tick.IgnoreLockFiles = true;
                Core.Utility.Tick.SessionBaseURI = _baseURI;
                Core.Utility.Tick.StartTick(this);

                #endregion

                // Get the release we need
                var deploymentAPI = WCF.Create<IDeployment3>(_baseURI);
                var releaseData = deploymentAPI.GetAvailableReleases(sessionToken);

                #region remove LaunchPad and inactive deployments

                string launchPadName = ConfigurationManager.AppSettings["LaunchPadName"];
                // Deployments at stage 6 are deleted unless they carry the LaunchPad's own name.
                // ToArray takes a copy first, because deleting rows while enumerating the live
                // table would change it mid-loop.
                foreach (var deploymentRow in releaseData.Deployment.Where(x => x.Name != launchPadName && x.DeploymentStageID == 6).ToArray())
                    deploymentRow.Delete();
                releaseData.AcceptChanges();

                // Releases with no remaining link rows are then dropped, so the count below
                // includes only releases that still have something to deploy.
                foreach (var releaseRow in releaseData.Release.Where(x => x.GetReleaseDeploymentLinkRows().Count() <= 0).ToArray())
                    releaseRow.Delete();
                releaseData.AcceptChanges();

                #endregion

                Mouse.OverrideCursor = null;

                dsdAvailRelease.ReleaseRow releaseRowToUse = null;

                int releaseCount = releaseData.Release.Count;
                List<long> deploymentIDs = new List<long>();

                // With more than one release the user chooses one, with exactly one it is taken
                // directly, and with none the attempt ends with an access message.
                if (releaseCount > 0)
                {
                    if (releaseCount > 1)
                    {
                        var chooseDeployment = new ChooseDeployment();
                        chooseDeployment.SetReleaseData(releaseData);
                        // Closing or cancelling the chooser returns false, which ends this login
                        // attempt without launching anything.
                        if (!chooseDeployment.ShowDialog().Value)
                            return;
                        releaseRowToUse = chooseDeployment.SelectedRelease;
                    }
                    else
                    {
                        releaseRowToUse = releaseData.Release[0];
                    }

                    #region Get list of deployment IDs that we need to verify

                    // A release can link to the same deployment more than once; the Contains check
                    // keeps each ID once in the list sent to the service.
                    foreach (var releaseDeploymentRow in releaseRowToUse.GetReleaseDeploymentLinkRows())
                    {
                        if (!deploymentIDs.Contains(releaseDeploymentRow.DeploymentID))
                        {
                            deploymentIDs.Add(releaseDeploymentRow.DeploymentID);
                        }
                    }

                    #endregion

                    #region Get our list of last updated on dates

                    //  Why?  We want to pass it to the downloader so we can list
                    //        what files have changed since our last time.

                    string lastUpdatedOnKey = "LastUpdatedOn_" + releaseRowToUse.ReleaseKey;
                    // Missing keys fall back to the fixed minimum date, so a release that was
                    // never updated treats every file as changed.
                    DateTime lastUpdatedOn = _lastUpdatedOnList.ContainsKey(lastUpdatedOnKey) ? _lastUpdatedOnList[lastUpdatedOnKey] : _minDateTime;

                    #endregion

                    // Next, get the details of that deployment list
                    var deploymentData = deploymentAPI.GetAvailableDeploymentList(BRIVOVEX.Core.Utility.Cache.SessionToken, deploymentIDs);
                    if (deploymentData != null && deploymentData.DeploymentFile.Count > 0)
                    {
                        var download = new Download();
                        string lockedBy = "";

                        download.AvailDeploymentData = deploymentData;
                        download.LastCheckedOn = lastUpdatedOn;
                        download.DebugDownloads = _launchpadDebug;

                        #region Lock down the deployment

                        // LockDeployment returns an empty string once the lock is held, and
                        // otherwise the holder's name. Each Yes retries the lock, and No ends the
                        // attempt before any download starts.
                        while ((lockedBy = download.LockDeployment()) != "")
                        {
                            var result = MessageBox.Show("User " + lockedBy + " is currently in the process of updating the system.\r\n\r\nWould you like to check again to see if the user is still updating?\r\n\r\nClicking yes will retry, clicking no will exit.", "Retry Update?", MessageBoxButton.YesNo);
                            if (result == MessageBoxResult.No)
                                return;
                        }

                        #endregion

                        try
                        {
                            // When the dialog is cancelled, the window is shown again and the
                            // method returns. The finally block below still releases the lock.
                            if (download.DoesRequireUpdates())
                            {
                                Visibility = System.Windows.Visibility.Hidden;
                                if (!(download.ShowDialog().Value))
                                {
                                    Visibility = System.Windows.Visibility.Visible;
                                    return;
                                }
                                // One second is added before formatting, because the format drops
                                // fractions. For example, a newest file at 10:15:59.400 becomes
                                // 10:16:00.400 and is stored as 10:16:00, still later than that
                                // file. The value is saved with the invariant culture so
                                // ReadSettings can parse it back.
                                SetSetting(lastUpdatedOnKey, download.MaxFileUpdateDate.AddSeconds(1).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                if (_launchpadDebug)
                                    BRIVOVEX.Core.Trace.Trace.Record("LaunchpadDebug", "BRIVOVEX", "Download Results", "No downloads required.", System.Text.Encoding.Default.GetBytes(""));
                                download.Close();
                            }
                        }
                        finally
                        {
                            // Releases the deployment lock on every path out of the try block,
                            // including a cancelled dialog and an exception.
                            download.UnlockDeployment();
                        }

                        // Debug output covers one login only: after the trace is written, the
                        // LaunchpadDebug setting is saved as 0 and the field is cleared.
                        if (_launchpadDebug)
                        {
                            string traceParams = "";

                            /* Rebuild the launchpad settings in the event that changes happened while updating takes place. */
                            ReadSettings();

                            // The proxy password is written as asterisks when set and left empty
                            // when not, so the trace never holds its text.
                            traceParams += "Base Folder: " + _baseURI + "\r\n";
                            traceParams += "Use Temp Folder: " + (_useTempFolder ? "True" : "False") + "\r\n";
                            traceParams += "Force Temp Folder Copy: " + (_forceTempFolderCopy ? "True" : "False") + "\r\n";
                            traceParams += "Proxy Server: " + Core.Utility.Cache.ProxyServer + "\r\n";
                            traceParams += "Proxy Auth User: " + Core.Utility.Cache.ProxyAuthUser + "\r\n";
                            traceParams += "Proxy Auth Password:" + (string.IsNullOrEmpty(Core.Utility.Cache.ProxyAuthPassword) ? "" : "********") + "\r\n";
                            traceParams += "Proxy Auth Type: " + Core.Utility.Cache.ProxyAuthType + "\r\n";
                            traceParams += "Force Software Rendering: " + (_forceSoftwareRender ? "True" : "False") + "\r\n";
                            traceParams += "Remember User Name: " + (chkRememberMe.IsChecked == true ? "True" : "False") + "\r\n";
                            traceParams += "User Name: " + txtUsername.Text + "\r\n";
                            traceParams += "Debug Launchpad: True\r\n";

                            var settingList = GetSettingList("LastUpdatedOn_");
                            foreach (var setting in settingList)
                            {
                                try { traceParams += setting.Key + ": " + setting.Value + "\r\n"; }
                                catch { }
                            }

                            Trace.Record("LaunchpadDebug", "BRIVOVEX", "Launchpad Settings", "Current Launchpad Settings.", Encoding.Default.GetBytes(traceParams));
                            SetSetting("LaunchpadDebug", "0");
                            _launchpadDebug = false;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Your username and password were verified but you do not have access to any software packages.\r\n\r\nPlease contact support for assistance.", "Access Denied");
                    return;
                }

                #region Re-copy current executing folder from temporary folder if needed

                // Returns false only when the user cancels a file copy that failed. Otherwise
                // newBaseFolder is either the temp folder or the original base folder.
                string newBaseFolder = "";
                if (!CheckForTempFolderUsage(releaseRowToUse, out newBaseFolder))
                    return;

                #endregion

                #region Check for deleted deployments

                // Removal of inactive deployment folders happens after the copy step and before
                // launch, and the user is asked before anything is deleted.
                var inactiveDeploymentData = deploymentAPI.GetAllInactiveDeployments(sessionToken);
                ScanForAndDeleteDeployments(inactiveDeploymentData);

                #endregion

                #region Start Launching the correct executatable based on the verified list of deployments in release ID

                // The launched programs receive the session token on their command line, so they
                // run under this login.
                LaunchPrograms(releaseRowToUse, newBaseFolder, deploymentAPI);

                #endregion
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // Reached only when every step above succeeded; closing runs Window_Closing, which
            // ends the LaunchPad process.
            Close();
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// When the window closes for a restart, Window_Closing exits the process and the
        /// ReadSettings call after it never runs. Otherwise the settings are read again so the next
        /// login uses the changed values.
        /// </summary>
        private void txtAdvancedSettings_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var form = new Advanced();
            if (form.ShowDialog() == true && _requireRestart)
            {
                MessageBox.Show("Changes to the advanced settings require a restart.");
                _doRestart = true;
                Close();
            }
            ReadSettings();
        }

        private void cmdNewAccount_Click(object sender, RoutedEventArgs e)
        {
            var form = new NewAccount();
            form.ShowDialog();
        }

        private void cmdForgotUsername_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var form = new ForgotUsername();
            form.ShowDialog();
        }

        private void cmdForgotPassword_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var form = new ForgotPassword();
            form.ShowDialog();
        }

        /// <summary>
        /// Can be called again at any time; each call resets the cached proxy values, the
        /// remember-me controls, the debug flag and the update-date list from the config and the
        /// settings file.
        /// </summary>
        private void ReadSettings()
        {
            // Read hard coded settings
            _baseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"];
            _useTempFolder = ConfigurationManager.AppSettings["UseTempFolder"] == "1";
            _forceTempFolderCopy = ConfigurationManager.AppSettings["ForceTempFolderCopy"] == "1";

            // Read dynamic settings
            try
            {
                _settingsData = new dsdSettings();
                // A missing or unreadable file is ignored and leaves a new dataset in place, so
                // every GetSetting call then returns an empty string.
                _settingsData.ReadXml(_settingsFile);
            }
            catch { }

            // Create a new cache storage object if we don't already have one.
            if (Cache.CacheStorage == null)
                Cache.CacheStorage = new StaticCacheStorage();

            // Now set that up for use.
            Cache.ProxyServer = GetSetting("ProxyServer");
            Cache.ProxyAuthUser = GetSetting("ProxyUsername");
            // The password is stored as Base64 of UTF-16 bytes. When the setting is missing,
            // GetSetting returns an empty string, which decodes to an empty password.
            Cache.ProxyAuthPassword = Encoding.Unicode.GetString(Convert.FromBase64String(GetSetting("ProxyPassword")));
            Cache.ProxyAuthType = GetSetting("ProxyAuth");
            Cache.WCFRoot = _baseURI;

            _forceSoftwareRender = GetSetting("ForceSoftwareRendering") == "1";

            if (GetSetting("RememberMe") == "1")
            {
                chkRememberMe.IsChecked = true;
                txtUsername.Text = GetSetting("Username");
            }
            else
            {
                chkRememberMe.IsChecked = false;
                txtUsername.Text = "";
            }

            _launchpadDebug = GetSetting("LaunchpadDebug") == "1";
            // Cleared before refilling, so release dates removed from the file do not linger.
            // Values that fail invariant-culture parsing are skipped, and those releases fall back
            // to the minimum date.
            _lastUpdatedOnList.Clear();

            var settingList = GetSettingList("LastUpdatedOn_");
            foreach (var setting in settingList)
            {
                try { _lastUpdatedOnList[setting.Key] = Convert.ToDateTime(setting.Value, System.Globalization.CultureInfo.InvariantCulture); }
                catch { }
            }
        }

        /// <summary>
        /// A missing row and a null value both come back as an empty string, so callers can compare
        /// against "1" without a null check.
        /// </summary>
        private string GetSetting(string settingName)
        {
            var findRow = _settingsData.Setting.FindByName(settingName);
            if (findRow == null)
                return "";
            return findRow.Value ?? "";
        }

        /// <summary>
        /// Matches by name prefix, such as LastUpdatedOn_, and returns a null value as an empty
        /// string.
        /// </summary>
        private Dictionary<string, string> GetSettingList(string SettingPrefix)
        {
            Dictionary<string, string> retValue = new Dictionary<string, string>();
            var settings = _settingsData.Setting.Where(x => x.Name.StartsWith(SettingPrefix));
            foreach (var setting in settings)
            {
                retValue.Add(setting.Name, setting.Value ?? "");
            }
            return retValue;
        }

        /// <summary>
        /// Adds the row or updates it in place, then rewrites the whole settings file. A write
        /// error is shown to the user, but the in-memory value stays changed.
        /// </summary>
        private void SetSetting(string settingName, string settingValue)
        {
            var findRow = _settingsData.Setting.FindByName(settingName);
            if (findRow == null)
                _settingsData.Setting.AddSettingRow(settingName, settingValue);
            else
                findRow.Value = settingValue;

            try
            {
                _settingsData.WriteXml(_settingsFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing settings: " + ex.Message);
            }
        }

        /// <summary>
        /// Copying happens when the config forces it, or when the temp folder is enabled and the
        /// LaunchPad does not run from under the user profile (compared without regard to case). In
        /// the other cases the original base folder is returned.
        /// </summary>
        private bool CheckForTempFolderUsage(dsdAvailRelease.ReleaseRow ReleaseRow, out string newBaseFolder)
        {
            newBaseFolder = _baseFolder;

            if (!_useTempFolder && !_forceTempFolderCopy)  // At no point did the user say to use a temporary folder.
                return true;
            else if (!_forceTempFolderCopy && _baseFolder.ToUpper().StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile).ToUpper()))  // We are already running from a user's profile.  No need to copy.
                return true;
            else
            {
                string backUpFolder = _baseFolder;
                // The deployments end up under the user's temp path, one subfolder per deployment
                // name, and LaunchPrograms later starts them from there.
                newBaseFolder = Path.GetTempPath().TrimEnd('\\') + @"\";
                foreach (var releaseDeploymentRow in ReleaseRow.GetReleaseDeploymentLinkRows())
                {
                    var rd = releaseDeploymentRow.DeploymentRow;
                    if (rd.DeploymentStageID == 6) // ...RETIRED...
                    {
                        continue;
                    }

                    string destFolder = newBaseFolder + rd.Name + @"\";
                    if (!Directory.Exists(destFolder)) Directory.CreateDirectory(destFolder);
                    // Only the top level of each deployment folder is copied, because GetFiles
                    // here does not search subfolders.
                    foreach (var file in Directory.GetFiles(backUpFolder + rd.Name + @"\"))
                    {
                        string filename = file.Substring(file.LastIndexOf('\\')).TrimStart('\\');
                        string destFile = destFolder + filename;
                        // A file is copied when the target is missing or its date from GetFileDate
                        // differs, so an unchanged file is not copied again on each login.
                        if (!File.Exists(destFile) || (File.Exists(destFile) && BRIVOVEX.Core.Deployment.Helpers3.GetFileDate(file) != BRIVOVEX.Core.Deployment.Helpers3.GetFileDate(destFile)))
                        {
                            // Each failed copy asks the user; OK retries the same file, and Cancel
                            // makes the method return false so that no program is launched.
                            while (!CopyFile(destFolder, backUpFolder + rd.Name + @"\", filename))
                            {
                                var result = MessageBox.Show(string.Format("The file {0} cannot be updated.\r\n\r\nClose all related programs and press OK or press Cancel if you wish to halt the update process and try again at a later time.", destFile), "Cannot Update File", MessageBoxButton.OKCancel, MessageBoxImage.Hand);
                                if (result == MessageBoxResult.Cancel)
                                    return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes any existing target before copying, so File.Copy does not fail on an existing
        /// file. Every exception, including a locked target, is reported as false.
        /// </summary>
        private bool CopyFile(string DestFolder, string SourceFolder, string FileName)
        {
            if (!Directory.Exists(DestFolder)) Directory.CreateDirectory(DestFolder);
            try
            {
                if (File.Exists(DestFolder + FileName)) File.Delete(DestFolder + FileName);
                File.Copy(SourceFolder + FileName, DestFolder + FileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void LaunchPrograms(dsdAvailRelease.ReleaseRow ReleaseRow, string BaseFolder, IDeployment3 DeploymentAPI)
        {
            StringBuilder arguments = new StringBuilder();

            bool atLeastOneLaunched = false;
            // One argument string is built here and passed unchanged to every program launched
            // below.
            arguments.AppendFormat("-token {0}", Cache.SessionToken);
            arguments.AppendFormat(" -LaunchPadBaseURI \"{0}\"", _baseURI);

            string baseURI = Cache.ProxyServer;
            if (baseURI != null && baseURI != "")
                arguments.AppendFormat(" -proxyserver \"{0}\"", baseURI);

            string proxyAuthType = Cache.ProxyAuthType;
            if (proxyAuthType != null && proxyAuthType != "")
                arguments.AppendFormat(" -proxyauthtype \"{0}\"", proxyAuthType);

            string proxyAuthUser = Cache.ProxyAuthUser;
            if (proxyAuthUser != null && proxyAuthUser != "")
                arguments.AppendFormat(" -proxyauthuser \"{0}\"", proxyAuthUser);

            string proxyAuthPassword = Cache.ProxyAuthPassword;
            if (proxyAuthPassword != null && proxyAuthPassword != "")
                arguments.AppendFormat(" -proxyauthpassword \"{0}\"", proxyAuthPassword);

            if (_forceSoftwareRender)
                arguments.Append(" -ForceSoftwareRendering 1");

            if (!string.IsNullOrEmpty(LaunchpadHelper.BrandingFileName))
                arguments.Append(" -BrandingFileName " + LaunchpadHelper.BrandingFileName);

            arguments.Append(" -ReleaseKey \"" + ReleaseRow.ReleaseKey + "\"");

            // Stage 6 deployments are left out both when collecting properties and when launching
            // files.
            var res = ReleaseRow.GetReleaseDeploymentLinkRows().Where(x => x.DeploymentRow.DeploymentStageID != 6); // ...NOT RETIRED...
            foreach (var releaseDeploymentRow in res)
            {
                var deploymentRow = releaseDeploymentRow.DeploymentRow;
                // The first deployment that defines a property name wins. The check looks for "
                // -Name " in the text built so far, which matches the space that follows each
                // appended name.
                foreach (var propertyRow in deploymentRow.GetDeploymentPropertyRows())
                    if (!arguments.ToString().Contains(" -" + propertyRow.PropertyName + " "))
                        arguments.AppendFormat(" -{0} \"{1}\"", propertyRow.PropertyName, propertyRow.PropertyValue);
            }

            // Launch files are fetched from the service per deployment. For example, base folder
            // C:\T\, deployment App and relative file \bin\a.exe give C:\T\App\bin\a.exe, started
            // with C:\T\App as its working directory.
            foreach (var releaseDeploymentRow in res)
            {
                var deploymentRow = releaseDeploymentRow.DeploymentRow;
                var launchFiles = DeploymentAPI.GetLaunchFiles(Cache.SessionToken, deploymentRow.DeploymentID);
                foreach (var launchFile in launchFiles)
                {
                    var psi = new System.Diagnostics.ProcessStartInfo(BaseFolder + deploymentRow.Name + @"\" + launchFile.RelativeDestinationFilename.TrimStart('\\'), arguments.ToString());
                    psi.WorkingDirectory = BaseFolder + deploymentRow.Name;
                    psi.UseShellExecute = false;
                    psi.CreateNoWindow = true;
                    System.Diagnostics.Process.Start(psi);
                    atLeastOneLaunched = true;
                }
            }

            // The same access message as for zero releases is shown when the chosen release
            // produced no launch files.
            if (!atLeastOneLaunched)
                MessageBox.Show("Your username and password were verified but you do not have access to any software packages.\r\n\r\nPlease contact support for assistance.", "Access Denied");
        }

        /// <summary>
        /// Copies the whole tree recursively. File.Copy is called without overwrite, so a file
        /// already present in the target makes it throw.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder)) Directory.CreateDirectory(destFolder);

            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                //Get the name of the file from Pathname
                string name = System.IO.Path.GetFileName(file);
                //Combine the destination(target) path and filename to get the full qualified pathname for the Copy Method
                string dest = System.IO.Path.Combine(destFolder, name);
                //Do the Copy of the File To the Destination
                File.Copy(file, dest);
            }
            //Get the directories in the current level
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                //Get the name of the directory from the entire path
                string name = System.IO.Path.GetFileName(folder);
                //Combine the destination (target) and directory name to get the full qualified path for the recursive Method
                string dest = System.IO.Path.Combine(destFolder, name);
                //Recursively call this Method
                CopyFolder(folder, dest);
            }
        }

        private string GetNameSuffix(long StageID)
        {
            // This is used to determine the deployment stage, ie: Release Candidate vs Release when we display it in the user interface and don't want to re-update every time the user switched between a Release Candidate and Release.

            switch (StageID)
            {
                case 1: // rollback
                    return " Rollback";
                case 2: // release
                    return " Release";
                case 3: // rc
                    return " Release Candidate";
                case 4: // beta
                    return " Beta";
                case 5: // alpha
                    return " Alpha";
                case 6:
                    return "";
                case 7:
                    return " Retired";
            }

            return " Unknown";
        }

        private void RenameDeployments(dsdAvailDeployments3 DeploymentData)
        {
            // This is used to makle sure each deploment name is unique for the user machine - used when including a development release channel.
            foreach (var row in DeploymentData.Deployment)
                row.Name += GetNameSuffix(row.DeploymentStageID);
            DeploymentData.AcceptChanges();
        }

        private void RenameDeployments(dsdAvailRelease ReleaseData)
        {
            // This is used to makle sure each deploment name is unique for the user machine - used when including a development release channel.
            foreach (var row in ReleaseData.Deployment)
                row.Name += GetNameSuffix(row.DeploymentStageID);
            ReleaseData.AcceptChanges();
        }

        /// <summary>
        /// Folders are collected first and the user is asked once for all of them. Names are kept
        /// without duplicates for the message, while the folder list is used for deleting.
        /// </summary>
        private void ScanForAndDeleteDeployments(dsdAvailDeployments3 InactiveDeploymentData)
        {
            var foldersToDelete = new List<string>();
            var namesToDelete = new List<string>();

            StringBuilder sb = new StringBuilder();
            foreach (var deploymentRow in InactiveDeploymentData.Deployment)
            {
                sb.Clear();
                // Looks only at inactive deployments below stage 6's exclusion that still have a
                // folder under the base folder.
                if (deploymentRow.DeploymentStageID != 6 && Directory.Exists(_baseFolder + deploymentRow.Name)) // ...NOT RETIRED...
                {
                    sb.AppendFormat("{0}", DateTime.Now.ToString());
                    try
                    {
                        // A folder is listed only if appending a timestamp to test.txt inside it
                        // succeeds; a folder where the write fails is left alone.
                        File.AppendAllText(_baseFolder + deploymentRow.Name + @"\test.txt", sb.ToString());
                        foldersToDelete.Add(_baseFolder + deploymentRow.Name);
                        if (!namesToDelete.Contains(deploymentRow.Name)) namesToDelete.Add(deploymentRow.Name);
                    }
                    catch { }
                }
            }
            sb = null;
            if (foldersToDelete.Count > 0)
            {
                // Each folder is deleted recursively. A failed delete shows its own warning and
                // the loop moves on to the rest.
                var result = MessageBox.Show("There are old deployment versions that can be removed to clear up disk space. Would you like to clean up the following unused versions and reclaim disk space?\r\n" + string.Join("\r\n", namesToDelete), "Confirm Remove", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    foreach (var folder in foldersToDelete)
                    {
                        try
                        {
                            Directory.Delete(folder, true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called on load and on every key press in the window, so the warning follows the toggled
        /// Caps Lock state rather than a single key event.
        /// </summary>
        private void CapsLockCheck()
        {
            // For some reason or another keyboard.capslock isn't sending a if caps lock is turned on so there has
            // to be a second trigger to see if the user has pressed shift or caps lock.  Until there is a better way
            // this seems to be the most effective.

            if (Keyboard.IsKeyToggled(Key.Capital))
            {
                grdCapsLock.Visibility = Visibility.Visible;
            }
            else
            {
                grdCapsLock.Visibility = Visibility.Hidden;
            }

        }

    }
}
