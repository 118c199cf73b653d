/*
 * Hosts a portal home page and swaps the portal's content area between that page and a set of
 * admin dashboards, each created on first use. When the control loads, it builds link tiles from
 * module types that implement IHomeScreenLink, split into titled groups. A toolbar click creates
 * its dashboard once, moves that dashboard's ribbon groups into this control's ribbon through
 * AddMenuItems, and shows it through SetCurrentView. SetCurrentView hides every merged group,
 * reveals only those of the view being shown, and passes the view to the IPortalViewPort.
 * SetPortalViewPort must be called before any view is shown, and the host may detach the ribbon
 * and tab elements through GetHeaderContent and GetTabContent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls.Docking;
using BRIVOVEX.Core.AdhocReport.Admin;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.AdhocReport.Report;
using BRIVOVEX.Core.DataDictionary.Admin;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.CodeGen;
using BRIVOVEX.Core.User.Admin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Scheduling.Admin;
using BRIVOVEX.Core.Queue.Admin;
using System.Windows.Threading;
using System.Reflection;

namespace BRIVOVEX.Core
{
    public partial class PortalController : UserControl, IPortalController
    {
        /// <summary>
        /// Each dashboard field stays null until its button is first clicked, and the same instance
        /// is reused after that, so a dashboard keeps its state between visits. If a constructor
        /// throws, the field stays null and the next click tries again.
        /// </summary>
        private BRIVOVEX.Core.AdhocReport.Admin.Dashboard _adhocDashboard = null;
        private BRIVOVEX.Core.AdhocReport.Report.Dashboard _adhocReportDashboard = null;
        private DashBoardPickers _adhocPickerDashboard = null;
        private DashBoardGrids _adhocGridDashboard = null;
        private BRIVOVEX.Core.DataDictionary.Admin.Dashboard _dicDashboard = null;
        private BRIVOVEX.Core.CodeGen.CodeGen _codeGenDashboard = null;
        private BRIVOVEX.Core.User.Admin.Dashboard _userDashboard = null;
        private SchedulingDashboard _schedulingDashboard = null;
        private QueueAdminDashboard _queueAdminDashboard = null;
        /// <summary>
        /// _header and _tab keep the ribbon and tab elements after they are removed from grd, so
        /// they can be handed to the host.
        /// </summary>
        private FrameworkElement _header = null;
        private FrameworkElement _tab = null;
        /// <summary>
        /// The content most recently passed to the viewport. For a dashboard, this is the object
        /// its GetContent returned, not the dashboard field itself.
        /// </summary>
        private FrameworkElement _currentView = null;
        /// <summary>
        /// The last dashboard content shown. view_Unloaded clears it when that content unloads.
        /// </summary>
        private FrameworkElement _lastDashboard = null;
        private IPortalViewPort _portalViewPort = null;
        /// <summary>
        /// Records which ribbon groups were moved into this ribbon for each dashboard, keyed by the
        /// object passed to AddMenuItems, so they can be collapsed and revealed as views change.
        /// </summary>
        private Dictionary<IDashboard, List<RadRibbonGroup>> _menuGroups = new Dictionary<IDashboard, List<RadRibbonGroup>>();

        public PortalController()
        {
            this.InitializeComponent();
            Loaded += PortalController_Loaded;
        }

        void PortalController_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself. Otherwise, each later Loaded (for example, when the
            // control is added to the viewport again) would append another full set of link
            // sections to LinkItems.
            Loaded -= PortalController_Loaded;

            List<IHomeScreenLink> links = GetDashboardInterfaces();

            // The first ItemsControl holds the links that have no group. Its wrap panel takes its
            // MaxWidth from the ActualWidth of the element named LinkItems, so tiles wrap at the
            // container's width. The binding b is reused for every group's panel.
            ItemsControl lk = new ItemsControl();
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(UniformWrapPanel));
            Binding b = new Binding("ActualWidth");
            b.ElementName = "LinkItems";
            panel.SetValue(UniformWrapPanel.IsAutoUniformProperty, true);
            panel.SetValue(UniformWrapPanel.MaxWidthProperty, b);

            lk.ItemsPanel = new ItemsPanelTemplate(panel);
            // Ungrouped links are sorted by DisplayOrder, and links with the same DisplayOrder are
            // sorted by MenuLabel.
            lk.ItemsSource = links
                        .Where(x => x.GroupName == null)
                        .OrderBy(c => c.DisplayOrder)
                        .ThenBy(c => c.MenuLabel);
            LinkItems.Children.Add(lk);

            int cnt = 0;
            // Links are sorted by GroupDisplayOrder before their names are made distinct, so each
            // group is placed by its lowest-ordered link. For example, links Admin/2, Reports/1
            // and Admin/0 sort to Admin, Reports, Admin, and this gives the headers Admin then
            // Reports.
            foreach (string groupName in links.Where(x => x.GroupName != null)
                        .OrderBy(c => c.GroupDisplayOrder)
                        .Select(y => y.GroupName)
                        .Distinct())
            {
                // cnt counts headers so that only the second and later headers get the 30-unit top
                // margin below.
                cnt++;

                Telerik.Windows.Controls.Label groupNameLabel = new Telerik.Windows.Controls.Label();
                groupNameLabel.Content = groupName;
                groupNameLabel.FontSize = 16;
                groupNameLabel.FontWeight = FontWeights.DemiBold;

                System.Windows.Controls.Border groupNameBorder = new System.Windows.Controls.Border();
                // TryFindResource returns null when the key is missing, and the border then keeps
                // its default style.
                Style brdStyle = (Style)Application.Current.TryFindResource("Skin_BorderStyle");
                groupNameBorder.Style = brdStyle;
                groupNameBorder.CornerRadius = new CornerRadius(0);
                // The border has only a bottom edge, which draws an underline beneath the group
                // title.
                groupNameBorder.BorderThickness = new Thickness(0, 0, 0, 1);
                groupNameBorder.Child = groupNameLabel;

                if (cnt > 1)
                    groupNameBorder.Margin = new Thickness(0, 30, 0, 0);

                LinkItems.Children.Add(groupNameBorder);

                // Each group gets its own panel factory and ItemsControl, both with the same width
                // binding as the ungrouped list.
                panel = new FrameworkElementFactory(typeof(UniformWrapPanel));
                panel.SetValue(UniformWrapPanel.IsAutoUniformProperty, true);
                panel.SetValue(UniformWrapPanel.MaxWidthProperty, b);

                lk = new ItemsControl();
                lk.ItemsPanel = new ItemsPanelTemplate(panel);
                // The query is deferred. It selects only the links of this group and sorts them
                // the same way as the ungrouped list.
                lk.ItemsSource = links
                            .Where(x => x.GroupName == groupName)
                            .OrderBy(c => c.DisplayOrder)
                            .ThenBy(c => c.MenuLabel);
                LinkItems.Children.Add(lk);
            }
        }

        /// <summary>
        /// Opens a PreloadedControls window without blocking; Show returns at once.
        /// </summary>
        private void CreatePreloadedControlWindow()
        {
            PreloadedControls preCon = new PreloadedControls();
            preCon.Show();
        }

        /// <summary>
        /// Takes ribbonView out of grd so the host can place it elsewhere, since a WPF element can
        /// have only one parent at a time.
        /// </summary>
        public FrameworkElement GetHeaderContent()
        {
            _header = ribbonView;
            grd.Children.Remove(ribbonView);

            return _header;
        }

        /// <summary>
        /// Does the same for tabContent: it is taken out of grd and handed to the host.
        /// </summary>
        public FrameworkElement GetTabContent()
        {
            _tab = tabContent;
            grd.Children.Remove(tabContent);

            return _tab;
        }

        public FrameworkElement GetContent()
        {
            // Before any view has been shown, the content defaults to this home page.
            if (_currentView == null) _currentView = this;

            return _currentView;
        }

        public int DisplayOrder
        {
            get { return 0; }
        }

        /// <summary>
        /// The host passes its viewport here, and the title is set at once from HeaderTitle.
        /// HeaderTitle.Content must be non-null, or ToString throws.
        /// </summary>
        public void SetPortalViewPort(IPortalViewPort portalViewPort)
        {
            _portalViewPort = portalViewPort;

            _portalViewPort.SetTitle(this.HeaderTitle.Content.ToString());
        }

        /// <summary>
        /// Visibility depends on a single role check through Roles.HasAccess.
        /// </summary>
        public bool CanBeDisplayed()
        {
            return Roles.HasAccess(new string[] { "ModuleDG35Access" });
        }

        public void EnableCommand(string command)
        {
            this.AdjustCommand(command, true);
        }

        public void DisableCommand(string command)
        {
            this.AdjustCommand(command, false);
        }

        private void AdjustCommand(string command, bool isEnabled)
        {
            // The matching button is enabled or disabled; "All" stands for all seven. Any other
            // command name throws NotImplementedException.
            switch (command)
            {
                case "New":
                    cmdNew.IsEnabled = isEnabled;
                    break;
                case "Open":
                    cmdOpen.IsEnabled = isEnabled;
                    break;
                case "Print":
                    cmdPrint.IsEnabled = isEnabled;
                    break;
                case "Copy":
                    cmdCopy.IsEnabled = isEnabled;
                    break;
                case "Merge":
                    cmdMerge.IsEnabled = isEnabled;
                    break;
                case "Delete":
                    cmdDelete.IsEnabled = isEnabled;
                    break;
                case "Unlock":
                    cmdUnlock.IsEnabled = isEnabled;
                    break;
                case "All":
                    cmdNew.IsEnabled = cmdOpen.IsEnabled = cmdPrint.IsEnabled = cmdCopy.IsEnabled = isEnabled;
                    cmdMerge.IsEnabled = cmdDelete.IsEnabled = cmdUnlock.IsEnabled = isEnabled;
                    break;
                default:
                    throw new NotImplementedException(command);
            }
        }

        /// <summary>
        /// Shows the current view again, not the home page, without initializing it again and
        /// without changing the title.
        /// </summary>
        private void HomeMenuItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_currentView == null) _currentView = this;
            SetCurrentView(_currentView, false);
        }

        /// <summary>
        /// Returns to the home page and restores its title from HeaderTitle, because SetCurrentView
        /// changes the title only when it is given one.
        /// </summary>
        private void cmdShowWelcome_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentView(this, false, HeaderTitle.Content.ToString());
        }

        /// <summary>
        /// Shows the wait cursor while working. The first click builds the dashboard, merges its
        /// ribbon groups and shows it with initialization. Later clicks show the same instance
        /// without initialization. The finally block resets the cursor even if construction throws.
        /// </summary>
        private void cmdUsers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_userDashboard == null)
                {
                    _userDashboard = new BRIVOVEX.Core.User.Admin.Dashboard();
                    AddMenuItems(_userDashboard);
                    SetCurrentView(_userDashboard, true);
                }
                else
                {
                    SetCurrentView(_userDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// CodeGen is never passed to AddMenuItems, so it adds no ribbon groups. While it is shown,
        /// every merged group is collapsed.
        /// </summary>
        private void cmdCodeGen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_codeGenDashboard == null)
                {
                    _codeGenDashboard = new BRIVOVEX.Core.CodeGen.CodeGen();
                    SetCurrentView(_codeGenDashboard, true);
                }
                else
                {
                    SetCurrentView(_codeGenDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Follows the same pattern as cmdUsers_Click for the data dictionary dashboard.
        /// </summary>
        private void cmdDictionary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_dicDashboard == null)
                {
                    _dicDashboard = new BRIVOVEX.Core.DataDictionary.Admin.Dashboard();
                    AddMenuItems(_dicDashboard);
                    SetCurrentView(_dicDashboard, true);
                }
                else
                {
                    SetCurrentView(_dicDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Follows the same pattern for the report dashboard.
        /// </summary>
        private void cmdReports_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_adhocReportDashboard == null)
                {
                    _adhocReportDashboard = new BRIVOVEX.Core.AdhocReport.Report.Dashboard();
                    AddMenuItems(_adhocReportDashboard);
                    SetCurrentView(_adhocReportDashboard, true);
                }
                else
                {
                    SetCurrentView(_adhocReportDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Asks Modules for the types that support IHomeScreenLink. A type is instantiated only if
        /// it has a constructor that accepts this controller as its single argument, and this
        /// controller is passed in. Types without such a constructor are skipped without error.
        /// </summary>
        private List<IHomeScreenLink> GetDashboardInterfaces()
        {
            Type[] dashboardInterfaceControllerTypes = Modules.GetModulesSupporting(new Type[] { typeof(IHomeScreenLink) });
            List<IHomeScreenLink> dashboardInterfaceControllers = new List<IHomeScreenLink>();
            foreach (Type dbInterfaceType in dashboardInterfaceControllerTypes)
            {
                Type[] paramTypes = new[] { this.GetType() };
                if (dbInterfaceType.GetConstructor(paramTypes) != null)
                {
                    IHomeScreenLink dbInterfaceController = (IHomeScreenLink)Activator.CreateInstance(dbInterfaceType, new object[] { this });
                    // Links whose IsDisplayed is false are dropped. If none remain, the home page
                    // shows one empty ItemsControl and no group headers.
                    if (dbInterfaceController.IsDisplayed)
                        dashboardInterfaceControllers.Add(dbInterfaceController);
                }
            }

            return dashboardInterfaceControllers;
        }

        public void SetCurrentView(FrameworkElement view, bool callViewInitialize, string title = "", string icon = "")
        {
            // A view that implements none of IDashboard, IPortalView or IPortalController is
            // ignored. In that case the menus, commands, content and title all stay as they were.
            if (view == null || (!(view is IDashboard) && !(view is IPortalView) && !(view is IPortalController)))
                return;

            // Collapsing comes first, so the previous dashboard's groups are hidden even when the
            // new view is not a dashboard.
            CollapseAllMenuItems();

            if (view is IDashboard)
            {
                // The content returned by GetContent is cast to IDashboard for menus and hotkeys,
                // so it must implement IDashboard. Its groups appear only if it is the same object
                // that was registered with AddMenuItems.
                _lastDashboard = _currentView = ((IDashboard)view).GetContent();
                // Removing the handler before adding it keeps exactly one Unloaded handler, no
                // matter how often the dashboard is shown again.
                _lastDashboard.Unloaded -= view_Unloaded;
                _lastDashboard.Unloaded += view_Unloaded;
                ShowMenuItems((IDashboard)_lastDashboard);
                ((IDashboard)_lastDashboard).BindHotkeys((FrameworkElement)this._portalViewPort);
            }
            else
                _currentView = view;

            // The view is initialized only when the click handlers show it for the first time. For
            // dashboards, the check is made on the content, not on the dashboard object.
            if (_currentView is IPortalView && callViewInitialize)
                ((IPortalView)_currentView).PortalViewInitialize(this);

            // _portalViewPort is used without a check, so SetPortalViewPort must run before any
            // view is shown. The commands are disabled first; an IPortalView shown enables its own.
            DisableCommand("All");
            _portalViewPort.ChangeViewContent(this, _currentView);
            // An empty title or icon leaves the viewport's current one. The click handlers pass
            // neither, so a dashboard inherits whatever title was on screen before it.
            if (title != "")
                _portalViewPort.SetTitle(title);

            if (icon != "")
                _portalViewPort.SetIcon(icon);
        }

        void view_Unloaded(object sender, RoutedEventArgs e)
        {
            // The unloaded dashboard's hotkeys are unbound once; SetCurrentView binds them and
            // hooks this handler again when it is shown again.
            ((FrameworkElement)sender).Unloaded -= view_Unloaded;
            ((IDashboard)sender).UnbindHotkeys();
            // _lastDashboard is cleared only if it is the content that unloaded. If another
            // dashboard has been shown since, that reference is kept.
            if (_lastDashboard == sender)
                _lastDashboard = null;
        }

        /// <summary>
        /// The dashboard's header content must be a RadRibbonView, and each tab's Header must be a
        /// string. A tab is matched by comparing this ribbon's tab Name with the incoming Header
        /// text, and a new tab is created if there is no match.
        /// </summary>
        public void AddMenuItems(IDashboard view)
        {
            foreach (RadRibbonTab newTab in ((RadRibbonView)view.GetHeaderContent()).Items)
            {
                RadRibbonTab matchingTab = null;
                foreach (RadRibbonTab currentTab in ribbonView.Items)
                    if (currentTab.Name == (string)newTab.Header)
                    {
                        matchingTab = currentTab;
                        break;
                    }

                // Creates the dashboard's group list the first time any of its tabs is processed.
                // A dashboard with no tabs gets no entry.
                if (!_menuGroups.ContainsKey(view))
                    _menuGroups[view] = new List<RadRibbonGroup>();

                if (matchingTab == null)
                {
                    matchingTab = new RadRibbonTab();
                    matchingTab.Name = (string)newTab.Header;
                    matchingTab.Header = newTab.Header;
                    ribbonView.Items.Add(matchingTab);
                }

                // Groups are taken from index 0 one at a time because a group can have only one
                // parent. Moving a group empties the source tab, which also means a second call
                // for the same dashboard adds nothing.
                while (newTab.Items.Count > 0)
                {
                    RadRibbonGroup rbn = (RadRibbonGroup)newTab.Items[0];
                    newTab.Items.Remove(rbn);
                    matchingTab.Items.Add(rbn);
                    _menuGroups[view].Add(rbn);
                }
            }
        }

        /// <summary>
        /// Collapses every merged group and its tab. The tab named "Standard" stays visible and is
        /// selected instead, so the ribbon falls back to it. Each group is expected to still sit
        /// inside a RadRibbonTab.
        /// </summary>
        private void CollapseAllMenuItems()
        {
            foreach (List<RadRibbonGroup> buttonGroup in _menuGroups.Values)
                foreach (RadRibbonGroup item in buttonGroup)
                {
                    RadRibbonTab parent = (RadRibbonTab)item.Parent;

                    item.Visibility = System.Windows.Visibility.Collapsed;
                    if (parent.Name != "Standard")
                        parent.Visibility = System.Windows.Visibility.Collapsed;
                    else
                        parent.IsSelected = true;
                }
        }

        /// <summary>
        /// Reveals the view's groups together with their tabs. Other dashboards' groups in the same
        /// tab remain collapsed.
        /// </summary>
        private void ShowMenuItems(IDashboard view)
        {
            if (_menuGroups.ContainsKey(view))
            {
                foreach (RadRibbonGroup item in _menuGroups[view])
                {
                    item.Visibility = System.Windows.Visibility.Visible;
                    ((RadRibbonTab)item.Parent).Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows the home page without resetting the title, unlike cmdShowWelcome_Click.
        /// </summary>
        private void cmdHomeDashboard_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentView(this, false);
        }

        /// <summary>
        /// Follows the same create-once, merge and show pattern for the scheduling dashboard.
        /// </summary>
        private void cmdScheduling_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_schedulingDashboard == null)
                {
                    _schedulingDashboard = new SchedulingDashboard();
                    AddMenuItems(_schedulingDashboard);
                    SetCurrentView(_schedulingDashboard, true);
                }
                else
                {
                    SetCurrentView(_schedulingDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Follows the same pattern for the queue administration dashboard.
        /// </summary>
        private void cmdQueueAdmin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_queueAdminDashboard == null)
                {
                    _queueAdminDashboard = new QueueAdminDashboard();
                    AddMenuItems(_queueAdminDashboard);
                    SetCurrentView(_queueAdminDashboard, true);
                }
                else
                {
                    SetCurrentView(_queueAdminDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void InitFileMenu()
        {
        }

        /// <summary>
        /// Follows the same pattern for the ad hoc report administration dashboard.
        /// </summary>
        private void cmdViewAdmin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_adhocDashboard == null)
                {
                    _adhocDashboard = new BRIVOVEX.Core.AdhocReport.Admin.Dashboard();
                    AddMenuItems(_adhocDashboard);
                    SetCurrentView(_adhocDashboard, true);
                }
                else
                {
                    SetCurrentView(_adhocDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Follows the same pattern for the pickers dashboard.
        /// </summary>
        private void cmdPickers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_adhocPickerDashboard == null)
                {
                    _adhocPickerDashboard = new DashBoardPickers();
                    AddMenuItems(_adhocPickerDashboard);
                    SetCurrentView(_adhocPickerDashboard, true);
                }
                else
                {
                    SetCurrentView(_adhocPickerDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Follows the same pattern for the grids dashboard.
        /// </summary>
        private void cmdGrids_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_adhocGridDashboard == null)
                {
                    _adhocGridDashboard = new DashBoardGrids();
                    AddMenuItems(_adhocGridDashboard);
                    SetCurrentView(_adhocGridDashboard, true);
                }
                else
                {
                    SetCurrentView(_adhocGridDashboard, false);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// The command buttons are enabled only by the IPortalView shown (PortalViewActivate), so
        /// the current view implements IPortalView when one is clicked.
        /// </summary>
        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            ((IPortalView)_currentView).ExecutePortalCommand("New");
        }

        /// <summary>
        /// Like cmdNew_Click, each handler below passes its button's command name to the current
        /// view. These names are the ones AdjustCommand accepts.
        /// </summary>
        private void cmdPrint_Click(object sender, RoutedEventArgs e)
        {
            ((IPortalView)_currentView).ExecutePortalCommand("Print");
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            ((IPortalView)_currentView).ExecutePortalCommand("Open");
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            ((IPortalView)_currentView).ExecutePortalCommand("Delete");
        }

        private void cmdCopy_Click(object sender, RoutedEventArgs e)
        {
            ((IPortalView)_currentView).ExecutePortalCommand("Copy");
        }

        private void cmdMerge_Click(object sender, RoutedEventArgs e)
        {
            ((IPortalView)_currentView).ExecutePortalCommand("Merge");
        }

        private void cmdUnlock_Click(object sender, RoutedEventArgs e)
        {
            ((IPortalView)_currentView).ExecutePortalCommand("Unlock");
        }

        private void cmdReports_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Clicking the detached tab content returns to the home page and restores its title.
        /// </summary>
        private void tabContent_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentView(this, false, HeaderTitle.Content.ToString());
        }

        /// <summary>
        /// Opens ProfileTree as a modal dialog, so ShowDialog blocks until the dialog is closed.
        /// </summary>
        private void cmdTreeTest_Click(object sender, RoutedEventArgs e)
        {
            BRIVOVEX.Core.Test.ProfileTree tree = new BRIVOVEX.Core.Test.ProfileTree();

            tree.ShowDialog();
        }

        public void SetModuleKey(string moduleKey)
        {
            
        }
    }
}
