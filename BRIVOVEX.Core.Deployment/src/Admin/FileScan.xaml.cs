/*
 * Scans a deployment's file list on a background thread, lets the user confirm which changed files
 * to push, then uploads them on a second background thread and writes the new file details back
 * into the local rows. Window_Loaded starts DoScan once. DoScan fills _errors and _updateItems and
 * posts EnableInstallButton to the UI thread, which either closes the window or binds the list and
 * enables the install button. cmdInstallFiles_Click sizes the progress bar and starts DoUpload,
 * which posts UpdateProgress per file and Close at the end. The two thread fields also act as "is
 * running" flags that Window_Closing reads to decide whether to warn and abort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Utility;
using Microsoft.Win32;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for FileScan.xaml
    /// </summary>
    public partial class FileScan : Window
    {
        /// <summary>
        /// Must be set before the window loads, because DoScan walks its DeploymentFile table and
        /// Window_Closing may call RejectChanges on it.
        /// </summary>
        public dsdDeployment3 DeploymentData { get; set; }

        public FileScan()
        {
            InitializeComponent();

            // The handlers are attached after InitializeComponent, so they are in place before the
            // window is shown.
            Loaded += new RoutedEventHandler(Window_Loaded);
            Closing += new CancelEventHandler(Window_Closing);
        }

        /// <summary>
        /// One message per source file that is not on disk; EnableInstallButton shows them all in a
        /// single prompt.
        /// </summary>
        private List<string> _errors = new List<string>();
        /// <summary>
        /// Filled on the scan thread, then read on the UI thread for binding and on the upload
        /// thread for sending.
        /// </summary>
        private List<UpdateItem> _updateItems = new List<UpdateItem>();

        /// <summary>
        /// Keeps Window_Loaded from starting a second scan if Loaded is raised again.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Non-null only while the scan runs; DoScan clears it at the end so Window_Closing no
        /// longer tries to abort it.
        /// </summary>
        private Thread _scanThread;
        /// <summary>
        /// Non-null only while uploads run; Window_Closing uses it to decide whether to show the
        /// halt prompt.
        /// </summary>
        private Thread _uploadThread;
        /// <summary>
        /// Path of the gzip copy made for the file being uploaded; CleanupTempFile deletes it after
        /// each upload and resets this field.
        /// </summary>
        private string _tempFile;

        /// <summary>
        /// Runs on _scanThread, not the UI thread, so it must not touch controls directly; the
        /// result is handed over through Dispatcher.BeginInvoke.
        /// </summary>
        public void DoScan()
        {
            foreach (dsdDeployment3.DeploymentFileRow dd in DeploymentData.DeploymentFile)
            {
                string filename = GetSourceFile(dd);
                // A missing file is recorded and skipped, and the loop goes on with the remaining
                // rows.
                if (File.Exists(filename) == false)
                {
                    // 2013-11-14 Update of the error message to specify which file is not found
                    _errors.Add(string.Format("File {0} doesnt exist\r\n", filename));
                }
                else
                {
                    // The helper returns a nullable bool; both null and false leave the file out,
                    // and only an explicit true queues it.
                    bool? bNeedsUpdate = Helpers3.DoesFileRequireUpdate(dd, filename);
                    if (bNeedsUpdate != null && bNeedsUpdate.Value == true)
                    {
                        UpdateItem mu = new UpdateItem();
                        mu.DoUpdate = true;
                        // For example "Client (C:\Root\bin\app.exe)", so the grid shows which path
                        // was compared.
                        mu.Description = dd.Description + " (" + filename + ")";
                        mu.FileInfo = dd;
                        _updateItems.Add(mu);
                    }
                }
            }
            // Cleared before handing off, so closing the window after the scan does not try to
            // abort a finished thread.
            _scanThread = null;

            Dispatcher.BeginInvoke(new Action(EnableInstallButton));
        }

        /// <summary>
        /// A name containing ":\" is taken as absolute; any other name is joined to the deployment
        /// root, with one slash added to the root and leading slashes removed from the name so
        /// exactly one separator joins them.
        /// </summary>
        private string GetSourceFile(dsdDeployment3.DeploymentFileRow file)
        {
            string filename;

            // Add slash
            string rootPath = file.DeploymentRow.RootPath;
            if (rootPath.EndsWith("\\") == false) rootPath += "\\";

            // Example: root "C:\Root" and name "\bin\a.dll" give "C:\Root\bin\a.dll"; a name of
            // "D:\x\a.dll" is returned unchanged.
            if (file.RelativeSourceFilename.Contains(@":\") == false)
                // Relative path
                filename = rootPath + file.RelativeSourceFilename.TrimStart(new char[] { '\\' });
            else
                // Full path
                filename = file.RelativeSourceFilename;

            return filename;
        }

        /// <summary>
        /// Posted once per sent file from the upload thread; items skipped because DoUpdate is
        /// false do not advance the bar.
        /// </summary>
        public void UpdateProgress()
        {
            prg.Value += 1;
        }

        public void DoUpload()
        {
            try
            {
                // A single proxy is reused for every file in this run.
                IDeployment3 proxy = WCF.Create<IDeployment3>();

                foreach (UpdateItem mu in _updateItems)
                {
                    // Only items whose DoUpdate is true are sent.
                    if (mu.DoUpdate == false) continue;

                    string sourcePath = GetSourceFile(mu.FileInfo);

                    // Date, size, version and checksum are all read from the source path, not from
                    // any gzip temp copy made by OpenFile.
                    DeploymentFileMessage3 filemsg = new DeploymentFileMessage3();
                    filemsg.CreatedOn = Helpers3.GetFileDate(sourcePath);
                    filemsg.IsCompressed = mu.FileInfo.IsCompressed;
                    filemsg.Token = Cache.SessionToken;
                    filemsg.FileSize = Helpers3.GetFileSize(sourcePath);
                    filemsg.Version = Helpers3.GetFileVersion(sourcePath);
                    filemsg.MD5Checksum = Helpers3.GetFileChecksum(sourcePath);
                    filemsg.DeploymentFileID = mu.FileInfo.DeploymentFileID;

                    // Sets filemsg.FileData to either the source file or a compressed temp copy.
                    OpenFile(sourcePath, filemsg);

                    proxy.UploadFile(filemsg);
                    // Closing the stream releases the file handle, so the temp file can be deleted
                    // in the next step.
                    filemsg.FileData.Close();

                    CleanupTempFile();

                    // Update locals so the client has the "new" files
                    mu.FileInfo.FileCreatedOn = filemsg.CreatedOn;
                    mu.FileInfo.FileChecksum = filemsg.MD5Checksum;
                    mu.FileInfo.FileVersion = filemsg.Version;
                    mu.FileInfo.FileLength = filemsg.FileSize;
                    mu.FileInfo.AcceptChanges();

                    Dispatcher.BeginInvoke(new Action(UpdateProgress));
                }

                // Cleared before Close is posted, so Window_Closing does not show the halt prompt
                // when the uploads end normally.
                _uploadThread = null;
                Dispatcher.BeginInvoke(new Action(Close));
            }
            catch (Exception ex)
            {
                // A halt from Window_Closing ends the thread quietly. Any other failure stops the
                // remaining uploads, is shown, and leaves the window open to be closed.
                if (ex is ThreadAbortException) return;
                _uploadThread = null;
                // The error dialog is posted to the UI thread because this code runs on the upload
                // thread.
                Dispatcher.BeginInvoke(new Action(() => Utility.MsgBox.MsgBox.Show(this, ex.Message, "Upload Error", MessageBoxButton.OK, MessageBoxImage.Error)));
            }
        }

        /// <summary>
        /// When IsCompressed is set, the source is gzipped into a new temp file whose path goes to
        /// _tempFile, and that file is reopened for reading. The caller owns the stream placed in
        /// FileData and must close it.
        /// </summary>
        private void OpenFile(string sourceFile, DeploymentFileMessage3 fileMsg)
        {
            // read the file
            Stream s = File.OpenRead(sourceFile);

            if (fileMsg.IsCompressed)
            {
                // Compress it
                string filename = Path.GetTempFileName();
                _tempFile = filename;
                FileStream o = File.OpenWrite(filename);
                System.IO.Compression.GZipStream g = new System.IO.Compression.GZipStream(o, System.IO.Compression.CompressionMode.Compress);

                CopyStream(s, g);
                s.Close();
                // Closing the gzip stream writes the gzip trailer and also closes the underlying
                // file stream, so the temp file is complete before it is reopened.
                g.Close();

                s = File.OpenRead(filename);
            }

            fileMsg.FileData = s;
        }

        private void CleanupTempFile()
        {
            // File.Exists returns false for an empty or null path, so this does nothing when no
            // temp file was made.
            if (File.Exists(_tempFile)) File.Delete(_tempFile);
            _tempFile = "";
        }

        private void CopyStream(Stream input, Stream output)
        {
            // Uses a 32 KB buffer and loops until Read returns 0. Example: a 70 KB input is copied
            // as 32 KB, 32 KB and 6 KB, then the loop ends.
            byte[] b = new byte[32 * 1024];
            while (true)
            {
                int l = input.Read(b, 0, b.Length);
                if (l <= 0) break;
                output.Write(b, 0, l);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            _scanThread = new Thread(DoScan);
            _scanThread.SetApartmentState(ApartmentState.STA);
            _scanThread.Start();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on the UI thread once the scan is done. If there are errors, the user chooses
        /// whether to continue. If there are no errors and nothing to update, the window closes.
        /// </summary>
        private void EnableInstallButton()
        {
            // show the errors
            if (_errors.Count > 0)
            {
                // ask them if they want to continue
                MessageBoxResult res = Utility.MsgBox.MsgBox.Show(this, "There were errors with some of the files specified.\r\n\r\n" + string.Join("\r\n", _errors.ToArray()) + "\r\n\r\nContinue?", "Continue with errors?", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.No)
                {
                    Close();
                    return;
                }
            }
            else
            {
                if (_updateItems.Count == 0)
                {
                    Utility.MsgBox.MsgBox.Show(this, "There are no files that require updates.");

                    Close();
                    return;
                }
            }

            DataSetHelper.SetDataSource(FindResource("cvsUpdateFiles"), _updateItems);
            // After errors have been accepted with no files queued, the list binds empty and the
            // install button stays disabled.
            if (_updateItems.Count > 0) cmdInstallFiles.IsEnabled = true;
            txtScanning.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// While uploads run, the user is asked first. "No" cancels the close. "Yes" aborts the
        /// upload thread and discards uncommitted changes to DeploymentData. Otherwise a running
        /// scan is aborted. Exceptions from Abort are swallowed.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Warn if there is a running thread
            if (_uploadThread != null)
            {
                MessageBoxResult res = Utility.MsgBox.MsgBox.Show(this, "Closing this window will halt all uploads, do you want to continue?", "Halt Uploads", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    if (_uploadThread != null)
                    {
                        lock (_uploadThread)
                        {
                            try
                            {
                                _uploadThread.Abort();
                            }
                            catch { }
                        }
                    }

                    DeploymentData.RejectChanges();
                }
            }
            else
            {
                if (_scanThread != null)
                {
                    lock (_scanThread)
                    {
                        try
                        {
                            _scanThread.Abort();
                        }
                        catch { }
                    }
                }
            }
        }

        private void cmdInstallFiles_Click(object sender, RoutedEventArgs e)
        {
            // Disabled first so a second click cannot start another upload thread.
            cmdInstallFiles.IsEnabled = false;

            prg.Visibility = Visibility.Visible;
            // One step per queued item, including items the user has unticked.
            prg.Maximum = _updateItems.Count;

            _uploadThread = new Thread(DoUpload);
            _uploadThread.SetApartmentState(ApartmentState.STA);
            _uploadThread.Start();
        }
    }

    /// <summary>
    /// One grid entry per file found to need an update; FileInfo points back to the deployment row
    /// that DoUpload updates after sending.
    /// </summary>
    public class UpdateItem
    {
        public bool DoUpdate { get; set; }
        public string Description { get; set; }
        public dsdDeployment3.DeploymentFileRow FileInfo { get; set; }
    }
}
