/*
 * Hosts one portal controller's content below a header and serves as both the viewport the
 * controller talks to and a dashboard. A controller arrives through the constructor,
 * SetPortalController or ReInitControls, and the first Loaded event places it in the content panel
 * and reports the client version to the session service. InitMPDashboard applies the user's theme,
 * starts the tick, registers application-wide handlers, wires the controller to this viewport and
 * starts the system message worker. ChangeViewContent swaps the shown element and deactivates and
 * activates views, and Window_Closing defers the close decision to TabbedPortalHelper.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BRIVOVEX.Core.Plugin;
using BRIVOVEX.Core.Plugin.MultiPass;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Styles.Themes;
using BRIVOVEX.Core.SystemMessages;
using BRIVOVEX.Core.Trace;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.Utility;
using Timer = System.Timers.Timer;

namespace BRIVOVEX.Core.Portal
{
    /// <summary>
    /// Interaction logic for TablessPortal.xaml
    /// </summary>
    public partial class TablessPortal : UserControl, IPortalViewPort, IMPDashboard
    {
        /// <summary>
        /// Last content that was an IPortalView; it is deactivated when the next content is shown.
        /// </summary>
        FrameworkElement _previousContent;
        IPortalController _portalController = null;
        List<PortalControllerDisplay> _displayList = new List<PortalControllerDisplay>();

        #region Init

        /// <summary>
        /// Both arguments are ignored, so the control has no controller until SetPortalController
        /// or ReInitControls supplies one.
        /// </summary>
        public TablessPortal(SplashScreen splash, Icon icon)
            : this()
        {
            
        }

        public TablessPortal(IPortalController portalController)
        {
            if (_portalController == null)
                _portalController = portalController;

            // when debugging, record unhandled exceptions
            if (Debugger.IsAttached)
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            InitializeComponent();
            Loaded += new RoutedEventHandler(TablessPortal_Loaded);
        }
        public TablessPortal()
        {
            // when debugging, record unhandled exceptions
            if (Debugger.IsAttached)
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            InitializeComponent();
            Loaded += new RoutedEventHandler(TablessPortal_Loaded);
        }

        public void SetPortalController(IPortalController portalController)
        {
            _portalController = portalController;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            String ExceptionMessage;
            byte[] ExceptionData = null;

            if (e.ExceptionObject is Exception)
            {
                // The format puts the message first, then a blank line, then the stack trace; a
                // thrown object that is not an Exception gets only a text message and no
                // serialized data.
                ExceptionMessage = string.Format("{1}{0}{0}{2}", Environment.NewLine, ((Exception)e.ExceptionObject).Message, StackTraceHelper.GetStackTrace((Exception)e.ExceptionObject));
                ExceptionData = ByteConversions.ConvertObjectToBytes(e.ExceptionObject);
            }
            else
                ExceptionMessage = "Unhandled Exception (Non-Exception Type): " + e.ToString();

            BRIVOVEX.Core.Trace.Trace.Record("UnhandledException", "BRIVOVEX", "TablessPortal::CurrentDomain_UnhandledException", ExceptionMessage, ExceptionData);
        }

        void TablessPortal_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching here means the controller is added and the version reported only on the
            // first Loaded, even if the control is loaded again later.
            this.Loaded -= new RoutedEventHandler(TablessPortal_Loaded);

            if (_portalController != null)
            {
                SetMinSize((FrameworkElement)_portalController);
                // The controller must itself be a FrameworkElement, or the casts throw.
                displayedContent.Children.Add((FrameworkElement)_portalController);
            }

            ISession session = WCF.Create<ISession>();
            session.SetSessionProperty(Cache.SessionToken, "ClientVersion", Cache.DeploymentVersion);
        }

        void TablessPortal_GotFocus(object sender, RoutedEventArgs e)
        {
            GotFocus -= new RoutedEventHandler(TablessPortal_GotFocus);
        }

        private void RegisterClassHandlers()
        {
            // Class handlers apply to every RadRibbonView and TextBox in the application, not just
            // this control; the true argument makes the TextBox handler run even when focus events
            // were already marked handled.
            EventManager.RegisterClassHandler(typeof(Telerik.Windows.Controls.RadRibbonView), FrameworkElement.LoadedEvent, new RoutedEventHandler(RadRibbonViewHelper.RadRibbonView_Loaded));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(CurrentTextBoxHelper.SelectAllText), true);
        }

        public void ReInitControls(IPortalController sender, string title = "", string icon = "")
        {
            // Only the display list is reset; an existing controller is kept and sender is adopted
            // only when none is set yet.
            _displayList = new List<PortalControllerDisplay>();

            if (_portalController == null)
                _portalController = sender;

            InitControls();

            if (_portalController != null)
            {
                ChangeViewContent(_portalController, _portalController.GetContent());
                // Empty strings mean leave the title or icon unchanged.
                if (title != "") SetTitle(title);
                if (icon != "") SetIcon(icon);
            }
        }

        private void InitControls()
        {
            if (_portalController != null)
            {
                // Same module key as the portal's traces; set before the controller is shown.
                _portalController.SetModuleKey("BRIVOVEX");
                // Gives the controller this control as its viewport.
                _portalController.SetPortalViewPort(this);
            }
        }

        #endregion

        #region IMultiPassDashboard/IPortalViewPort-Members

        public void SetIcon(string IconPath)
        {
        }

        public void SetTitle(string Title)
        {
        }

        public void ChangeViewContent(IPortalController portalController, FrameworkElement content)
        {
            // Non-view content does not replace _previousContent, so a later call deactivates the
            // last real view again.
            if (_previousContent is IPortalView)
            {
                ((IPortalView)_previousContent).PortalViewDeactivate();
            }

            if (content is IPortalView)
            {
                _previousContent = content;
            }

            // The header always comes from the stored controller, not from the portalController
            // argument.
            header.Content = _portalController.GetHeaderContent();


            // The panel holds one child at a time, and activation follows the add so the view is
            // already in the tree.
            displayedContent.Children.Clear();
            displayedContent.Children.Add(content);

            if (content is IPortalView)
                ((IPortalView)content).PortalViewActivate();
        }

        private void SetMinSize(FrameworkElement content)
        {
            // NOTE: MinHeight must include header.ActualHeight, which is seperate from the primary content (now _portalController from the primary content's point of view)

            if (!Double.IsInfinity(content.MinWidth) && !Double.IsNaN(content.MinWidth) && content.MinWidth > 0)
                this.MinWidth = content.MinWidth;

            // Only finite positive minimums are copied; for example content MinHeight 400 with a
            // header 30 high gives 400 + 30 + 43 = 473.
            if (!Double.IsInfinity(content.MinHeight) && !Double.IsNaN(content.MinHeight) && content.MinHeight > 0)
                this.MinHeight = content.MinHeight + header.ActualHeight + 43;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The prompt is owned by the tabbed portal window, which may be null; once closing is
            // allowed, trace cleanup runs and errors from stopping the tick thread are ignored.
            if (!TabbedPortalHelper.CheckAndCloseWindows(TabbedPortalHelper.TabbedPortal))
            {
                e.Cancel = true;
            }
            else
            {
                BRIVOVEX.Core.Trace.Trace.Cleanup();
                try
                {
                    Tick.TickThread.Abort();
                    Tick.ClearOldLocks();
                }
                catch { }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void mainCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the content panel exactly the size of the canvas.
            displayedContent.Width = e.NewSize.Width;
            displayedContent.Height = e.NewSize.Height;
        }

        #endregion
        
        #region IMPDashboard Members

        public bool CloseMPDashboard()
        {
            // Always allows the dashboard to close.
            return true;
        }

        public void ActivateMPDashboard(System.Collections.Generic.Dictionary<string, string> properties)
        {

        }

        #endregion

        public void InitMPDashboard()
        {
            IUser userProxy = WCF.Create<IUser>();
            // The skin name is fetched before the try, so a failing user service call stops
            // initialization, while a failing system info trace is ignored.
            string styleName = userProxy.GetSkin(Cache.SessionToken);
            try
            {
                BRIVOVEX.Core.Trace.Trace.Record("Feature", "BRIVOVEX", "System Info - " + Cache.GetActiveUsername(), Utility.SystemInfo.SystemInfoCache.GetExtendedInfo(), null);
            }
            catch { }
            Themes theme;
            // Parsing ignores case, so "office_blue" matches; an unknown or empty name falls back
            // to Office_Blue.
            if (Enum.TryParse(styleName, true, out theme))
                ThemeHelper.ApplyTheme(theme);
            else
                ThemeHelper.ApplyTheme(Themes.Office_Blue);

            Tick.StartTick(this);
            RegisterClassHandlers();
            // Invoke runs InitControls synchronously on this control's dispatcher thread.
            Dispatcher.Invoke(new Action(() => InitControls()));

            // The worker starts unless the setting is exactly "True"; a missing setting also
            // starts it, and the busy check avoids starting a worker that is already running.
            if (ConfigurationManager.AppSettings["SuppressSystemMessages"] != "True")
            {
                if (!SystemMessageBackgroundWorker.Worker.IsBusy)
                    SystemMessageBackgroundWorker.Worker.RunWorkerAsync();
            }
        }
    }
}
