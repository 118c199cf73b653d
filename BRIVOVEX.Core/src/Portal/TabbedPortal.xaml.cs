/*
 * Hosts the main dashboard: a left navigation strip of module tabs beside a canvas area that shows
 * the selected module's screen. Controllers implementing IPortalController are found in the loaded
 * modules, created, filtered by CanBeDisplayed and ordered by DisplayOrder. Each one gets a
 * ScrollViewer strip that animates open on hover and closed on leave, and the first one with tab
 * content supplies the opening screen. The toggle button flips _isExpanded and runs prebuilt
 * expand or collapse storyboards, while mainCanvas_SizeChanged and ChangeViewContent set the same
 * layout directly from the current offsets. InitMPDashboard is the start-up path (theme, tick,
 * class handlers, controls, prompts), and CloseMPDashboard and Window_Closing share the shutdown
 * steps.
 */
using BRIVOVEX.Core.Prop;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Styles.Themes;
using BRIVOVEX.Core.Trace;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.User.Admin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.GridView;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility.SystemInfo;
using BRIVOVEX.Core.Plugin.MultiPass;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BRIVOVEX.Core.Portal
{
	public partial class TabbedPortal : UserControl, IPortalViewPort, IMPDashboard
	{
		/// <summary>
		/// The last displayed screen that implements IPortalView, kept so that it can be told to
		/// deactivate when ChangeViewContent swaps in another screen.
		/// </summary>
		private FrameworkElement _previousContent = null;

		#region "Constructors"
		/// <summary>
		/// The splash screen and icon are accepted but not used; construction is the same as the
		/// parameterless constructor.
		/// </summary>
		public TabbedPortal(SplashScreen splash, System.Drawing.Icon icon)
			: this()
		{
		}

		public TabbedPortal()
		{
			// The process-wide unhandled exception logger is attached only while a debugger is
			// attached.
			if (Debugger.IsAttached)
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			GotFocus += TabbedPortal_GotFocus;
			InitializeComponent();
			Loaded += new RoutedEventHandler(TabbedPortal_Loaded);
		}

		/// <summary>
		/// Builds a text record from the exception message, a blank line and the stack trace, plus
		/// a byte form of the exception object, and records it under the "UnhandledException"
		/// category. A thrown object that is not an Exception gets a fixed text prefix and no
		/// bytes.
		/// </summary>
		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			string exceptionDetail;
			byte[] exceptionBytes = null;
			if (e.ExceptionObject is Exception)
			{
				exceptionDetail = string.Format("{1}{0}{0}{2}", Environment.NewLine, ((Exception)e.ExceptionObject).Message, StackTraceHelper.GetStackTrace((Exception)e.ExceptionObject, true));
				exceptionBytes = ByteConversions.ConvertObjectToBytes(e.ExceptionObject, false);
			}
			else
				exceptionDetail = "Unhandled Exception (Non-Exception Type): " + e.ToString();

			Trace.Trace.Record("UnhandledException", "BRIVOVEX", "TabbedPortal::CurrentDomain_UnhandledException", exceptionDetail, exceptionBytes);
		}

		/// <summary>
		/// Uses reflection on WPF internals to find this dispatcher's layout manager and its
		/// automation event list, then empties that list by repeatedly removing its head entry.
		/// </summary>
		private void RemoveAutomationClients()
		{
			Assembly framework = Assembly.GetAssembly(typeof(ContentElement));
			Type type = framework.GetType("System.Windows.ContextLayoutManager");
			MethodInfo method = type.GetMethod("From", BindingFlags.Static | BindingFlags.NonPublic);
			object context = method.Invoke(null, new object[] { Dispatcher });
			PropertyInfo prop = context.GetType().GetProperty("AutomationEvents", BindingFlags.Instance | BindingFlags.NonPublic);
			object automationEvents = prop.GetValue(context, null);
			FieldInfo count = automationEvents.GetType().GetField("_count", BindingFlags.Instance | BindingFlags.NonPublic);
			FieldInfo head = automationEvents.GetType().GetField("_head", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo remove = automationEvents.GetType().GetMethod("Remove", BindingFlags.Instance | BindingFlags.NonPublic);
			// This loop has no exit, so the method never returns and keeps the calling thread
			// busy, checking every 500 ms.
			while (true)
			{
				Thread.Sleep(500);

				while ((int)count.GetValue(automationEvents) > 0)
				{
					object clientItem = head.GetValue(automationEvents);
					remove.Invoke(automationEvents, new object[] { clientItem });
				}
			}
		}

		/// <summary>
		/// Runs once on first load: it lays out the nav pane if it is already flagged expanded,
		/// sets minimum sizes from the current screen and reports the deployment version to the
		/// session service. It expects displayedContent to already hold an element at index 0,
		/// which InitControls supplies.
		/// </summary>
		private void TabbedPortal_Loaded(object sender, RoutedEventArgs e)
		{
			//Ensure that the navigation pane is sized correctly.
			if (_isExpanded) ResizeNavPane();

			//Only respond to this once
			Loaded -= TabbedPortal_Loaded;

			//Set MinSize
			SetMinSize((FrameworkElement)displayedContent.Children[0]);

			//Set the client version
			ISession sessClient = WCF.Create<ISession>();
			// The version is stored as the "ClientVersion" session property keyed by the current
			// session token.
			sessClient.SetSessionProperty(Cache.SessionToken, "ClientVersion", Cache.DeploymentVersion);
		}

		/// <summary>
		/// Only unsubscribes itself, so nothing further happens on later focus events.
		/// </summary>
		private void TabbedPortal_GotFocus(object sender, RoutedEventArgs e)
		{
			GotFocus -= TabbedPortal_GotFocus;
		}

		/// <summary>
		/// Class handlers apply to every instance of the given type, not just those inside this
		/// control. The TextBox handler passes true so it still runs when the keyboard focus event
		/// has already been marked handled.
		/// </summary>
		private void RegisterClassHandlers()
		{
			EventManager.RegisterClassHandler(typeof(Telerik.Windows.Controls.RadRibbonView), FrameworkElement.LoadedEvent, new RoutedEventHandler(RadRibbonViewHelper.RadRibbonView_Loaded));
			EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(CurrentTextBoxHelper.SelectAllText), true);
		}

		/// <summary>
		/// Rebuilds the nav pane from scratch and then reopens the caller's screen. Because
		/// InitControls creates new controller instances, the caller is matched by runtime type,
		/// since ChangeViewContent accepts only instances in the current list. Title and icon are
		/// forwarded only when non-empty.
		/// </summary>
		public void ReInitControls(IPortalController sender, string title = "", string icon = "")
		{
			navPane.Children.Clear();

			//
			//Reset Global Vars
			//
			_portalItems = null;
			// These resets repeat the field initializers, so the rebuilt pane starts collapsed and
			// with fresh, empty storyboards.
			_isExpanded = false;
			_expandTabBar = new Storyboard();
			_collapseTabBar = new Storyboard();
			_tabPanelCollapsedWidth = 30;
			_tabPanelExpandedWidth = 200;
			_leftWorkspaceOffset = 3;
			_displayList = new List<PortalControllerDisplay>();
			_currAnimationDirection = AnimationDirection.Collapsing;
			InitControls();

			// If no new controller has the same type as the caller, the default first screen set
			// by InitControls stays shown.
			IPortalController newSender = _portalItems.Where(x => x.GetType() == sender.GetType()).FirstOrDefault();

			if (newSender != null)
			{
				ChangeViewContent(newSender, newSender.GetContent());
				if (title != "") SetTitle(title);
				if (icon != "") SetIcon(icon);
			}
		}

		/// <summary>
		/// Discovers and creates the controllers, builds one animated tab strip per controller,
		/// shows the first one's screen, then builds the expand and collapse storyboards for the
		/// content area. It expects navPane to be empty and the storyboard fields to be fresh,
		/// since it only adds to them.
		/// </summary>
		private void InitControls()
		{
			_portalItems = new List<IPortalController>();
			// Each supporting type is created through its parameterless constructor; only
			// controllers whose CanBeDisplayed returns true are kept.
			foreach(Type t in Utility.Modules.GetModulesSupporting(new Type[] { typeof(IPortalController) }))
			{
				IPortalController item = (IPortalController)Activator.CreateInstance(t);
				if (item.CanBeDisplayed())
					_portalItems.Add(item);
			}

			DoubleAnimation controlAnim = null;

			// The open width of every tab strip is the widest finite MaxWidth among the tab
			// contents, but never less than the expanded pane width. For example, tab MaxWidths of
			// 150 and 260 give 260; all below 200 gives 200.
			double maxControlWidth = _tabPanelExpandedWidth;
			foreach (IPortalController item in _portalItems)
			{
				FrameworkElement itemCont = item.GetTabContent();
				if (itemCont != null && !double.IsInfinity(itemCont.MaxWidth) && itemCont.MaxWidth > maxControlWidth) maxControlWidth = itemCont.MaxWidth;
			}

			// SetModuleKey and SetPortalViewPort are called before the controller's tab content is
			// fetched.
			foreach (IPortalController item in _portalItems.OrderBy(x => x.DisplayOrder))
			{
				// The module key is the one this program records its traces under; controllers
				// read their module's settings by it before they are shown.
				item.SetModuleKey("BRIVOVEX");
				item.SetPortalViewPort(this);

				// Controllers that return no tab content are kept in the list but get no strip in
				// the pane.
				FrameworkElement itemContent = item.GetTabContent();
				if (itemContent != null)
				{
					//Create the Extender
					ScrollViewer extender = new ScrollViewer();

					//Create Portal Display Item
					PortalControllerDisplay displayItem = new PortalControllerDisplay();

					//Set Extender Properties
					extender.Name = itemContent.Name + "TabWindow";
					// Scroll bars are disabled so the tab content is clipped to the strip's
					// current width while it animates.
					extender.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
					extender.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
					extender.Width = _tabPanelCollapsedWidth;
					extender.Height = itemContent.Height;
					extender.HorizontalAlignment = HorizontalAlignment.Left;
					extender.HorizontalContentAlignment = HorizontalAlignment.Left;
					extender.Background = Brushes.Transparent;
					extender.Margin = new Thickness(1);
					extender.Content = itemContent;

					//Set Portal Controller Properties
					displayItem.PortalController = item;
					displayItem.ShowStory = new Storyboard();
					displayItem.HideStory = new Storyboard();

					// Show animation: after 100 ms it widens the strip to the shared open width
					// over 100 ms.
					controlAnim = new DoubleAnimation();
					controlAnim.BeginTime = TimeSpan.FromMilliseconds(100);
					controlAnim.Duration = new Duration(TimeSpan.FromMilliseconds(100));
					controlAnim.SetCurrentValue(Storyboard.TargetProperty, extender);
					controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("Width"));
					controlAnim.To = maxControlWidth;
					// FillBehavior.Stop below drops the animated value once the animation ends, so
					// the final width is written as a local value here to keep the strip open.
					controlAnim.Completed += delegate(object s, EventArgs ea)
					{
						extender.Width = maxControlWidth;
					};
					controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
					displayItem.ShowStory.Children.Add(controlAnim);

					// Clearing the flag lets a later mouse enter start the show story again; the
					// mouse handlers use these flags so a running story is not restarted.
					displayItem.ShowStory.Completed += delegate(object s, EventArgs ea)
					{
						displayItem.ShowStoryActive = false;
					};

					// Hide animation: it narrows the strip back to the collapsed width straight
					// away, also over 100 ms.
					controlAnim = new DoubleAnimation();
					controlAnim.BeginTime = TimeSpan.FromMilliseconds(0);
					controlAnim.Duration = new Duration(TimeSpan.FromMilliseconds(100));
					controlAnim.SetCurrentValue(Storyboard.TargetProperty, extender);
					controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("Width"));
					controlAnim.To = _tabPanelCollapsedWidth;
					controlAnim.Completed += delegate(object s, EventArgs ea)
					{
						extender.Width = _tabPanelCollapsedWidth;
					};
					controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
					displayItem.HideStory.Children.Add(controlAnim);

					// After a hide finishes, the nav scroller's stacking order follows the last
					// requested direction: 1 when collapsing, 10 when a show was requested since.
					displayItem.HideStory.Completed += delegate(object s, EventArgs ea)
					{
						displayItem.HideStoryActive = false;
						if (_currAnimationDirection == AnimationDirection.Collapsing)
						{
							//This is done so that the controls that are visible actually elevate above the collapsed controls that aren't displayed.  It fixes the issue of the collapsed controls' blank items overriding the actual controls.
							navScroll.SetValue(Panel.ZIndexProperty, 1);
						}
						else
						{
							//This is done so that the controls that are visible actually elevate above the collapsed controls that aren't displayed.  It fixes the issue of the collapsed controls' blank items overriding the actual controls.
							navScroll.SetValue(Panel.ZIndexProperty, 10);
						}
					};

					// The Tag links the strip to its display item, which the mouse handlers,
					// ChangeViewContent and ResizeNavPane read back by casting.
					extender.Tag = displayItem;

					//Add Events
					extender.MouseEnter += PortalScreen_MouseEnter;
					extender.MouseLeave += PortalScreen_MouseLeave;

					//Add to nav pane
					navPane.Children.Add(extender);
					_displayList.Add(displayItem);
					
					//Add to Display Panel
					if (navPane.Children.Count == 1)
					{
						// The first strip added, in DisplayOrder, supplies the initial header and
						// screen.
						header.Content = item.GetHeaderContent();
						displayedContent.Children.Clear();
						displayedContent.Children.Add(item.GetContent());
					}
				}
			}

			// The workspace offset is 13 when the nav scroller shows a vertical scroll bar and 3
			// otherwise; the extra 10 leaves room for the bar.
			if (navScroll.ComputedVerticalScrollBarVisibility == Visibility.Visible)
			{
				_leftWorkspaceOffset = 13;
			}
			else
			{
				_leftWorkspaceOffset = 3;
			}

			navScroll.Width = maxControlWidth + _leftWorkspaceOffset;

			// Durations shrink as the open width grows: with an open width of 200 the content
			// moves in 200*100/200 = 100 ms, with 400 in 50 ms. The open width is at least 200, so
			// the divisor is never zero.
			Duration aniDuration1 = new Duration(new TimeSpan(0, 0, 0, 0, (int)(_tabPanelExpandedWidth * 100 / maxControlWidth)));
			Duration aniDuration2 = new Duration(new TimeSpan(0, 0, 0, 0, (int)(_tabPanelExpandedWidth * 100 / maxControlWidth)));

			// The collapse delay is 100/openWidth*(openWidth-200) ms: 0 ms at an open width of
			// 200, 50 ms at 400.
			TimeSpan timeSpanDelay = new TimeSpan(0, 0, 0, 0, (int)(100 / maxControlWidth * (maxControlWidth - _tabPanelExpandedWidth)));

			// Expand storyboard: shrinks the content width, moves its left edge past the expanded
			// pane and moves the toggle button to 4 pixels left of that edge, showing "<". Its
			// first child must stay the width animation, since mainCanvas_SizeChanged edits
			// Children[0].
			controlAnim = new DoubleAnimation();
			controlAnim.BeginTime = TimeSpan.FromMilliseconds(100);
			controlAnim.Duration = aniDuration1;
			controlAnim.SetCurrentValue(Storyboard.TargetProperty, displayedContent);
			controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("Width"));
			controlAnim.To = mainCanvas.ActualWidth - (_tabPanelExpandedWidth + _leftWorkspaceOffset);
			controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
			controlAnim.Completed += delegate(object s, EventArgs ea)
			{
				displayedContent.Width = mainCanvas.ActualWidth - (_tabPanelExpandedWidth + _leftWorkspaceOffset);
			};
			_expandTabBar.Children.Add(controlAnim);

			controlAnim = new DoubleAnimation();
			controlAnim.BeginTime = TimeSpan.FromMilliseconds(100);
			controlAnim.Duration = aniDuration1;
			controlAnim.SetCurrentValue(Storyboard.TargetProperty, displayedContent);
			controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("(Canvas.Left)"));
			controlAnim.To = _tabPanelExpandedWidth + _leftWorkspaceOffset;
			controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
			controlAnim.Completed += delegate(object s, EventArgs ea)
			{
				displayedContent.SetValue(Canvas.LeftProperty, _tabPanelExpandedWidth + _leftWorkspaceOffset);
			};
			_expandTabBar.Children.Add(controlAnim);


			controlAnim = new DoubleAnimation();
			controlAnim.BeginTime = TimeSpan.FromMilliseconds(100);
			controlAnim.Duration = aniDuration1;
			controlAnim.SetCurrentValue(Storyboard.TargetProperty, displayContentSize);
			controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("(Canvas.Left)"));
			controlAnim.To = _tabPanelExpandedWidth + _leftWorkspaceOffset - 4;
			controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
			controlAnim.Completed += delegate(object s, EventArgs ea)
			{
				displayContentSize.SetValue(Canvas.LeftProperty, _tabPanelExpandedWidth + _leftWorkspaceOffset - 4);
				displayContentSize.Content = "<";
			};
			_expandTabBar.Children.Add(controlAnim);

			controlAnim = new DoubleAnimation();
			// Collapse storyboard: the same three moves toward the collapsed width, starting after
			// the computed delay and ending with the button showing ">". Its width target also
			// uses the canvas width at build time until a resize updates it.
			controlAnim.BeginTime = timeSpanDelay;
			controlAnim.Duration = aniDuration2;
			controlAnim.SetCurrentValue(Storyboard.TargetProperty, displayedContent);
			controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("Width"));
			controlAnim.To = mainCanvas.ActualWidth - (_tabPanelCollapsedWidth + _leftWorkspaceOffset);
			controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
			controlAnim.Completed += delegate(object s, EventArgs ea)
			{
				displayedContent.Width = mainCanvas.ActualWidth - (_tabPanelCollapsedWidth + _leftWorkspaceOffset);
			};
			_collapseTabBar.Children.Add(controlAnim);

			controlAnim = new DoubleAnimation();
			controlAnim.BeginTime = timeSpanDelay;
			controlAnim.Duration = aniDuration2;
			controlAnim.SetCurrentValue(Storyboard.TargetProperty, displayedContent);
			controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("(Canvas.Left)"));
			controlAnim.To = _tabPanelCollapsedWidth + _leftWorkspaceOffset;
			controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
			controlAnim.Completed += delegate(object s, EventArgs ea)
			{
				displayedContent.SetValue(Canvas.LeftProperty, _tabPanelCollapsedWidth + _leftWorkspaceOffset);
			};
			_collapseTabBar.Children.Add(controlAnim);


			controlAnim = new DoubleAnimation();
			controlAnim.BeginTime = timeSpanDelay;
			controlAnim.Duration = aniDuration2;
			controlAnim.SetCurrentValue(Storyboard.TargetProperty, displayContentSize);
			controlAnim.SetCurrentValue(Storyboard.TargetPropertyProperty, new PropertyPath("(Canvas.Left)"));
			controlAnim.To = _tabPanelCollapsedWidth + _leftWorkspaceOffset - 4;
			controlAnim.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
			controlAnim.Completed += delegate(object s, EventArgs ea)
			{
				displayContentSize.SetValue(Canvas.LeftProperty, _tabPanelCollapsedWidth + _leftWorkspaceOffset - 4);
				displayContentSize.Content = ">";
			};
			_collapseTabBar.Children.Add(controlAnim);

			// When the pane is flagged expanded, this runs the same toggle as the button click,
			// which flips the flag and animates the pane to match the new value.
			if (_isExpanded) displayContentSize_Click(null, null);
		}

		public void SetIcon(string IconPath)
		{

		}

		public void SetTitle(string Title)
		{
			
		}
		#endregion

		#region "Navigation Pane"
		/// <summary>
		/// Controllers discovered by InitControls; ChangeViewContent accepts only these exact
		/// instances.
		/// </summary>
		private List<IPortalController> _portalItems = null;
		/// <summary>
		/// Whether the nav pane is open; it picks the expanded or collapsed widths for layout and
		/// minimum size.
		/// </summary>
		private bool _isExpanded = false;
		private Storyboard _expandTabBar = new Storyboard();
		private Storyboard _collapseTabBar = new Storyboard();
		/// <summary>
		/// Strip and pane widths in device-independent pixels for the closed and open states.
		/// </summary>
		private double _tabPanelCollapsedWidth = 30;
		private double _tabPanelExpandedWidth = 200;
		/// <summary>
		/// Gap between the nav pane and the workspace, recomputed as 3 or 13 from the nav scroll
		/// bar's visibility before each layout.
		/// </summary>
		private double _leftWorkspaceOffset = 3;
		private List<PortalControllerDisplay> _displayList = new List<PortalControllerDisplay>();
		/// <summary>
		/// Set by the mouse handlers and read by the hide story's Completed handler to choose the
		/// nav scroller's stacking order.
		/// </summary>
		private AnimationDirection _currAnimationDirection = AnimationDirection.Collapsing;

		/// <summary>
		/// Opening a strip on hover: it raises the nav scroller above the workspace, stops any
		/// running hide and starts the show story unless it is already running.
		/// </summary>
		private void PortalScreen_MouseEnter(object sender, MouseEventArgs e)
		{
			ScrollViewer screen = (ScrollViewer)sender;

			PortalControllerDisplay displayItem = (PortalControllerDisplay)screen.Tag as PortalControllerDisplay;

			//This is done so that the controls that are visible actually elevate above the collapsed controls that aren't displayed.  It fixes the issue of the collapsed controls' blank items overriding the actual controls.
			this.navScroll.SetValue(Panel.ZIndexProperty, 10);

			_currAnimationDirection = AnimationDirection.Expanding;

			//Stop the existing hide animation
			displayItem.HideStory.Stop();
			displayItem.HideStoryActive = false;

			if (!displayItem.ShowStoryActive)
			{
				displayItem.ShowStoryActive = true;
				displayItem.ShowStory.Begin();
			}
		}

		private void PortalScreen_MouseLeave(object sender, MouseEventArgs e)
		{
			ScrollViewer screen = (ScrollViewer)sender;
			PortalControllerDisplay displayItem = (PortalControllerDisplay)screen.Tag as PortalControllerDisplay;

			CollapsePortalControllerDisplay(displayItem);
		}

		/// <summary>
		/// Stops any running show on the strip and starts its hide story unless one is already
		/// running.
		/// </summary>
		private void CollapsePortalControllerDisplay(PortalControllerDisplay display)
		{
			_currAnimationDirection = AnimationDirection.Collapsing;

			//Stop the existing show animation
			display.ShowStory.Stop();
			display.ShowStoryActive = false;
			if (!display.HideStoryActive)
			{
				display.HideStoryActive = true;
				display.HideStory.Begin();
			}
		}

		/// <summary>
		/// Swaps the workspace to a controller's screen and lays it out for the current pane state.
		/// Calls from controllers that are not in the current list are ignored.
		/// </summary>
		public void ChangeViewContent(IPortalController portalController, System.Windows.FrameworkElement content)
		{
			IPortalController sender = _portalItems.Where(x => x == portalController).FirstOrDefault();
			if (sender != null)
			{
				// Layout works out in pixels: collapsed with no scroll bar gives newWidth 30, so
				// the content starts at 32 and the toggle button at 28; with a scroll bar newWidth
				// is 40.
				double newWidth = 0;

				//Follow the view port contract so that the previous screen can unload itself appropriately.
				if (_previousContent is IPortalView)
				{
					((IPortalView)_previousContent).PortalViewDeactivate();
				}
				// Only screens that implement IPortalView are remembered, so only those are later
				// deactivated.
				if ((object)content is IPortalView)
				{
					_previousContent = content;
				}

				// Header and screen are replaced before sizing so the new screen receives the
				// computed size.
				header.Content = sender.GetHeaderContent();
				displayedContent.Children.Clear();
				displayedContent.Children.Add(content);

				if (this.navScroll.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
				{
					_leftWorkspaceOffset = 13;
				}
				else
				{
					_leftWorkspaceOffset = 3;
				}

				if (_isExpanded)
					newWidth = _tabPanelExpandedWidth + (_leftWorkspaceOffset - 3);
				else
					newWidth = _tabPanelCollapsedWidth + (_leftWorkspaceOffset - 3);

				this.displayedContent.Width = mainCanvas.ActualWidth - (newWidth + 2); //Add 2 extra for that string viewer tab.  It covers the right border.
				this.displayedContent.Height = mainCanvas.ActualHeight;
				this.displayedContent.SetValue(Canvas.LeftProperty, newWidth + 2);

				// The toggle button sits 4 pixels left of the content edge and is centred
				// vertically, 15 pixels up to allow for its height.
				this.displayContentSize.SetValue(Canvas.LeftProperty, newWidth - 2);
				this.displayContentSize.SetValue(Canvas.TopProperty, (displayedContent.Height / 2) - 15);

				this.navScroll.SetValue(HeightProperty, this.mainCanvas.ActualHeight);

				// The new screen is activated only after it is placed and sized.
				if ((object)content is IPortalView) ((IPortalView)content).PortalViewActivate();

				// Starts the hide story on the chosen controller's strip so it closes after a
				// selection. The Cast expects every nav pane child to be a ScrollViewer, which
				// holds for strips built by InitControls.
				ScrollViewer selectedDisplayItem = navPane.Children.Cast<ScrollViewer>().Where(x => ((PortalControllerDisplay)x.Tag).PortalController == sender).FirstOrDefault();
				if (selectedDisplayItem != null) this.CollapsePortalControllerDisplay((PortalControllerDisplay)selectedDisplayItem.Tag);

				SetMinSize(content);
			}
		}

		/// <summary>
		/// Derives this control's minimum size from the screen's own minimums. For example,
		/// MinWidth 500 while collapsed with offset 3 gives 500+30+3+20 = 553. Infinite or NaN
		/// minimums leave the current value unchanged.
		/// </summary>
		private void SetMinSize(FrameworkElement content)
		{
			if(!double.IsInfinity(content.MinWidth) && !double.IsNaN(content.MinWidth))
				this.MinWidth = content.MinWidth + (_isExpanded ? _tabPanelExpandedWidth : _tabPanelCollapsedWidth) + _leftWorkspaceOffset + 20;

			if(!double.IsInfinity(content.MinHeight) && !double.IsNaN(content.MinHeight))
				this.MinHeight = content.MinHeight + this.header.ActualHeight + 43;
		}

		/// <summary>
		/// Cancels closing when CheckAndCloseWindows reports that not all windows could be closed.
		/// Otherwise it finishes trace logging and stops the tick thread, ignoring any exception
		/// from those tick calls so the close proceeds.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!TabbedPortalHelper.CheckAndCloseWindows(TabbedPortalHelper.TabbedPortal))
			{
				e.Cancel = true;
			}
			else
			{
				Trace.Trace.Cleanup();
				try
				{
					Utility.Tick.TickThread.Abort();
					Utility.Tick.ClearOldLocks();
				}
				catch { }
			}
		}

		private void Window_Closed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Refits the workspace to the new canvas size. For example, a width of 1000, collapsed,
		/// with offset 3 gives a content width of 967, a left edge of 33 and the toggle button at
		/// 29.
		/// </summary>
		private void mainCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (this.navScroll.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
			{
				_leftWorkspaceOffset = 13;
			}
			else
			{
				_leftWorkspaceOffset = 3;
			}
			
			if(_isExpanded)
				displayedContent.Width = e.NewSize.Width - (_tabPanelExpandedWidth + _leftWorkspaceOffset);
			else
				displayedContent.Width = e.NewSize.Width - (_tabPanelCollapsedWidth + _leftWorkspaceOffset);

			displayedContent.Height = e.NewSize.Height;
			displayedContent.SetValue(Canvas.LeftProperty, e.NewSize.Width - displayedContent.Width);

			displayContentSize.SetValue(Canvas.LeftProperty, e.NewSize.Width - (displayedContent.Width+4));
			displayContentSize.SetValue(Canvas.TopProperty, (displayedContent.Height / 2) - 15);

			navScroll.SetValue(HeightProperty, e.NewSize.Height);

			DoubleAnimation ani;

			// Only the width animation targets are updated here, so later expand or collapse runs
			// end at the new width; the left-edge targets do not depend on the canvas width.
			if (_expandTabBar != null && _expandTabBar.Children.Count > 0)
			{
				ani = (DoubleAnimation)_expandTabBar.Children[0];

				ani.To = e.NewSize.Width - (_tabPanelExpandedWidth + _leftWorkspaceOffset);
				ani.Completed -= delegate(object s, EventArgs ea)
				{
					displayedContent.Width = e.NewSize.Width - (_tabPanelExpandedWidth + _leftWorkspaceOffset);
				};
				ani.Completed += delegate(object s, EventArgs ea)
				{
					displayedContent.Width = e.NewSize.Width - (_tabPanelExpandedWidth + _leftWorkspaceOffset);
				};
			}

			if (_collapseTabBar != null && _collapseTabBar.Children.Count > 0)
			{
				ani = (DoubleAnimation)_collapseTabBar.Children[0];
				ani.To = e.NewSize.Width - (_tabPanelCollapsedWidth + _leftWorkspaceOffset);
				ani.Completed -= delegate(object s, EventArgs ea)
				{
					displayedContent.Width = e.NewSize.Width - (_tabPanelCollapsedWidth + _leftWorkspaceOffset);
				};
				ani.Completed += delegate(object s, EventArgs ea)
				{
					displayedContent.Width = e.NewSize.Width - (_tabPanelCollapsedWidth + _leftWorkspaceOffset);
				};
			}

			displayContentSize.SetValue(Canvas.TopProperty, (displayedContent.Height / 2) - 15);
		}

		/// <summary>
		/// Setting this only changes the flag; the pane is laid out to match on the next load,
		/// InitControls run or toggle.
		/// </summary>
		public bool IsNavigationPaneExpanded {
			get{return _isExpanded;}
			set{_isExpanded = value;}
		}

		/// <summary>
		/// Button handler and the toggle used by InitControls; both sender and arguments are
		/// unused, so null is passed there.
		/// </summary>
		private void displayContentSize_Click(object sender, RoutedEventArgs e)
		{
			_isExpanded = !_isExpanded;
			ResizeNavPane();
		}

		/// <summary>
		/// Animates every strip to the width for the current state and starts the matching
		/// workspace storyboard.
		/// </summary>
		private void ResizeNavPane()
		{
			Storyboard resize = new Storyboard();
			double animationToValue = 0;

			if (this.navScroll.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
			{
				_leftWorkspaceOffset = 13;
			}
			else
			{
				_leftWorkspaceOffset = 3;
			}

			if (_isExpanded)
				animationToValue = _tabPanelExpandedWidth;
			else
				animationToValue = _tabPanelCollapsedWidth;

			// The hide animation's target is set to the new width, so later hover closes return to
			// it. Collapsing reuses each hide animation; expanding reuses each show animation,
			// which still ends at the shared open width.
			foreach (object o in navPane.Children)
			{
				if (o is ScrollViewer)
				{
					ScrollViewer sv = (ScrollViewer)o;
					PortalControllerDisplay pcd = (PortalControllerDisplay)sv.Tag;

					((DoubleAnimation)pcd.HideStory.Children[0]).To = animationToValue;
					((DoubleAnimation)pcd.HideStory.Children[0]).Completed -= delegate(object s, EventArgs ea)
					{
						sv.Width = animationToValue;
					};
					((DoubleAnimation)pcd.HideStory.Children[0]).Completed += delegate(object s, EventArgs ea)
					{
						sv.Width = animationToValue;
					};
					// The active flags are set while the combined storyboard runs, so hover
					// handlers do not start a second story on the same strip.
					if (!_isExpanded)
					{
						resize.Children.Add((DoubleAnimation)pcd.HideStory.Children[0]);
						pcd.HideStoryActive = true;
					}
					else
					{
						resize.Children.Add((DoubleAnimation)pcd.ShowStory.Children[0]);
						pcd.ShowStoryActive = true;
					}
				}
			}

			if (_isExpanded)
				_expandTabBar.Begin();
			else
				_collapseTabBar.Begin();

			// When the whole resize finishes, every strip's flags are cleared so hover works
			// again.
			resize.Completed += delegate(object s, EventArgs ea)
			{
				foreach (object o in navPane.Children)
				{
					if (o is ScrollViewer)
					{
						PortalControllerDisplay cd = (PortalControllerDisplay)((ScrollViewer)o).Tag;
						cd.HideStoryActive = false;
						cd.ShowStoryActive = false;
					}
				}
			};

			resize.Begin();

			// The minimum width depends on the pane state, so it is recomputed after each toggle.
			SetMinSize((FrameworkElement)displayedContent.Children[0]);
		}
		#endregion

		#region IMultipassDashboard

		/// <summary>
		/// Shutdown for the dashboard host: returns false, leaving everything open, if the windows
		/// could not all be closed; otherwise it runs the same cleanup as Window_Closing and also
		/// closes RowReorderBehavior for this control.
		/// </summary>
		public bool CloseMPDashboard()
		{
			if (!TabbedPortalHelper.CheckAndCloseWindows(TabbedPortalHelper.TabbedPortal))
			{
				return false;
			}
			else
			{
				Trace.Trace.Cleanup();
				try
				{
					Utility.Tick.TickThread.Abort();
					Utility.Tick.ClearOldLocks();
				}
				catch { }

				Utility.GridView.RowReorderBehavior.Close(this);

				return true;
			}
		}

		public void ActivateMPDashboard(Dictionary<string, string> properties)
		{
		}

		/// <summary>
		/// Start-up sequence: it fetches the user's skin, records system info, applies the theme,
		/// resets and starts the tick, registers class handlers, builds the controls, starts system
		/// messages and finally may prompt to link accounts.
		/// </summary>
		public void InitMPDashboard()
		{
			
			IUser userClient = WCF.Create<IUser>();
			string userTheme = userClient.GetSkin(Cache.SessionToken);
			// A failure to record system info is ignored so start-up continues.
			try
			{
				Trace.Trace.Record("Feature", "BRIVOVEX", "System Info - " + Cache.GetActiveUsername(), SystemInfoCache.GetExtendedInfo());
			}
			catch
			{
			}

            Themes selectedTheme;
                // The stored skin name is parsed case-insensitively as a Themes value; anything
                // that does not parse falls back to Office_Blue.
                if (Enum.TryParse(userTheme, true, out selectedTheme))
                    ThemeHelper.ApplyTheme(selectedTheme);
                else
                {
                    //If the user does not have a default theme, set the default to Office Blue.
                    ThemeHelper.ApplyTheme(Themes.Office_Blue);
                }
            // Old locks are cleared before the tick is started with this control.
            Utility.Tick.ClearOldLocks();
			Utility.Tick.StartTick(this);
			RegisterClassHandlers();

			// Invoke runs InitControls synchronously on the control's dispatcher, so the controls
			// exist before the prompts below.
			this.Dispatcher.Invoke(new Action(InitControls));
			// Only the exact text "True" suppresses system messages; the worker is started only if
			// it is not already running.
			if (ConfigurationManager.AppSettings["SuppressSystemMessages"] != "True")
			{
				if (!SystemMessages.SystemMessageBackgroundWorker.Worker.IsBusy) SystemMessages.SystemMessageBackgroundWorker.Worker.RunWorkerAsync();
			}

			//Prompt the user to Link Accounts if needed.
			String linkPromptDismissed = userClient.GetUserProfileProperty(Cache.SessionToken, "SBNET_AccountLinkRequestDismissed");
			// The server-side profile value wins; the local property cache is consulted only when
			// it is null or empty.
			if (String.IsNullOrEmpty(linkPromptDismissed))
				linkPromptDismissed = PropCache.GetProfileProperty("SBNET_AccountLinkRequestDismissed");
			// The comparison ignores case, so a stored "True" or "TRUE" skips the prompt.
			if ((linkPromptDismissed ?? "").ToUpper() != "TRUE")//They have not selected Yes or No yet.
			{
				bool dismissAlert;
				// Prompt the user to choose to link accounts
				if (MsgBox.Show("Do you want to link accounts?", "Link Accounts", MessageBoxButton.YesNo, MessageBoxImage.Question, out dismissAlert) == MessageBoxResult.Yes)
				{
					// Open the Account Link Manager as a modal window
					long activeUserID = Cache.GetSessionInfo().User[0].UserID;
					AccountLinkManager linkManager = new AccountLinkManager(activeUserID);
					linkManager.ChangeRequestFrom = Cache.ChangeRequestFrom.User;
					linkManager.Open(false, new object[] { activeUserID });
				}
				// The choice is saved only when the message box reports dismissal; bool.ToString
				// gives "True", which passes the check above next time.
				if (dismissAlert)
					userClient.SetUserProfileProperty(Cache.SessionToken, "SBNET_AccountLinkRequestDismissed", dismissAlert.ToString());
			}
		}
		#endregion


    }
}
