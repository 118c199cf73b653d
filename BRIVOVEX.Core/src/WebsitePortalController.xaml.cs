/*
 * Hosts a web page in an embedded browser as a portal module. SetModuleKey builds the home URL
 * from a profile property, and the Loaded handler or the welcome command navigate to it, hiding
 * the browser when no URL is set. GetContent detaches the tab content from the grid and makes this
 * control the current view. SetCurrentView swaps in other views through the view port stored by
 * SetPortalViewPort, so that call has to come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Prop;
using System.Reflection;

namespace BRIVOVEX.Core
{
    public partial class WebsitePortalController : UserControl, IPortalController
    {
        private FrameworkElement _header = null;
        private FrameworkElement _tab = null;
        private FrameworkElement _currentView = null;
        private IPortalViewPort _portalViewPort;
        /// <summary>
        /// Stays empty until SetModuleKey finds a URL, and while it is empty the browser is hidden
        /// instead of navigating.
        /// </summary>
        private string _homeLink = "";
        private string _moduleKey = "";

        public WebsitePortalController()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PortalController_Loaded);
        }
        void PortalController_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps this setup to the first load, even if the control is loaded
            // again.
            this.Loaded -= new RoutedEventHandler(PortalController_Loaded);
            
            // Disable script errors from location URL in IE
            FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            // If the private field or its object is missing, the quiet-mode setting is skipped.
            if (fi != null)
            {
                object obj = fi.GetValue(Browser);
                if (obj != null)
                    obj.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, obj, new object[] { true });
            }

            // This runs at load, so SetModuleKey has to be called before loading for the home page
            // to appear.
            if (!string.IsNullOrEmpty(_homeLink))
            {
                Browser.Visibility = Visibility.Visible;
                Browser.Navigate(_homeLink);
            }
            else
                Browser.Visibility = Visibility.Hidden;
        }

        public void SetModuleKey(string moduleKey)
        {
            _moduleKey = moduleKey;
            // Example: a key of "Sales" reads "SBNET_SalesPage_URL", and any {{USERTOKEN}} in it
            // becomes the session token; an empty result leaves the earlier _homeLink unchanged.
            var homeLink = PropCache.GetProfileProperty("SBNET_" + _moduleKey + "Page_URL");
            if (!string.IsNullOrEmpty(homeLink))
                _homeLink = homeLink.Replace("{{USERTOKEN}}", Cache.SessionToken);
        }

        /// <summary>
        /// Ribbon groups for each dashboard; CollapseAllMenuItems hides all of them and
        /// ShowMenuItems reveals one dashboard's set.
        /// </summary>
        private Dictionary<IDashboard, List<RadRibbonGroup>> _menuGroups = new Dictionary<IDashboard, List<RadRibbonGroup>>();

        private void CreatePreloadedControlWindow()
        {
            var window = new PreloadedControls();
            window.Show();
        }

        public FrameworkElement GetHeaderContent()
        {
            return _header;
        }
        public FrameworkElement GetTabContent()
        {
            // The first call takes tabContent out of grd so it can be hosted elsewhere, and later
            // calls return the cached element.
            if (_tab == null)
            {
                _tab = this.tabContent;
                grd.Children.Remove(this.tabContent);
            }
            return _tab;
        }
        public FrameworkElement GetContent()
        {
            // After SetCurrentView has run, this returns the view set there instead of this
            // control.
            if (_currentView == null)
            {
                GetHeaderContent();
                GetTabContent();
                _currentView = this;
            }
            return _currentView;
        }
        public int DisplayOrder
        {
            get { return 0; }
        }
        public void SetPortalViewPort(IPortalViewPort portalViewPort)
        {
            _portalViewPort = portalViewPort;
            _portalViewPort.SetTitle(HeaderTitle.Content.ToString());
        }
        public bool CanBeDisplayed()
        {
            return Roles.HasAccess(new string[] { "Public" });
        }
        public void SetCurrentView(FrameworkElement view, bool callViewInitialize, string title = "", string icon = "")
        {
            // Null or views of any other type are ignored, and the current view and menus stay as
            // they were.
            if (view != null && 
                (view is IDashboard || view is IPortalView || view is IPortalController))
            {
                CollapseAllMenuItems();
                _currentView = view;
                _portalViewPort.ChangeViewContent(this, _currentView);
                // An empty title or icon keeps the view port's current one.
                if (title != "") _portalViewPort.SetTitle(title);
                if (icon != "") _portalViewPort.SetIcon(icon);
            }
        }
        void view_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void CollapseAllMenuItems()
        {
            foreach(var group in _menuGroups.Values)
            {
                foreach (var g in group)
                {
                    // The cast throws if a group's parent is not a RadRibbonTab. A tab named
                    // "Standard" is selected instead of collapsed, so one tab stays visible.
                    RadRibbonTab tab = (RadRibbonTab)g.Parent;
                    g.Visibility = System.Windows.Visibility.Collapsed;
                    if (tab.Name != "Standard")
                        tab.Visibility = System.Windows.Visibility.Collapsed;
                    else
                        tab.IsSelected = true;
                }
            }
        }
        private void ShowMenuItems(IDashboard view)
        {
            if (_menuGroups.ContainsKey(view))
            {
                foreach(var g in _menuGroups[view])
                {
                    g.Visibility = Visibility.Visible;
                    // The group's tab is shown too, undoing CollapseAllMenuItems; a dashboard with
                    // no entry shows nothing.
                    RadRibbonTab tab = (RadRibbonTab)g.Parent;
                    tab.Visibility = Visibility.Visible;
                }
            }
        }

        private void tabContent_Click(object sender, RoutedEventArgs e)
        {
            // Returns to this controller's own page and restores the header title.
            SetCurrentView(this, false, HeaderTitle.Content.ToString());
        }

        public void EnableCommand(string command)
        {
        }

        public void DisableCommand(string command)
        {
        }

        private void cmdShowWelcome_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_homeLink))
            {
                Browser.Visibility = Visibility.Visible;
                Browser.Navigate(_homeLink);
            }
            else
                Browser.Visibility = Visibility.Hidden;
        }
    }
}
