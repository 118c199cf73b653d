/*
 * Hosts one IPart in a MainWindow and stacks further parts over it as modal PopupContainer layers,
 * or inside PopoutWindow instances when a popout owns the part. InitWindowSettings must run first,
 * through Show or ShowDialog, because ShowPart and ShowPopout refuse to work until _mainWindow and
 * _initialPart exist. OpenParts keeps the main window's stack with the initial part at index 0.
 * Opening a layer blurs and disables the layer beneath it, and the close handlers undo that for
 * the new top. Validation panel height, window title, busy state and blur effects are also driven
 * through the cast MainWindow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Animation;
using System.Windows.Threading;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Viewer.PopupViewerLight
{
	public class PopupViewerLight : ViewerBase
	{

		/// <summary>
		/// Backing value for IsBusy; only the setter acts on the UI.
		/// </summary>
		private bool _isBusy;

		/// <summary>
		/// The bottom part of the main window, set by InitWindowSettings and cleared when the
		/// window closes; ShowPart and ShowPopout throw while it is null.
		/// </summary>
		private IPart _initialPart = null;
		/// <summary>
		/// The same object as _initialPart, cast once so its Effect and IsEnabled can be toggled
		/// without repeated casts.
		/// </summary>
		private UserControl _initialPartUC = null;
		/// <summary>
		/// Part returned by GetActivePart; it moves only with main-window popups, and parts shown
		/// in popout windows never change it.
		/// </summary>
		private IPart _activePart = null;

		/// <summary>
		/// Kept so a window created later by InitWindowSettings can size and fill its validation
		/// panel from data set before it existed.
		/// </summary>
		private dsdValidation _validationData = null;
		/// <summary>
		/// An empty string means no icon is applied when the window is created.
		/// </summary>
		private string _iconPath = "";

		/// <summary>
		/// Guards OnLoaded so it runs once even if the window raises Loaded again.
		/// </summary>
		bool _isLoaded = false;

		public PopupViewerLight(ManagerBase Manager)
			: base( Manager)
		{
		}

		/// <summary>
		/// Moves the grid given as parent into a new PopoutWindow; at most one popout may exist per
		/// parent grid, and a second request throws.
		/// </summary>
		public override void ShowPopout(Grid parent, string title, string iconPath, Button popoutButton, params string[] descendants)
		{
			if (_mainWindow == null || _initialPart == null)
				throw new ApplicationException("The viewer is not currently shown or does not have a part associated yet.");

			foreach (PopoutWindow window in base.OpenPopouts)
			{
				if (window.GetParent() == parent)
					throw new ApplicationException("The popout is already active");
			}

			PopoutWindow win = new PopoutWindow();
			// The Closing handler is the only place the window leaves OpenPopouts, so
			// FindPopoutForPart stops matching it once it closes.
			win.Closing += new System.ComponentModel.CancelEventHandler(popoutWindow_Closing);
			win.Title = title;
			win.SetIcon(iconPath);
			win.SetPopout(parent, popoutButton, descendants);
			win.Show();
			win.Activate();
			base.OpenPopouts.Add(win);
		}

		void popoutWindow_Closing(object sender, EventArgs e)
		{
			PopoutWindow win = sender as PopoutWindow;
			win.Closing -= new System.ComponentModel.CancelEventHandler(popoutWindow_Closing);
			base.OpenPopouts.Remove(win);
		}

		/// <summary>
		/// Validates state, then sends the part to a popout window that lists it or, failing that,
		/// stacks it over the main window.
		/// </summary>
		public override void ShowPart(IPart Part, MessageBoxButton? button = MessageBoxButton.OKCancel, MessageBoxResult defaultResult = MessageBoxResult.None, bool defaultSpecified = false)
		{
			if (_mainWindow == null || _initialPart == null)
				throw new ApplicationException("The viewer is not currently shown or does not have a part associated yet.");

			_mainWindow.Closing += new System.ComponentModel.CancelEventHandler(_mainWindow_Closing);

			if (!(Part is UserControl))
				throw new ArgumentException("The IPart passed must be of type UserControl");

			// Subscribed for each shown part; the close handlers unsubscribe it when that part's
			// container is removed.
			Part.PartTitleChanged += new EventHandler(Part_TitleChanged);

			PopoutWindow window = FindPopoutForPart(Part);
			if (window != null)
				ShowPart_InPopoutWindow(window, Part, button, defaultResult, defaultSpecified);
			else
				ShowPart_InMainWindow(Part, button, defaultResult, defaultSpecified);
		}

		/// <summary>
		/// Because OpenParts includes the initial part, a count above one means a popup already
		/// sits on top of controlContainer, so that layer is blurred; otherwise the initial part
		/// itself is blurred and the window shadow hidden. The new container is sized to the scroll
		/// viewport, so it covers the visible area. Example: OpenParts [Init, P1] has count 2, so
		/// P1's container is disabled before P2 is added and OpenParts becomes [Init, P1, P2].
		/// </summary>
		private void ShowPart_InMainWindow(IPart Part, MessageBoxButton? button = MessageBoxButton.OKCancel, MessageBoxResult defaultResult = MessageBoxResult.None, bool defaultSpecified = false)
		{

			// Blur the current top layer
			if(OpenParts.Count > 1)
			{
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].IsEnabled = false;
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].Effect = GetBlurEffect();
			}
			else
			{
				// Disabling as well as blurring stops input from reaching the covered layer while
				// the popup is open.
				_initialPartUC.IsEnabled = false;
				_initialPartUC.Effect = GetBlurEffect();

                ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Hidden;

			}

			PopupContainer popupCont = new PopupContainer();
			popupCont.Effect = GetDropShadowEffect();

			UserControl c = (UserControl)Part;
            c.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            c.VerticalAlignment = System.Windows.VerticalAlignment.Top;

			popupCont.Width = ((MainWindow)_mainWindow).scrollContainer.ViewportWidth;
			popupCont.Height = ((MainWindow)_mainWindow).scrollContainer.ViewportHeight;

			popupCont.SetPart(Part, button, defaultResult, defaultSpecified);
			// popupCont_Close expects to be raised by the topmost container, so layers must close
			// in reverse order of opening.
			popupCont.Close += new EventHandler(popupCont_Close);

			popupCont.txtTitle.Text = Part.PartTitle;
			((MainWindow)_mainWindow).controlContainer.Children.Add(popupCont);
			OpenParts.Add((UserControl)Part);
			_activePart = Part;

		}

		/// <summary>
		/// Matches a popout by comparing the part's ToString value with the names the popout
		/// reports, returning the first match or null.
		/// </summary>
		private PopoutWindow FindPopoutForPart(IPart part)
		{
			foreach (PopoutWindow window in base.OpenPopouts)
			{
				if (window.GetParts().Contains(part.ToString()))
					return window;

			}
			return null;
		}

		/// <summary>
		/// Same layering as the main-window path, but against the popout's own content panel and
		/// OpenParts list; with one or no open part, Children[0], the popout's base content, is the
		/// one blurred and disabled.
		/// </summary>
		private void ShowPart_InPopoutWindow(PopoutWindow popout, IPart Part, MessageBoxButton? button = MessageBoxButton.OKCancel, MessageBoxResult defaultResult = MessageBoxResult.None, bool defaultSpecified = false)
		{
			if (popout.OpenParts.Count > 1)
			{
				popout.content.Children[popout.content.Children.Count - 1].IsEnabled = false;
				popout.content.Children[popout.content.Children.Count - 1].Effect = GetBlurEffect();
			}
			else
			{
				popout.content.Children[0].IsEnabled = false;
				popout.content.Children[0].Effect = GetBlurEffect();
			}

			PopupContainer popupCont = new PopupContainer();
			popupCont.Effect = GetDropShadowEffect();

			UserControl c = (UserControl)Part;
			c.HorizontalAlignment = HorizontalAlignment.Left;
			c.VerticalAlignment = VerticalAlignment.Top;

			popupCont.Width = popout.ActualWidth;
			popupCont.Height = popout.ActualHeight;

			popupCont.SetPart(Part, button, defaultResult, defaultSpecified);
			popupCont.Close += new EventHandler(popupContInPopout_Close);
			// Tag records the owning popout on the container.
			popupCont.Tag = popout;

			popupCont.txtTitle.Text = Part.PartTitle;
			popout.content.Children.Add(popupCont);
			popout.OpenParts.Add((UserControl)Part);
		}

		/// <summary>
		/// Scans in stacking order, so the initial part wins over popups of the same type; returns
		/// the type's default when nothing matches.
		/// </summary>
		public override T GetOpenPartOfType<T>()
		{
			foreach (UserControl control in OpenParts)
			{
				if (control is T)
					return (T)(object)control;
			}
			return default(T);
		}

		/// <summary>
		/// Closes every part stacked above the given one, from the top down, and stops with false
		/// at the first part whose close fails. Example: OpenParts [A, B, C, D] with part B gives i
		/// = 1, so D then C are closed. A part no longer in OpenParts counts as success.
		/// </summary>
		public override bool CloseChildParts(IPart part, bool cancel)
		{
			//first, we need to check to see if the passed in part is still loaded
			UserControl foundPart = null;
			int i;
			for (i = 0; i < OpenParts.Count; i++)
			{
				if (OpenParts[i] == part)
				{
					foundPart = OpenParts[i];
					break;
				}
			}
			
			if (foundPart == null)
				return true;

			//if the control is still loaded, then we will close all open parts up to this part
			for (int j = OpenParts.Count - 1; j > i; j--)
			{
				if (!ClosePart((IPart)OpenParts[j], cancel))
					return false;
			}
			return true;
		}

		/// <summary>
		/// A part with no PopupContainer ancestor is the initial part, so closing it closes the
		/// whole window; otherwise the container's Cancel or Commit result is returned.
		/// </summary>
		public override bool ClosePart(IPart Part, bool Cancel)
		{
            PopupContainer cont = UIHelper.TryFindParent<PopupContainer>((DependencyObject)Part);
			if (cont == null)
			{
				//if the control is not a child of a PopupContainer, then we want to close the entire viewer
				_mainWindow.Close();
				return true;
			}
			else
			{
				if (Cancel)
					return cont.Cancel();
				else
					return cont.Commit();
			}
		}

		public override void CloseManager()
		{
			if (Manager != null)
				this.Manager.Close();
		}

		/// <summary>
		/// Keeps titles in step with parts: a container holding the sender gets its title text
		/// updated, and a sender that is itself a direct child of controlContainer retitles the
		/// window.
		/// </summary>
		void Part_TitleChanged(object sender, EventArgs e)
		{
			foreach (UIElement o in ((MainWindow)_mainWindow).controlContainer.Children)
			{
				if (o is PopupContainer && ((PopupContainer)o).content.Content == sender)
				{
					((PopupContainer)o).txtTitle.Text = ((IPart)sender).PartTitle;
				}
				else if (sender == o)
				{
					_mainWindow.Title = ((IPart)sender).PartTitle;
				}
			}
		}

		/// <summary>
		/// Removes the top layer of the main window and re-enables whatever is now on top. Example:
		/// OpenParts [Init, P1, P2]; closing P2 leaves count 2, so P1's container becomes active;
		/// closing P1 next leaves count 1, so the initial part is re-enabled and the shadow shown.
		/// </summary>
		void popupCont_Close(object sender, EventArgs e)
		{
			UIElement popup = ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1];
			// Throws when the sender is not the topmost child, which enforces closing in reverse
			// order.
			if (popup != sender)
				throw new ApplicationException("A parent control was closed prior to all children being closed.");

			IPart content = (IPart)(((PopupContainer)popup).content.Content);

			OpenParts.Remove((UserControl)content);
			((MainWindow)_mainWindow).controlContainer.Children.Remove(popup);
			((PopupContainer)popup).Close -= new EventHandler(popupCont_Close);

			if (((PopupContainer)popup).content.Content is IPart)
				content.PartTitleChanged -= new EventHandler(Part_TitleChanged);

			if (OpenParts.Count > 1)
			{
				_activePart = (IPart)((PopupContainer)((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1]).content.Content;
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].IsEnabled = true;
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].Effect = GetDropShadowEffect();
			}
			else
			{
				//popup was the last one open, so first change the active window
				_activePart = _initialPart;

				// GetDropShadowEffect returns null, so this clears the blur rather than adding a
				// shadow.
				_initialPartUC.Effect = GetDropShadowEffect();
                ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Visible;

				_initialPartUC.IsEnabled = true;
			}

		}

		/// <summary>
		/// Finds the popout that owns the sender and removes that popout's topmost child; after
		/// removal, the new top layer, or Children[0] when one or no part is left, is re-enabled
		/// and its effect cleared.
		/// </summary>
		void popupContInPopout_Close(object sender, EventArgs e)
		{
			PopoutWindow window = (PopoutWindow)Window.GetWindow(sender as PopupContainer);

			UIElement popup = window.content.Children[window.content.Children.Count - 1];
			IPart content = (IPart)(((PopupContainer)popup).content.Content);

			window.OpenParts.Remove((UserControl)content);
			window.content.Children.Remove(popup);
			((PopupContainer)popup).Close -= new EventHandler(popupContInPopout_Close);

			if (((PopupContainer)popup).content.Content is IPart)
				content.PartTitleChanged -= new EventHandler(Part_TitleChanged);

			if (window.OpenParts.Count > 1)
			{
                window.content.Children[window.content.Children.Count - 1].IsEnabled = true;
                window.content.Children[window.content.Children.Count - 1].Effect = GetDropShadowEffect();
			}
			else
			{
                window.content.Children[0].IsEnabled = true;
                window.content.Children[0].Effect = GetDropShadowEffect();
			}
		}

		/// <summary>
		/// Builds the window and shows it modelessly; the call returns at once.
		/// </summary>
		public override void Show(IPart InitialPart)
		{
			InitWindowSettings(InitialPart);
			_mainWindow.Show();
		}

		/// <summary>
		/// Dirty data sets and watermark are applied before the resize and before ShowDialog, which
		/// blocks until the window closes.
		/// </summary>
		public override void ShowDialog(IPart InitialPart, System.Data.DataSet[] dirtyDataSets = null, string watermarkString = "", WatermarkFormatting watermarkFormatting = null)
		{
			InitWindowSettings(InitialPart);

			((MainWindow)_mainWindow).DirtyMainWindow(dirtyDataSets);
			((MainWindow)_mainWindow).SetWatermark(watermarkString, watermarkFormatting);
			((MainWindow)_mainWindow).ResizeMainWindow();
			_mainWindow.ShowDialog();
		}

		public override void ShowDialog(IPart InitialPart)
		{
			InitWindowSettings(InitialPart);
			((MainWindow)_mainWindow).ResizeMainWindow();
			_mainWindow.ShowDialog();
		}

		/// <summary>
		/// Creates a new MainWindow around the initial part and wires up all of its handlers, so it
		/// must run before any other call that casts _mainWindow. The validation row height is
		/// chosen by data: no data collapses it to 0, an empty Validation table leaves a 22-pixel
		/// strip, and any rows open it to 150.
		/// </summary>
		private void InitWindowSettings(IPart InitialPart)
		{
			if (!(InitialPart is UserControl))
				throw new ArgumentException("The IPart passed must be of type UserControl");

			// Unsubscribed again in _mainWindow_Closed.
			InitialPart.PartTitleChanged += new EventHandler(Part_TitleChanged);

			_initialPart = InitialPart;
			_initialPartUC = (UserControl)InitialPart;

			_mainWindow = new MainWindow();

			if (_iconPath != "")
				((MainWindow)_mainWindow).SetIcon(_iconPath);

			if (_validationData == null)
			{
				((MainWindow)_mainWindow).grdValidations.Visibility = Visibility.Collapsed;
				((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(0);
			}
			else if (_validationData.Validation.Count == 0)
			{
				((MainWindow)_mainWindow).grdValidations.Visibility = Visibility.Visible;
				((MainWindow)_mainWindow).ctlValidationControl.SetValidationData(_validationData);
				((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(22);
			}
			else
			{
				((MainWindow)_mainWindow).grdValidations.Visibility = Visibility.Visible;
				((MainWindow)_mainWindow).ctlValidationControl.SetValidationData(_validationData);
				((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(150);
			}

			_initialPartUC.HorizontalAlignment = HorizontalAlignment.Left;
			_initialPartUC.VerticalAlignment = VerticalAlignment.Top;
			
			_initialPartUC.Effect = GetDropShadowEffect();

            ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Visible;

			((MainWindow)_mainWindow).SetPart(_initialPart);
			string dbname = string.Format("{0} {1}", Utility.Cache.DBName.Trim(), Utility.Cache.DeploymentVersion.Trim()).Trim();
			if (dbname.Length > 0)
				dbname = "[" + dbname + "]";

			// The profile comes from the first User row of the session info.
			long profileID = Utility.Cache.GetSessionInfo().User[0].ProfileID;

			string bufferWindowUserName;
			string windowUserName;
			// When the active user was switched, the name shown becomes "original as current".
			if (Utility.Cache.IsActiveUserChanged(out bufferWindowUserName,out windowUserName))
				windowUserName = string.Format("{0} as {1}", bufferWindowUserName, windowUserName);

			// WindowTitleFormat receives, in order, the part title, database name, deployment
			// version, user name, profile name and the cached ReleaseName value.
			_mainWindow.Title = string.Format(Utility.Cache.WindowTitleFormat, InitialPart.PartTitle, 
				Utility.Cache.DBName, Utility.Cache.DeploymentVersion, windowUserName,
				Utility.Cache.GetProfileInfo(profileID, false).Profile[0].Name, Utility.Cache.GetValue("ReleaseName"));

			((MainWindow)_mainWindow).Viewer = this;

			_mainWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(_mainWindow_IsVisibleChanged);
			_mainWindow.Loaded += new RoutedEventHandler(_mainWindow_Loaded);

			if (InitialPart is ISupportHeader)
				((MainWindow)_mainWindow).headerContent.Content = ((ISupportHeader)InitialPart).GetHeaderContent();

			// The initial part takes index 0 of OpenParts, which ValidationDoubleClick and the
			// Count > 1 checks elsewhere depend on.
			OpenParts.Add((UserControl)InitialPart);
			_activePart = InitialPart;

			_mainWindow.Closed += new EventHandler(_mainWindow_Closed);

			// Registration lets _mainWindow_Closed count the viewers still sharing this
			// dispatcher.
			ViewerBase.RegisteredViewers.Add(this);
		}

		/// <summary>
		/// Tears the viewer down: it unregisters first so the dispatcher query below no longer
		/// counts this viewer, then detaches handlers and nulls all window and part references,
		/// after which most members that cast _mainWindow must not be called.
		/// </summary>
		void _mainWindow_Closed(object sender, EventArgs e)
		{
			ViewerBase.RegisteredViewers.Remove(this);

			((MainWindow)_mainWindow).controlContainer.Children.Clear();
            

			if (_initialPart != null)
				_initialPart.PartTitleChanged -= new EventHandler(Part_TitleChanged);

			OpenParts.Clear();

			_mainWindow.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(_mainWindow_IsVisibleChanged);
			_mainWindow.Loaded -= new RoutedEventHandler(_mainWindow_Loaded);
			_mainWindow.Closed -= new EventHandler(_mainWindow_Closed);

			//is this the last viewer currently open? if so, close dispatcher 
			if (IsOnOwnThread && (from x in RegisteredViewers where x._mainWindow.Dispatcher == _mainWindow.Dispatcher select x).Count() == 0)
			{
				// Only when this viewer runs on its own thread and no other registered viewer uses
				// the same dispatcher is that thread's dispatcher shut down.
				_mainWindow.Dispatcher.InvokeShutdown();
			}

			_mainWindow = null;
			_initialPart = null;
			_initialPartUC = null;
			_activePart = null;
			_validationData = null;
			_openParts = null;
			_manager = null;
		}

		void _mainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			if (_isLoaded)
				return;

			_isLoaded = true;
			OnLoaded();
		}

		void _mainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			OnVisibleChanged();
		}

		/// <summary>
		/// Reports false once the window has closed, because _mainWindow is nulled on close.
		/// </summary>
		public override bool IsViewerVisible
		{
			get
			{
				if (_mainWindow == null)
					return false;

				return _mainWindow.IsVisible;
			}
		}

		/// <summary>
		/// Runs BringToTop through the window's own dispatcher so it executes on the thread that
		/// owns the window.
		/// </summary>
		public override void BringIntoView()
		{
			if (_mainWindow != null)
                _mainWindow.Dispatcher.Invoke(new Action(((MainWindow)_mainWindow).BringToTop));
		}

		public override void ShowDockWindow(DOCKINFO DockInfo, object Content)
		{
			throw new NotImplementedException();
		}

		public override void AddToolbar(params ToolBarInfo[] ToolbarInfo)
		{
			throw new NotImplementedException();
		}

		public override void RemoveToolbar(params ToolBarInfo[] ToolbarInfo)
		{
			throw new NotImplementedException();
		}

		public override bool AllowSave
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public override bool AllowNew
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public override bool AllowOpen
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public override bool AllowPrint
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public override bool AllowSaveAs
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public override BRIVOVEX.Core.Part.IPart GetActivePart()
		{
			return _activePart;
		}

		/// <summary>
		/// Default radius 2 is used by every caller in this class.
		/// </summary>
		public static BlurEffect GetBlurEffect(double radius = 2)
		{
			BlurEffect blurEffect = new BlurEffect();
			blurEffect.Radius = radius;
			return blurEffect;
		}

		/// <summary>
		/// Returns null, so every assignment of this result clears an element's Effect.
		/// </summary>
		public static DropShadowEffect GetDropShadowEffect()
		{
			return null;
		}

		/// <summary>
		/// Stores the path for windows created later and applies it at once when a window already
		/// exists.
		/// </summary>
		public override void SetIcon(string IconPath)
		{
			_iconPath = IconPath;
			if (_mainWindow != null)
				((MainWindow)_mainWindow).SetIcon(_iconPath);
		}

		public override void SetWatermark(string watermarkText, WatermarkFormatting watermarkFormatting = null)
		{
			((MainWindow)_mainWindow).SetWatermark(watermarkText, watermarkFormatting);
		}

		/// <summary>
		/// Always stores the data and updates the control; with autoShowLogic, a null or empty set
		/// shrinks the row to the 22-pixel strip and a non-empty set grows it to 150, resizing the
		/// window to match.
		/// </summary>
		public override void SetValidationData(dsdValidation validationData, bool autoShowLogic)
		{
			_validationData = validationData;

			if (_mainWindow != null)
			{
				((MainWindow)_mainWindow).ctlValidationControl.SetValidationData(validationData);
				if (autoShowLogic)
				{
					if (_validationData == null || _validationData.Validation.Count == 0)
					{
						((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(22);
						AdjustWindowForValidations(WindowValidationAdjustment.Shrink);
					}
					else
					{
						((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(150);
						AdjustWindowForValidations(WindowValidationAdjustment.Grow);
					}
				}
			}

		}

		public void ClearValidationData()
		{
			((MainWindow)_mainWindow).ctlValidationControl.ClearValidationData();
		}

		public override void ResizeMainWindow()
		{
			((MainWindow)_mainWindow).ResizeMainWindow();
		}

		/// <summary>
		/// The initial part has no PopupContainer ancestor, so it is left alone.
		/// </summary>
		public override void ResizePart(IPart Part)
		{
			//find the PopupContainer that contains this Part
            PopupContainer cont = UIHelper.TryFindParent<PopupContainer>((DependencyObject)Part);
			if (cont == null)
				return;

			cont.ResizePopupContainer();
		}
                
		public override void AdjustWindowForValidations(WindowValidationAdjustment WinValAdj = WindowValidationAdjustment.None)
		{
			((MainWindow)_mainWindow).AdjustWindowForValidations(WinValAdj);
		}

		public override void DirtyMainWindow(params System.Data.DataSet[] dirtyDataSets)
		{
			((MainWindow)_mainWindow).DirtyMainWindow(dirtyDataSets);
		}

		public override void UnDirtyMainWindow()
		{
			((MainWindow)_mainWindow).UnDirtyMainWindow();
		}


		/// <summary>
		/// Raises the row to at least 150 pixels; a row already taller keeps its height.
		/// </summary>
		public override void ShowValidationWindow()
		{
			((MainWindow)_mainWindow).grdValidations.Visibility = Visibility.Visible;

			if (((MainWindow)_mainWindow).grdValidationRow.Height.Value < 150)
				((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(150);

		}

		/// <summary>
		/// Sets the strip height before collapsing, so a later ShowValidationWindow starts from 22
		/// and grows to 150.
		/// </summary>
		public override void HideValidationWindow()
		{
			((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(22);
			((MainWindow)_mainWindow).grdValidations.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Unlike HideValidationWindow, leaves the panel visible as a 22-pixel strip.
		/// </summary>
		public override void MinimizeValidationWindow()
		{
			((MainWindow)_mainWindow).grdValidationRow.Height = new GridLength(22);
		}

		/// <summary>
		/// Shows a message box with the Data of each help row typed "MsgBox", in row order, then
		/// asks the initial part at index 0 to focus the validation if it supports that.
		/// </summary>
		public override void ValidationDoubleClick(dsdValidation.ValidationRefRow valRefRow)
		{

			foreach (dsdValidation.ValidationHelpRow helpRow in valRefRow.ValidationRow.GetValidationHelpRows())
			{
				if (helpRow.Type == "MsgBox")
				{
					Utility.MsgBox.MsgBox.Show(helpRow.Data);

				}

			}

			if (OpenParts[0] is ISupportValidationFocus)
				((ISupportValidationFocus)OpenParts[0]).SetFocusToValidation(valRefRow);
		}

		public override void RefreshValidations()
		{
			((MainWindow)_mainWindow).RefreshValidations();
		}

		private delegate bool delFocus();

		/// <summary>
		/// Setting busy turns off expander and panel-bar animations in every open part and disables
		/// the header content; clearing it turns both back on.
		/// </summary>
		public override bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				_isBusy = value;
				DisableRadExpanderAnimation(value);

				((MainWindow)_mainWindow).headerContent.IsEnabled = !value;
			}
		}

		/// <summary>
		/// Blurs or unblurs the top layer with the same top-layer choice as ShowPart_InMainWindow,
		/// but leaves IsEnabled unchanged.
		/// </summary>
		public override void BlurWindow( bool blur)
		{
			if(blur)
			{
				// Blur the current top layer
				if (OpenParts.Count > 1)
				{
                    ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].Effect = GetBlurEffect();
				}
				else
				{
					_initialPartUC.Effect = GetBlurEffect();
                    ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Hidden;
				}
			}
			else
			{
				if (OpenParts.Count > 1)
				{
                    ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].Effect = GetDropShadowEffect();
				}
				else
				{
					_initialPartUC.Effect = GetDropShadowEffect();
                    ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Searches the visual tree of each part in OpenParts, so popout parts are not touched.
		/// </summary>
		private void DisableRadExpanderAnimation(bool disable)
		{
			foreach (UserControl part in OpenParts)
			{
				foreach (RadExpander exp in UIHelper.FindVisualChildren<RadExpander>(part))
					AnimationManager.SetIsAnimationEnabled(exp, !disable);

				foreach (RadPanelBarItem item in UIHelper.FindVisualChildren<RadPanelBarItem>(part))
					AnimationManager.SetIsAnimationEnabled(item, !disable);

			}
		}

		/// <summary>
		/// Effects in place before BlurWindows blurred each element, keyed by element so they can
		/// be put back on unblur.
		/// </summary>
		private Dictionary<UIElement, Effect> _prevEffects = new Dictionary<UIElement, Effect>();

		/// <summary>
		/// Blurring clears the saved map first, so repeated blur calls do not hit duplicate keys,
		/// though the second call then saves the blur as the previous effect. Unblurring restores
		/// only elements present in the map, at ContextIdle priority, then empties it; an unblur
		/// without a prior blur changes nothing.
		/// </summary>
		public override void BlurWindows(bool blur)
		{

			if (blur)
			{
				// remove effects, keep track of the bottom layer
				_prevEffects.Clear();

				_prevEffects.Add(_mainWindow, _mainWindow.Effect);
				_mainWindow.Effect = GetBlurEffect();
				// A synchronous Invoke of an empty delegate at Render priority waits until the
				// dispatcher has processed queued work down to that priority, so the blur is drawn
				// before this method returns.
				_mainWindow.Dispatcher.Invoke(DispatcherPriority.Render, _emptyDelegate);

				//remove effects on all children
				foreach (var o in ((MainWindow)_mainWindow).controlContainer.Children)
				{
					PopupContainer popup = o as PopupContainer;
					if (popup != null)
					{
						_prevEffects.Add(popup, popup.Effect);
						popup.Effect = GetBlurEffect();
						popup.Dispatcher.Invoke(DispatcherPriority.Render, _emptyDelegate);
					}
				}
			}
			else
			{
				// restore effects

				if(_prevEffects.ContainsKey(_mainWindow))
                    _mainWindow.Dispatcher.Invoke(DispatcherPriority.ContextIdle,
   			        new Action(
                        delegate
                        {
                            _mainWindow.Effect = _prevEffects[_mainWindow];
                        })
                    );

				//set all children effects back
				foreach (var o in ((MainWindow)_mainWindow).controlContainer.Children)
				{
					PopupContainer popup = o as PopupContainer;
					if (popup != null && _prevEffects.ContainsKey(popup))
						popup.Dispatcher.Invoke(DispatcherPriority.ContextIdle,
                            new Action(() => popup.Effect = _prevEffects[popup])
                        );
				}
				_prevEffects.Clear();
			}
		}

		/// <summary>
		/// No-op used only to flush the dispatcher queue in BlurWindows.
		/// </summary>
		private static Action _emptyDelegate = delegate { };

	}

}
