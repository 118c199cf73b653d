/*
 * Window that downloads a list of update files and installs them beside the running launcher. On
 * load it sizes the progress bar to the file count, creates a Temp subfolder and starts a worker
 * thread. The worker sends a HEAD request for every URL, downloads each file into Temp while
 * advancing the bar through the dispatcher, then renames any existing copy with a numbered _old
 * suffix and moves the new file into place. Success sets NeedsToRerun; failure writes an error
 * log, marks the result false and may open Login. Either way the worker queues Close, and
 * Window_Closing copies the result into DialogResult.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Interaction logic for LaunchpadUpdate.xaml
    /// </summary>
    public partial class LaunchpadUpdate : Window
    {
        private string _baseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"];

        private string _launchpadFolder;
        private string _tempFolder;
        /// <summary>
        /// Created in the launcher folder, replacing any earlier copy, when any step of the update
        /// fails; it holds the error chain.
        /// </summary>
        private string _errFile = "SkipUpdater.txt";
        private Thread _downloadThread;
        /// <summary>
        /// Number of files downloaded so far; the worker thread writes it and UpdateProgressBars
        /// reads it on the UI thread.
        /// </summary>
        private int _fileProgress = 0;
        private List<string> _updateFileList;
        /// <summary>
        /// Stays true unless the worker's catch block clears it; applied to DialogResult when the
        /// window closes.
        /// </summary>
        private bool _dialogResult = true;

        public LaunchpadUpdate(List<string> UpdateFileList)
        {
            InitializeComponent();
            // Becomes true only after every file has been moved into place.
            NeedsToRerun = false;
            Loaded += Window_Loaded;
            _updateFileList = UpdateFileList;
            Icon = LaunchpadHelper.WindowIcon;
        }

        public bool NeedsToRerun { get; set; }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Window_Loaded;

            //Set total progress
            prgFile.Maximum = Convert.ToDouble(_updateFileList.Count);
            
            // Launcher folder with exactly one trailing backslash: both C:\App and C:\App\ become
            // C:\App\.
            _launchpadFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\\";
            _tempFolder = _launchpadFolder + "Temp\\";
            // CreateDirectory does nothing when Temp already exists.
            Directory.CreateDirectory(_tempFolder);

            // The worker is a foreground thread, so the process stays alive until it finishes.
            _downloadThread = new Thread(DownloadAndUpdateFiles);
            _downloadThread.SetApartmentState(ApartmentState.STA);
            _downloadThread.Start();
        }

        private void UpdateProgressBars()
        {
            // Runs on the UI thread through the dispatcher; with the maximum equal to the file
            // count, 3 of 4 files downloaded fills three quarters of the bar.
            prgFile.Value = Convert.ToDouble(_fileProgress);
        }

        private void DownloadAndUpdateFiles()
        {
            WebClient client = new WebClient();

            try 
            {
                //Test all file downloads before going further
                foreach (string file in _updateFileList)
                {
                    // Error statuses already throw from GetResponse, and any status other than OK
                    // throws below, so one bad URL stops the run before anything is downloaded.
                    HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(file);
                    httpWReq.Method = "HEAD";

                    HttpWebResponse httpWResp = httpWReq.GetResponse() as HttpWebResponse;

                    if (httpWResp.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("HTTP Web Response check came back with a status code of " + httpWResp.StatusCode.ToString());
                    }

                    httpWResp.Close();
                }

                foreach (string file in _updateFileList)
                {
                    string[] fileSplit = file.Split('/');
                    // The local name is the text after the last '/', so a URL ending in
                    // /dir/App.exe gives App.exe.
                    string filename = fileSplit.Last();

                    // DownloadFile overwrites a file of the same name left in Temp by an earlier
                    // run.
                    client.DownloadFile(new Uri(file), _tempFolder + filename);
                    
                    _fileProgress++;
                    this.Dispatcher.BeginInvoke((new Action(UpdateProgressBars)));
                }

                client.Dispose();

                foreach (string file in _updateFileList)
                {
                    //Rename files
                    string[] fileSplit = file.Split('/');
                    string filename = fileSplit.Last();

                    if (File.Exists(_launchpadFolder + filename))
                    {
                        //Find next available index
                        int i = 0;
                        while (File.Exists(_launchpadFolder + filename + i + "_old")) i++;

                        File.Move(_launchpadFolder + filename, _launchpadFolder + filename + i + "_old");
                    }

                    // If a move fails partway, files handled earlier stay replaced; the catch
                    // block does not move them back.
                    File.Move(_tempFolder + filename, _launchpadFolder + filename);
                }

                NeedsToRerun = true;
            }
            catch (Exception err)
            {
                //Create text file to alert the launcher to not try updating again next time opened
                //Append error message too.
                string[] args = Environment.GetCommandLineArgs();
                
                // Passing false overwrites any earlier log instead of appending to it.
                StreamWriter log = new StreamWriter(_launchpadFolder + _errFile, false, Encoding.Default);
                _dialogResult = false;

                log.WriteLine("Updater Error");
                // Walks the InnerException chain so each nested cause is logged with its stack
                // trace and a separator.
                while (err != null)
                {
                    log.WriteLine(err.Message);
                    log.WriteLine(err.StackTrace);
                    log.WriteLine("-------------------------------------");
                    err = err.InnerException;
                }
                log.Flush();
                log.Close();

                //Don't open login if downloading ClickOnce files
                if (!(args.Count() > 1))
                {
                    // Login is created and shown on the application's UI thread, because this code
                    // runs on the worker thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => new Login().Show()));
                }
            }

            // Close must run on the window's UI thread; it is queued after both success and
            // failure.
            this.Dispatcher.BeginInvoke((new Action(Close)));
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Passes the worker's outcome to the caller of ShowDialog.
            DialogResult = _dialogResult;
        }
    }
}
