/*
 * Shows an initial part in its own main window and stacks further parts over it as popup frames,
 * implementing the viewer contract for that window. Show or ShowDialog must run first:
 * InitWindowSettings builds the window, puts the initial part at the bottom and registers the
 * viewer. Each ShowPart disables and blurs the current top layer, then pushes a new PopupContainer
 * onto both the window's control container and OpenParts, so the last child is the topmost popup.
 * Closing goes top-down: ClosePart asks the part's frame to cancel or commit, the frame raises
 * Close, and popupCont_Close pops it and re-enables the layer beneath. Closing the window
 * unregisters the viewer and clears its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using GalaSoft.MvvmLight.Messaging;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Viewer.PopupViewer
{
    public class PopupViewer : ViewerBase
    {
        /// <summary>
        /// _initialPart and _initialPartUC hold the same base part, once as IPart and once as a
        /// control; both are null before InitWindowSettings and after the window closes.
        /// </summary>
        private IPart _initialPart = null;
        private UserControl _initialPartUC = null;
        /// <summary>
        /// Part on top of the stack, returned by GetActivePart.
        /// </summary>
        private IPart _activePart = null;
        /// <summary>
        /// Makes OnLoaded run at most once for this viewer instance.
        /// </summary>
        private bool _isLoaded = false;

        public PopupViewer(ManagerBase Manager)
            : base(Manager)
        {
        }

        /// <summary>
        /// Popout windows are not offered by this viewer; every call throws.
        /// </summary>
        public override void ShowPopout(Grid parent, string title, string iconPath, Button popoutButton, params string[] descendants)
        {
            throw new NotSupportedException();
        }
    
        public override void ShowPart(IPart Part, MessageBoxButton? button = MessageBoxButton.OKCancel, MessageBoxResult defaultResult = MessageBoxResult.None, bool defaultSpecified = false)
        {
            // Popups can only stack on a window already opened through Show or ShowDialog, and
            // both fields are cleared again when that window closes.
            if (_mainWindow == null || _initialPart == null)
                throw new ApplicationException("The viewer is not currently shown or does not have a part associated yet.");
            if (!(Part is UserControl))
                throw new ArgumentException("The IPart passed must be of type UserControl");

            Part.PartTitleChanged += new EventHandler(Part_TitleChanged);

            // OpenParts includes the base part, so a count above 1 means a popup is already on
            // top. That frame, the container's last child, is disabled and blurred; otherwise the
            // base part is, and the window's shadow is hidden.
            if (OpenParts.Count > 1)
            {
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count-1].IsEnabled = false;

                //apply the blur to the most recently added popup
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count-1].Effect = GetBlurEffect();                
            }
            else
            {
                _initialPartUC.IsEnabled = false;

                //apply only the blur to the base partS
                _initialPartUC.Effect = GetBlurEffect();

                ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Hidden;
            }

            PopupContainer popupCont = new PopupContainer();          
            popupCont.Effect = GetDropShadowEffect();            
            UserControl userCont = (UserControl)Part;
            userCont.HorizontalAlignment = HorizontalAlignment.Left;
            userCont.VerticalAlignment = VerticalAlignment.Top;
            
            // The frame starts at the full visible area of the scroll container, and its Loaded
            // handler later shrinks it to fit the part.
            popupCont.Width = ((MainWindow)_mainWindow).scrollContainer.ViewportWidth;
            popupCont.Height = ((MainWindow)_mainWindow).scrollContainer.ViewportHeight;

            popupCont.SetPart(Part);
            popupCont.Close += new EventHandler(popupCont_Close);
            popupCont.txtTitle.Text = Part.PartTitle;

            ((MainWindow)_mainWindow).controlContainer.Children.Add(popupCont);
            // Pushed right after the frame is added, so OpenParts and the container's children
            // stay in the same order; popupCont_Close relies on this.
            OpenParts.Add((UserControl)Part);
            _activePart = Part;
        }

        /// <summary>
        /// Searches in stacking order from the base part up, returning the lowest open part of type
        /// T, or default(T) when none matches.
        /// </summary>
        public override T GetOpenPartOfType<T>()
        {
            foreach (UserControl part in OpenParts)
            {
                if (part is T)
                    return (T)(object)part;
            }

            return default(T);
        }

        /// <summary>
        /// Closes every part stacked above the given one, topmost first, because popupCont_Close
        /// throws if any frame but the last is closed. E.g. with OpenParts [A, B, C, D] and part B,
        /// i is 1, so D and then C are closed. Returns false at the first part that refuses,
        /// leaving it and everything below open; returns true when the part is not open at all.
        /// </summary>
        public override bool CloseChildParts(IPart part, bool cancel)
        {
            UserControl control = null;
            int i;
            for (i = 0; i < OpenParts.Count; i++)
            {
                if ((object)OpenParts[i] == (object)part)
                {
                    control = OpenParts[i];
                    break;
                }
            }

            //get out of here if part is not open at all
            if (control == null)
                return true;

            //look starting with next greater index for anybody else to close
            for (int j = OpenParts.Count-1; j > i; j--)
            {
                if (!ClosePart((IPart)OpenParts[j], cancel))
                    return false;
            }

            return true;
        }

        public override bool ClosePart(IPart Part, bool Cancel)
        {
            // The base part sits in the main window rather than in a frame, so no PopupContainer
            // is found for it. Closing it closes the whole window, and the Cancel flag is not used
            // in that case.
            PopupContainer popupCont = UIHelper.TryFindParent<PopupContainer>((DependencyObject)Part);

            //if we didn't get a PopupContainer as parent, this is the base part and the window should close
            if (popupCont == null)
            {
                ((MainWindow)_mainWindow).Close();
                return true;
            }

            // The frame's Cancel or Commit returns false if the part refuses to close; on success
            // it raises Close, which pops the frame.
            if (Cancel)
                return popupCont.Cancel();
            else
                return popupCont.Commit();
        }

        /// <summary>
        /// Closes the manager given to the constructor, when one is set.
        /// </summary>
        public override void CloseManager()
        {
            if (Manager != null)
                Manager.Close();
        }

        /// <summary>
        /// A title change on the base part retitles the window, and one on a popup part retitles
        /// its frame's title text. A child of the container that is itself the sender also retitles
        /// the window.
        /// </summary>
        private void Part_TitleChanged(object sender, EventArgs e)
        {
            if (sender == (object)_initialPart)
                ((MainWindow)_mainWindow).Title = ((IPart)sender).PartTitle;

            foreach (UIElement element in ((MainWindow)_mainWindow).controlContainer.Children)
            {
                if (element is PopupContainer && ((PopupContainer)element).content.Content == sender)
                {
                    ((PopupContainer)element).txtTitle.Text = ((IPart)sender).PartTitle;
                }
                else if (sender == element)
                {
                    ((MainWindow)_mainWindow).Title = ((IPart)sender).PartTitle;
                }
            }
        }
    
        private void popupCont_Close(object sender, EventArgs e)
        {
            // Frames must close in stacking order; closing one with popups still above it throws
            // here.
            UIElement popupContPopped = ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1];
            if (popupContPopped != (UIElement)sender)
                throw new ApplicationException("A parent control was closed prior to all children being closed.");

            IPart partRemoved = (IPart)((PopupContainer)popupContPopped).content.Content;

            // Both stacks are popped together, keeping OpenParts and the container's children
            // aligned.
            OpenParts.Remove((UserControl)partRemoved);
            ((MainWindow)_mainWindow).controlContainer.Children.Remove(popupContPopped);

            ((PopupContainer)popupContPopped).Close -= new EventHandler(popupCont_Close);

            // Unsubscribing with a new delegate works because delegates are equal when their
            // target and method match, so this drops the handler that ShowPart added.
            if (((PopupContainer)popupContPopped).content.Content is IPart)
                partRemoved.PartTitleChanged -= new EventHandler(Part_TitleChanged);

            // If popups remain above the base part, the new top frame becomes active and enabled
            // again. Its Effect is set to null, since GetDropShadowEffect returns null, which
            // removes the blur from ShowPart. Otherwise the base part gets the same treatment and
            // the window's shadow is shown again.
            if (OpenParts.Count > 1)
            {
                _activePart = (IPart)((PopupContainer)((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1]).content.Content;
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].IsEnabled = true;
                ((MainWindow)_mainWindow).controlContainer.Children[((MainWindow)_mainWindow).controlContainer.Children.Count - 1].Effect = GetDropShadowEffect();
            }
            else
            {
                _activePart = _initialPart;

                //add just shadow back to initial part uc
                _initialPartUC.Effect = GetDropShadowEffect();

                ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Visible;

                _initialPartUC.IsEnabled = true;
            }
        }

        public override void ResizeMainWindow()
        {
            ((MainWindow)_mainWindow).ResizeMainWindow();
        }

        public override void AdjustWindowForValidations(WindowValidationAdjustment WinValAdj = WindowValidationAdjustment.None)
        {
            return;
        }

        public override void DirtyMainWindow(params DataSet[] dirtyDataSets)
        {
            ((MainWindow)_mainWindow).DirtyMainWindow(dirtyDataSets);
        }

        public override void UnDirtyMainWindow()
        {
            ((MainWindow)_mainWindow).UnDirtyMainWindow();
        }

        /// <summary>
        /// Returns as soon as the window is shown, without waiting for it to close.
        /// </summary>
        public override void Show(IPart InitialPart)
        {
            InitWindowSettings(InitialPart);

            ((MainWindow)_mainWindow).Show();
        }

        /// <summary>
        /// ShowDialog blocks until the window closes, so the dirty state, watermark and size are
        /// applied before it is called.
        /// </summary>
        public override void ShowDialog(IPart InitialPart, DataSet[] dirtyDataSets = null, string watermarkString = "", WatermarkFormatting watermarkFormatting = null)
        {
            InitWindowSettings(InitialPart);

            ((MainWindow)_mainWindow).DirtyMainWindow(dirtyDataSets);
            ((MainWindow)_mainWindow).SetWatermark(watermarkString, watermarkFormatting);
            ((MainWindow)_mainWindow).ResizeMainWindow();
            ((MainWindow)_mainWindow).ShowDialog();
        }

        public override void ShowDialog(IPart InitialPart)
        {
            InitWindowSettings(InitialPart);

            ((MainWindow)_mainWindow).ResizeMainWindow();
            ((MainWindow)_mainWindow).ShowDialog();
        }

        /// <summary>
        /// Must run before any popup can be shown, and each call creates a new window. Window sizes
        /// come from the part's sizes plus 10. An unset Height or Width is NaN, and NaN &gt; 0 is
        /// false, so unset sizes are skipped. E.g. a part 800 wide opens a window 810 wide.
        /// </summary>
        private void InitWindowSettings(IPart InitialPart)
        {
            if (!(InitialPart is UserControl))
                throw new ArgumentException("The IPart passed must be of type UserControl");
            InitialPart.PartTitleChanged += new EventHandler(Part_TitleChanged);

            _initialPart = InitialPart;
            _initialPartUC = (UserControl)InitialPart;

            _mainWindow = new MainWindow();
            if (_initialPartUC.MinHeight > 0)
                _mainWindow.MinHeight = _initialPartUC.MinHeight + 10;
            if (_initialPartUC.MinWidth > 0)
                _mainWindow.MinWidth = _initialPartUC.MinWidth + 10;
            if (_initialPartUC.Height > 0)
                _mainWindow.Height = _initialPartUC.Height + 10;
            if (_initialPartUC.Width > 0)
                _mainWindow.Width = _initialPartUC.Width + 10;

            _initialPartUC.HorizontalAlignment = HorizontalAlignment.Left;
            _initialPartUC.VerticalAlignment = VerticalAlignment.Top;

            _initialPartUC.Effect = GetDropShadowEffect();
            ((MainWindow)_mainWindow).shadow.Visibility = Visibility.Visible;

            ((MainWindow)_mainWindow).initialControlContainer.Children.Add(_initialPartUC);
            ((MainWindow)_mainWindow).Title = InitialPart.PartTitle;

            ((MainWindow)_mainWindow).Viewer = this;

            ((MainWindow)_mainWindow).IsVisibleChanged += _mainWindow_IsVisibleChanged;
            ((MainWindow)_mainWindow).Loaded += _mainWindow_Loaded;
        
            // The base part is the first entry in OpenParts, and popups are pushed after it.
            OpenParts.Add(_initialPartUC);
            _activePart = InitialPart;

            ((MainWindow)_mainWindow).Closed += new EventHandler(_mainWindow_Closed);

            ViewerBase.RegisteredViewers.Add(this);
        }

        /// <summary>
        /// Unregistering comes first so that the dispatcher check below counts only other viewers.
        /// </summary>
        private void _mainWindow_Closed(object sender, EventArgs e)
        {
            ViewerBase.RegisteredViewers.Remove(this);

            //move controls back
            ((MainWindow)_mainWindow).controlContainer.Children.Clear();
            ((MainWindow)_mainWindow).initialControlContainer.Children.Clear();

            if (_initialPart != null)
                _initialPart.PartTitleChanged -= Part_TitleChanged;
            OpenParts.Clear();

            ((MainWindow)_mainWindow).IsVisibleChanged -= _mainWindow_IsVisibleChanged;
            ((MainWindow)_mainWindow).Loaded -= _mainWindow_Loaded;
            ((MainWindow)_mainWindow).Closed -= _mainWindow_Closed;

            // When this viewer runs on its own thread, that thread's dispatcher is shut down once
            // no registered viewer still uses it.
            if (IsOnOwnThread && ViewerBase.RegisteredViewers.Where(x => x._mainWindow.Dispatcher == this._mainWindow.Dispatcher).Count() == 0)
            {
                //kill dispatcher if this is the last viewer on the thread
                _mainWindow.Dispatcher.InvokeShutdown();
            }

            // With these cleared, IsViewerVisible reports false, ShowPart throws, and the members
            // that check for a window skip their work.
            _mainWindow = null;
            _initialPart = null;
            _initialPartUC = null;
            _activePart = null;
            
        }

        void _mainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnVisibleChanged();
        }

        private void _mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            OnLoaded();
        }

        public override bool IsViewerVisible
        {
            get
            {
                if (_mainWindow == null)
                    return false;

                return ((MainWindow)_mainWindow).IsVisible;
            }
        }

        public override void BringIntoView()
        {
            // Runs BringToTop synchronously on the window's dispatcher, so callers on other
            // threads can use it; nothing happens when no window is open.
            if (_mainWindow != null)
                ((MainWindow)_mainWindow).Dispatcher.Invoke(new Action(((MainWindow)_mainWindow).BringToTop));
        }

        public override void ShowDockWindow(DOCKINFO DockInfo, object Content)
        {
            ((MainWindow)_mainWindow).ShowDockWindow(DockInfo, Content);
        }

        public override void AddToolbar(params ToolBarInfo[] ToolbarInfo)
        {
            // Marshals the toolbar change onto the window's thread and waits for it to finish.
            if (_mainWindow != null)
                _mainWindow.Dispatcher.Invoke(new Action<ToolBarInfo[]>(((MainWindow)_mainWindow).AddToolbarInfo), new object[] { ToolbarInfo });
        }

        public override void RemoveToolbar(params ToolBarInfo[] ToolbarInfo)
        {
            if (_mainWindow != null)
                _mainWindow.Dispatcher.Invoke(new Action<ToolBarInfo[]>(((MainWindow)_mainWindow).RemoveToolbarInfo), new object[] { ToolbarInfo });
        }

        /// <summary>
        /// These flags are stored on the window, so reading or setting them needs an open window.
        /// </summary>
        public override bool AllowSave
        {
            get { return ((MainWindow)_mainWindow).AllowSave; }
            set { ((MainWindow)_mainWindow).AllowSave = value; }
        }

        public override bool AllowNew
        {
            get { return ((MainWindow)_mainWindow).AllowNew; }
            set { ((MainWindow)_mainWindow).AllowNew = value; }
        }

        public override bool AllowOpen
        {
            get { return ((MainWindow)_mainWindow).AllowOpen; }
            set { ((MainWindow)_mainWindow).AllowOpen = value; }
        }

        public override bool AllowPrint
        {
            get { return ((MainWindow)_mainWindow).AllowPrint; }
            set { ((MainWindow)_mainWindow).AllowPrint = value; }
        }

        public override bool AllowSaveAs
        {
            get { return ((MainWindow)_mainWindow).AllowSaveAs; }
            set { ((MainWindow)_mainWindow).AllowSaveAs = value; }
        }

        public override IPart GetActivePart()
        {
            return _activePart;
        }

        /// <summary>
        /// Returns a new effect with radius 2 on each call, so each blurred layer gets its own
        /// instance.
        /// </summary>
        public static BlurEffect GetBlurEffect()
        {
            BlurEffect effect = new BlurEffect();
            effect.Radius = 2;
            return effect;
        }

        /// <summary>
        /// Returns null, so assigning the result to Effect clears any effect on the element; this
        /// is how closing a popup removes the blur.
        /// </summary>
        public static DropShadowEffect GetDropShadowEffect()
        {
            return null;
        }

        public override void SetIcon(string IconPath)
        {
            //do nothing
            return;
        }

        public override void SetWatermark(string watermarkText, WatermarkFormatting watermarkFormatting = null)
        {
            return;
        }

        public override void SetValidationData(dsdValidation validationData, bool autoShowLogic)
        {
            return;
        }

        public override void ShowValidationWindow()
        {
            //do nothing
            return;
        }

        public override void HideValidationWindow()
        {
            //do nothing
            return;
        }

        public override void MinimizeValidationWindow()
        {
            //do nothing
            return;
        }

        public override void ResizePart(IPart Part)
        {
            return;
        }

        public override void ValidationDoubleClick(dsdValidation.ValidationRefRow valRefRow)
        {
            return;
        }

        public override void RefreshValidations()
        {
            return;
        }

        public override bool IsBusy
        {
            get;
            set;
        }

        public override void BlurWindow(bool blur)
        {
            return;
        }

        public override void BlurWindows(bool blur)
        {
            return;
        }

        private delegate bool delFocus();
    }
}
