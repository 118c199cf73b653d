/*
 * Runs application startup and shutdown around a session token. OnStartup hooks both
 * unhandled-exception events, composes MEF parts from the working directory and parses the command
 * line into CommandLineArguments. It then loops until a token exists, falling back to the Login
 * dialog after any failure, and finally publishes the endpoint and token to Cache. OnExit logs
 * that token out. Lazily cached statics give the branding assembly, its icon and the splash
 * screen. Both exception handlers show an ErrorDetails window, but if the error mentions a token
 * and the session no longer ticks, they notify the user, try to start a launcher and end the
 * process.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Login
{
    public class LoginHelper
    {
        static string _baseDir;
        static SplashScreen _splash;
        public static Assembly _brandingAssembly;

        public static CmdLineArgs CommandLineArguments { get; set; }



        /// <summary>
        /// Get the executing directory, housing all other components.
        /// </summary>
        public static string BaseDir
        {
            get
            {
                // Computed once and cached. A trailing separator is added so callers can append a
                // file name: an assembly at …\bin\app.dll gives …\bin\.
                if (string.IsNullOrEmpty(_baseDir))
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    string codeBase = assembly.Location;
                    _baseDir = Path.GetDirectoryName(codeBase) + Path.DirectorySeparatorChar;
                }
                return _baseDir;
            }
        }

        public static string _brandingDLL;

        public static AggregateCatalog _catalog;
        public static CompositionContainer _container;

        /// <summary>
        /// Handles Login
        /// </summary>
        /// <param name="app"></param>
        /// <param name="e"></param>
        public void OnStartup(Application app, StartupEventArgs e)
        {

            //Wire up UNHANDLED exceptions
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // The dispatcher handler records its exception so the AppDomain handler can skip the
            // same object if it reaches that handler too.
            app.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            _catalog = new AggregateCatalog();

            //Adds all the parts found in the application directory
            _catalog.Catalogs.Add(new DirectoryCatalog(@".\"));


            //Create the composition container
            _container = new CompositionContainer(_catalog);

            // Compose the parts
            try
            {
                // If composition fails, the error is shown and startup returns before the command
                // line is parsed, leaving CommandLineArguments unset.
                _container.ComposeParts();
            }
            catch (CompositionException compositionException)
            {
                MessageBox.Show(compositionException.ToString());
                return;
            }



            var parser = new CLIParser(Environment.GetCommandLineArgs());

            //Get command line 

            CommandLineArguments = new CmdLineArgs();
            CommandLineArguments.Token = parser["token"];
            CommandLineArguments.Username = parser["username"];
            CommandLineArguments.Password = parser["password"];
            // The endpoint falls back to LaunchPadBaseURI when baseuri yields null.
            CommandLineArguments.BaseURI = parser["baseuri"] ?? parser["LaunchPadBaseURI"];
            // Debug is on only for the exact value "1".
            CommandLineArguments.Debug = parser["debug"] == "1" ? true : false;
            CommandLineArguments.DBName = parser["dbname"];
            CommandLineArguments.DeploymentVersion = parser["deploymentversion"];
            CommandLineArguments.BuildDefinitionName = parser["builddefinitionname"];
            CommandLineArguments.RelativeURI = parser["relativeuri"];

            // Each failure below sets Debug, so the next pass opens the dialog. Example: a full
            // set of credentials whose Login call throws shows the error, sets Debug, and the
            // second pass shows the Login window.
            while (string.IsNullOrEmpty(CommandLineArguments.Token)) // Loop until valid token. If invalid, will set debug to true
            {
                if (CommandLineArguments.Debug || string.IsNullOrEmpty(CommandLineArguments.Username) || string.IsNullOrEmpty(CommandLineArguments.BaseURI) || string.IsNullOrEmpty(CommandLineArguments.Password))
                {
                    Login login = new Login();
                    bool? result = login.ShowDialog();

                    // A null or false dialog result shuts the application down and stops startup.
                    if (!result.HasValue || !result.Value) // If they cancel, kill app
                    {
                        app.Shutdown();
                        return;
                    }
                    // The dialog returns true only after it has put a token on
                    // CommandLineArguments, so the loop can end.
                    break; // If they didn't cancel, login was valid.
                }

                Cache.WCFRoot = CommandLineArguments.BaseURI;

                ISession session;
                string strtoken;

                try
                {
                    session = WCF.Create<ISession>();
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error creating session API: " + exc.Message);
                    CommandLineArguments.Debug = true;
                    continue;
                }

                try
                {
                    strtoken = session.Login(CommandLineArguments.Username, CommandLineArguments.Password);
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error logging in: " + exc.Message);
                    CommandLineArguments.Debug = true;
                    continue;
                }

                // Here the token must be exactly 45 characters long.
                if (string.IsNullOrEmpty(strtoken) || strtoken.Length != 45)
                {
                    MessageBox.Show(string.Format("Invalid username and/or password. {0}", strtoken));
                    CommandLineArguments.Debug = true;
                    continue;
                }
                CommandLineArguments.Token = strtoken;
            }

            // Runs for a token from the command line, from the dialog or from the loop alike.
            Cache.WCFRoot = CommandLineArguments.BaseURI;
            Cache.SessionToken = CommandLineArguments.Token;

        }

        /// <summary>
        /// Logout
        /// </summary>
        public void OnExit()
        {
            // Uses a new proxy built from the cached endpoint and logs out the startup token.
            ISession session = WCF.Create<ISession>();
            session.Logout(CommandLineArguments.Token);
        }

        public static string BrandingDLL
        {
            get
            {
                if (_brandingDLL == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    string codeBase = assembly.Location;
                    // Resolved once next to the executing assembly, using the file name held in
                    // Cache under BrandingFileName; later changes to that cache value are not
                    // picked up.
                    _brandingDLL = Path.GetDirectoryName(codeBase) + Path.DirectorySeparatorChar + Cache.GetValue("BrandingFileName");
                }
                return _brandingDLL;
            }
        }

        public static Assembly BrandingAssembly
        {
            get
            {
                // Loaded at most once, and any load failure propagates to the caller.
                if (_brandingAssembly == null)
                    _brandingAssembly = Assembly.LoadFrom(BrandingDLL);
                return _brandingAssembly;
            }
        }

        static BitmapImage _icon = null;
        public static BitmapImage WindowIcon
        {
            get
            {
                if (_icon == null)
                {
                    // The icon is decoded once from the branding assembly's embedded resource and
                    // then reused by every window that asks for it.
                    Stream imageStream = BrandingAssembly.GetManifestResourceStream("Brand.Resources.Icon.ico");
                    _icon = new BitmapImage();
                    _icon.BeginInit();
                    _icon.StreamSource = imageStream;
                    _icon.EndInit();
                }
                return _icon;
            }
        }

        /// <summary>
        /// Shows the splash
        /// </summary>
        public void ShowSplash()
        {
            _splash = new SplashScreen(BrandingAssembly, "Resources\\Splash.png");

            // Passing false keeps the splash from closing by itself, so CloseSplash must be
            // called; CloseSplash does nothing if no splash was shown.
            _splash.Show(false);
        }

        /// <summary>
        /// Close the splash
        /// </summary>
        /// <param name="timespan"></param>
        public void CloseSplash(TimeSpan timespan)
        {
            if (_splash != null)
                _splash.Close(timespan);
        }


        #region ExceptionHandling

        Exception _lastException = null;

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Skips an exception object the dispatcher handler has already reported.
            if (_lastException == e.ExceptionObject)
                return;

            ErrorDetails errorWindow = new ErrorDetails();
            errorWindow.WindowTitle = Application.Current.Resources["PortalWindowTitle"].ToString().Trim();

            string errMessage;

            if (e.ExceptionObject is Exception)
            {
                errMessage = StackTraceHelper.GetStackTrace((Exception)e.ExceptionObject, true);
                errorWindow.ErrorTitle = ((Exception)e.ExceptionObject).Message;
            }
            else
                errMessage = "Unhandled Exception (Non-Exception Type): " + e.ToString();

            errorWindow.ErrorData = Application.Current.Resources["PortalWindowTitle"].ToString().Trim() + Environment.NewLine + Environment.NewLine + errMessage;
            // Unlike the dispatcher handler, this window offers no continue option.
            errorWindow.EnableContinue = false;

            // The error title and the stack text are searched for "token" without regard to case.
            // Any failure in the session check is swallowed, and the error window is shown
            // instead.
            if ((errorWindow.ErrorTitle.ToLower().Contains("token")) || (errMessage.ToLower().Contains("token")))
            {
                try
                {
                    ISession session = WCF.Create<ISession>();

                    if (!session.Tick(Cache.SessionToken))
                    {
                        MsgBox.Show("Your session has been terminated. This could be due to a connection issue. Please try logging back in.", "Session Terminated", 30, "Dialog will close in");

                        if (!Debugger.IsAttached)
                        {
                            try
                            {
                                // Builds BaseDirectory followed by ..\..\ and the launcher file
                                // name, pointing two directories up. The launch is skipped under a
                                // debugger, and failures are ignored.
                                string path = String.Format(@"{0}..{1}..{1}{2}", AppDomain.CurrentDomain.BaseDirectory, Path.DirectorySeparatorChar, @"SBNet.launchpad.exe");
                                Process.Start(path);
                            }
                            catch
                            {
                            }

                        }

                        Application.Current.Shutdown();
                        // Kill follows Shutdown so the process ends at once instead of waiting for
                        // shutdown to finish.
                        Process.GetCurrentProcess().Kill();
                    }
                }
                catch
                {
                }
            }

            try
            {
                var result = errorWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                // If the window cannot be shown, the error is sent through EmailError instead,
                // with the display failure added to the title.
                errorWindow.ErrorTitle += " Exception (UE) showing error dialog: " + ex.Message;
                errorWindow.EmailError(false);
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Recorded before anything else so the AppDomain handler can recognise this exception.
            _lastException = e.Exception;
            ErrorDetails errorWindow = new ErrorDetails();
            errorWindow.WindowTitle = Application.Current.Resources["PortalWindowTitle"].ToString().Trim();
            errorWindow.ErrorData = Application.Current.Resources["PortalWindowTitle"].ToString().Trim() + Environment.NewLine + Environment.NewLine + StackTraceHelper.GetStackTrace(e.Exception, true);
            errorWindow.EnableContinue = true;
            errorWindow.ErrorTitle = e.Exception.Message;


            if (e.Exception.Message.ToLower().Contains("token"))
            {
                try
                {
                    ISession session = WCF.Create<ISession>();

                    if (!session.Tick(Cache.SessionToken))
                    {
                        MsgBox.Show("Your session has been terminated. This could be due to a connection issue. Please try logging back in.", "Session Terminated", 30, "Dialog will close in");

                        if (!Debugger.IsAttached)
                        {
                            try
                            {
                                string path = String.Format(@"{0}..{1}..{1}{2}", AppDomain.CurrentDomain.BaseDirectory, Path.DirectorySeparatorChar, @"SBNet.launchpad.exe");
                                Process.Start(path);
                            }
                            catch
                            {
                            }

                        }

                        Application.Current.Shutdown();
                        Process.GetCurrentProcess().Kill();
                    }
                }
                catch
                {
                }
            }

            try
            {
                var result = errorWindow.ShowDialog();

                // The exception counts as handled only if the dialog returns true. Otherwise WPF
                // lets it continue as unhandled, and the AppDomain handler then skips it through
                // _lastException.
                if (result.HasValue && result.Value)
                    e.Handled = true;
                else
                    e.Handled = false;

            }
            catch (Exception ex)
            {
                errorWindow.ErrorTitle += " Exception (DUE) showing error dialog: " + ex.Message;
                errorWindow.EmailError(false);
                // A failed error dialog leaves the exception unhandled.
                e.Handled = false;
            }
        }

        #endregion
    }
}
