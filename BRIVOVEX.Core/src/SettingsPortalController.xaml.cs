/*
 * Shows a page of home-screen links built on first load from module types that support
 * IHomeScreenLink, have a constructor taking this controller and report IsDisplayed, and hands its
 * ribbon, tab and content to an IPortalViewPort that hosts it. Dashboards merge their ribbon
 * groups into this ribbon through AddMenuItems, which records each group under its dashboard.
 * SetCurrentView collapses the recorded groups, shows the current dashboard's groups, binds its
 * hotkeys and pushes the view to the viewport. SetPortalViewPort must be called before any view
 * switch, since SetCurrentView and ReinitPortals use the viewport without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace BRIVOVEX.Core
{
	/// <summary>
	/// Interaction logic for SettingsPortalController.xaml
	/// </summary>
	public partial class SettingsPortalController : UserControl, IPortalController
	{
		private IPortalViewPort _portalViewPort = null;
		private FrameworkElement _header = null;
		private FrameworkElement _tab = null;
		private FrameworkElement _currentView = null;
		private FrameworkElement _lastDashboard = null;
		/// <summary>
		/// Ribbon groups moved in from each dashboard, keyed by that dashboard, so they can be
		/// collapsed and shown again per view.
		/// </summary>
		private Dictionary<IDashboard, List<RadRibbonGroup>> _menuGroups = new Dictionary<IDashboard,List<RadRibbonGroup>>();

		public SettingsPortalController()
		{
			InitializeComponent();
			Loaded += SettingsPortalController_Loaded;
		}

		void SettingsPortalController_Loaded(object sender, RoutedEventArgs e)
		{
			// Detaching first builds the link page only once, even if the control is loaded again.
			Loaded -= SettingsPortalController_Loaded;
			List<IHomeScreenLink> dashboards = GetDashboardInterfaces();

			ItemsControl ichk = new ItemsControl();
			FrameworkElementFactory wrapPanel = new FrameworkElementFactory(typeof(UniformWrapPanel));
			wrapPanel.SetValue(UniformWrapPanel.IsAutoUniformProperty, true);
			ichk.ItemsPanel = new ItemsPanelTemplate(wrapPanel);
			// Links without a group come first in one uniform wrap panel, sorted by DisplayOrder
			// and then MenuLabel.
			ichk.ItemsSource = dashboards.Where(x => x.GroupName == null).OrderBy(c => c.DisplayOrder).ThenBy(c => c.MenuLabel);
			LinkItems.Children.Add(ichk);

			int index = 0;
			// Each distinct group name, taken in GroupDisplayOrder, gets a bordered heading
			// followed by its own wrap panel of links sorted as above.
			foreach (string groupName in dashboards.Where(x => x.GroupName != null).OrderBy(c => c.GroupDisplayOrder).Select(y => y.GroupName).Distinct())
			{
				index++;
				Telerik.Windows.Controls.Label label = new Telerik.Windows.Controls.Label();
				label.Content = groupName;
				label.FontSize = 16;
				label.FontWeight = FontWeights.DemiBold;
				Border bd = new Border();
				bd.SetResourceReference(FrameworkElement.StyleProperty, "Skin_BorderStyle");
				bd.CornerRadius = new CornerRadius(0.0);
				bd.BorderThickness = new Thickness(0, 0, 0, 1);
				bd.Child = label;
				// Each heading after the first gets 30 units of top spacing to separate the
				// groups.
				if (index > 1) bd.Margin = new Thickness(0, 30, 0, 0);
				LinkItems.Children.Add(bd);				

				wrapPanel = new FrameworkElementFactory(typeof(UniformWrapPanel));
				wrapPanel.SetValue(UniformWrapPanel.IsAutoUniformProperty, true);
				ichk = new ItemsControl();
				ichk.ItemsPanel = new ItemsPanelTemplate(wrapPanel);
				ichk.ItemsSource = dashboards.Where(x => x.GroupName == groupName).OrderBy(c => c.DisplayOrder).ThenBy(c => c.MenuLabel);					
				LinkItems.Children.Add(ichk);
			}
		}

		public FrameworkElement GetHeaderContent()
		{
			// Removes the ribbon from this control's grid so the viewport can parent it elsewhere,
			// since a WPF element can have only one logical parent.
			_header = ribbonView;
			grd.Children.Remove(ribbonView);
			return _header;
		}

		public FrameworkElement GetTabContent()
		{
			_tab = tabContent;
			grd.Children.Remove(tabContent);
			return _tab;
		}

		public FrameworkElement GetContent()
		{
			// Falls back to this control as its own view until SetCurrentView picks another.
			if (_currentView == null) _currentView = this;
			return _currentView;
		}

		public int DisplayOrder
		{
			get { return 0; }
		}

		public void SetPortalViewPort(IPortalViewPort portalViewPort)
		{
			_portalViewPort = portalViewPort;
		}

		public void EnableCommand(string command)
		{
			// Do nothing
		}

		public void DisableCommand(string command)
		{
			// Do nothing
		}

		public bool CanBeDisplayed()
		{
			return true;
		}

		private List<IHomeScreenLink> GetDashboardInterfaces()
		{
			Type[] dashboardTypes = Modules.GetModulesSupporting(typeof(IHomeScreenLink));
			List<IHomeScreenLink> modules = new List<IHomeScreenLink>();
			foreach (Type type in dashboardTypes)
			{
				Type[] param = { this.GetType() };
				// Only types with a public constructor taking this controller are instantiated;
				// other types are skipped, as are instances whose IsDisplayed is false.
				if (type.GetConstructor(param) != null)
				{
					IHomeScreenLink instance = (IHomeScreenLink)Activator.CreateInstance(type, new object[] { this });
					if (instance.IsDisplayed)
					{
						modules.Add(instance);
					}
				}
			}
			return modules;
		}

		public void SetCurrentView(FrameworkElement view, bool callViewInitialize, string title = "", string icon = "")
		{
			// Views implementing none of IDashboard, IPortalView or IPortalController are ignored,
			// leaving the current view unchanged.
			if (view == null || !(view is IDashboard) && !(view is IPortalView) && !(view is IPortalController)) return;
			
			// All recorded ribbon groups are hidden before the new view's groups are shown, so
			// only one dashboard's commands stay visible.
			CollapseAllMenuItems();

			if (view is IDashboard)
			{
				// A dashboard is replaced by its content element, which is cast back to IDashboard
				// below, so that content must itself implement IDashboard and be the key under
				// which AddMenuItems recorded its groups for them to reappear.
				_lastDashboard = _currentView = ((IDashboard)view).GetContent();
				// Removing before adding keeps a single Unloaded subscription when the same
				// dashboard is shown repeatedly.
				_lastDashboard.Unloaded -= view_Unloaded;
				_lastDashboard.Unloaded += view_Unloaded;
				ShowMenuItems((IDashboard)_lastDashboard);
				((IDashboard)_lastDashboard).BindHotkeys((FrameworkElement)_portalViewPort);				
			}
			else _currentView = view;
			// PortalViewInitialize runs only when the caller asks for it and the view implements
			// IPortalView.
			if (_currentView is IPortalView & callViewInitialize) ((IPortalView)_currentView).PortalViewInitialize(this);
			_portalViewPort.ChangeViewContent(this, _currentView);
			// An empty title or icon leaves the viewport's current one in place.
			if (title != "") _portalViewPort.SetTitle(title);
			if (icon != "") _portalViewPort.SetIcon(icon);
		}

		void view_Unloaded(object sender, RoutedEventArgs e)
		{
			// The unloaded dashboard's hotkeys are unbound once; it is hooked again when shown again.
			((FrameworkElement)sender).Unloaded -= view_Unloaded;
			((IDashboard)sender).UnbindHotkeys();
			// Forgets the dashboard only if it is still the last one shown.
			if (_lastDashboard == sender) _lastDashboard = null;
		}

		public void AddMenuItems(IDashboard view)
		{
			// Each of the dashboard's ribbon tabs is merged into a tab here whose Name equals its
			// header text, and that tab is created when none exists.
			foreach (RadRibbonTab tab in ((RadRibbonView)view.GetHeaderContent()).Items)
			{
				RadRibbonTab existingTab = null;
				foreach (RadRibbonTab tabA in ribbonView.Items)
				{
					if (tabA.Name == (string)tab.Header)
					{
						existingTab = tabA;
						break;
					}
				}
				if (!_menuGroups.ContainsKey(view)) _menuGroups[view] = new List<RadRibbonGroup>();
				if (existingTab == null)
				{
					existingTab = new RadRibbonTab();
					existingTab.Name = (string)tab.Header;
					existingTab.Header = tab.Header;
					ribbonView.Items.Add(existingTab);
				}
				// Groups are taken from index 0 one at a time because removing them from the
				// source tab shrinks its Items; each must leave that tab before it can join the
				// new one.
				while (tab.Items.Count > 0)
				{
					RadRibbonGroup rg = (RadRibbonGroup)tab.Items[0];
					tab.Items.Remove(rg);
					existingTab.Items.Add(rg);
					_menuGroups[view].Add(rg);
				}
			}
		}

		private void CollapseAllMenuItems()
		{
			foreach (List<RadRibbonGroup> menus in _menuGroups.Values)
			{
				foreach (RadRibbonGroup group in menus)
				{
					// Tabs other than the one named "Standard" are hidden along with their groups,
					// while Standard is selected instead, so the ribbon keeps a visible selection.
					RadRibbonTab tab = (RadRibbonTab)group.Parent;
					group.Visibility = Visibility.Collapsed;
					if (tab.Name != "Standard")
						tab.Visibility = Visibility.Collapsed;
					else tab.IsSelected = true;
				}
			}
		}

		private void ShowMenuItems(IDashboard view)
		{
			if (_menuGroups.ContainsKey(view))
			{
				foreach (RadRibbonGroup group in _menuGroups[view])
				{
					group.Visibility = Visibility.Visible;
					// Showing a group also reveals its parent tab, which CollapseAllMenuItems may
					// have hidden.
					RadRibbonTab tab =  (RadRibbonTab)group.Parent;
					tab.Visibility = Visibility.Visible;					
				}
			}
		}

		private void cmdHomeDashboard_Click(object sender, RoutedEventArgs e)
		{
			// Returns to this controller's own link page without reinitializing it, titled with
			// the header label's text.
			SetCurrentView(this, false, HeaderTitle.Content.ToString(), "");
		}

		private void tabContent_Click(object sender, RoutedEventArgs e)
		{
			SetCurrentView(this, false, HeaderTitle.Content.ToString(), "");
		}

		public void ReinitPortals()
		{
			// Asks the viewport to rebuild this controller's controls, passing the header title
			// and no icon.
			_portalViewPort.ReInitControls(this, HeaderTitle.Content.ToString(), "");
		}

		public void SetModuleKey(string moduleKey)
		{
		}
	}
}
