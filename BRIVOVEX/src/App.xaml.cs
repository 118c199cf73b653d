/*
 * Copies the command-line values into Cache and signs in through LoginHelper, ending at once if
 * there are no login arguments or no session token. Otherwise it stores the login's database,
 * version and build names, shows a splash, opens the maximized portal window and closes the
 * splash. OnExit repeats the sign-in test, so LoginHelper.OnExit runs only for a session that
 * started.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using BRIVOVEX.Core.Login;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX
{
    /// <summary>
    /// The main program's start: sign in through LoginHelper (the LaunchPad's token, or the login
    /// dialog), bring the values the LaunchPad passes into Cache, then show the portals.
    /// </summary>
    public partial class App : Application
    {
        private readonly LoginHelper _loginHelper = new LoginHelper();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var arguments = new CLIParser(Environment.GetCommandLineArgs());
            // Missing arguments become defaults, Brand.dll or an empty string, so no null reaches
            // Cache; the ReleaseKey argument is stored under ReleaseName.
            Cache.SetValue("BrandingFileName", arguments["BrandingFileName"] ?? "Brand.dll");
            Cache.SetValue("ReleaseName", arguments["ReleaseKey"] ?? "");
            Cache.ProxyServer = arguments["proxyserver"] ?? "";
            Cache.ProxyAuthType = arguments["proxyauthtype"] ?? "";
            Cache.ProxyAuthUser = arguments["proxyauthuser"] ?? "";
            Cache.ProxyAuthPassword = arguments["proxyauthpassword"] ?? "";
            // Only the exact value 1 switches the whole process to software rendering, and this
            // happens before any window is shown.
            if (arguments["ForceSoftwareRendering"] == "1")
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;

            _loginHelper.OnStartup(this, e);
            var login = LoginHelper.CommandLineArguments;
            if (login == null || string.IsNullOrEmpty(Cache.SessionToken))
            {
                Shutdown();
                return;
            }
            Cache.SetValue("DBName", login.DBName ?? "");
            Cache.SetValue("DeploymentVersion", login.DeploymentVersion ?? "");
            Cache.SetValue("BuildDefinitionName", login.BuildDefinitionName ?? "");

            _loginHelper.ShowSplash();
            var portal = new TabbedPortal();
            MainWindow = new Window
            {
                Content = portal,
                Icon = LoginHelper.WindowIcon,
                WindowState = WindowState.Maximized
            };
            MainWindow.SetResourceReference(Window.TitleProperty, "PortalWindowTitle");
            // The window stays open whenever CloseMPDashboard returns false.
            MainWindow.Closing += (sender, args) => args.Cancel = !portal.CloseMPDashboard();
            // The process ends when the portal window closes, even if other windows are still
            // open.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            portal.InitMPDashboard();
            MainWindow.Show();
            _loginHelper.CloseSplash(TimeSpan.FromMilliseconds(300));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (LoginHelper.CommandLineArguments != null && !string.IsNullOrEmpty(Cache.SessionToken))
                _loginHelper.OnExit();
            base.OnExit(e);
        }
    }
}
