/*
 * Hosts view-model-backed views as MDIViewPane tabs inside a Telerik RadDocking control, next to
 * fixed navigation and validation panes. ShowView either reactivates the pane whose DataContext is
 * the given view-model or creates a new pane in DocHost, and FindOpenedView is the
 * reference-equality lookup that ShowView, FindView and CloseView share. CloseView records a
 * discard flag and hides the pane. Docking_PreviewClose passes that flag to the view-model's
 * ViewClosing, cancels the close on refusal, and then clears the flag. The visibility of the
 * navigation and validation panes is exposed as bindable properties that raise PropertyChanged
 * when set or when the pane is closed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.TreeView;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Threading;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.MVPVM
{
    /// <summary>
    /// MDIView.xaml 的交互逻辑
    /// </summary>
    public partial class MDIView : UserControl, IPresenterView, INotifyPropertyChanged
    {
        #region Public Methods
        /// <summary>
        /// Property name to focus once a shown view loads. One field serves all views, so a second
        /// ShowView before the first view loads replaces it, and View_SetFocusField clears it after
        /// use.
        /// </summary>
        private string _focusPropertyName;

        public MDIView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 关闭所有窗体并释放内存＿禁止在窗体内部调用
        /// </summary>
        /// <returns></returns>
        public bool CloseAllViews()
        {
            // The panes are copied into an array first because RemoveFromParent below changes
            // Docking.Panes during the loop. The exact-type test skips navigation, validation and
            // any subclass of MDIViewPane.
            RadPane[] Panes = Docking.Panes.Where(x => x.GetType() == typeof(MDIViewPane)).ToArray();
            foreach (MDIViewPane item in Panes)
            {
                // ViewClosed is called without ViewClosing, so a view-model cannot veto this
                // close.
                if (item.DataContext is IPresenterViewModel)
                    ((IPresenterViewModel)item.DataContext).ViewClosed();
                // Content and DataContext are cleared before removal so the pane no longer
                // references the view or view-model.
                item.Content = null;
                item.DataContext = null;
                item.RemoveFromParent();
            }
            return true;
        }

        public void RefreshAllActiveViews(bool refreshObservableCollections = false)
        {
            // Only MDIViewPanes whose decorator holds a UserControl with a non-null DataContext
            // qualify.
            var activePanes = from x in Docking.Panes
                              where x is MDIViewPane && ((MDIViewPane)x).Decorator.Child is UserControl && ((UserControl)((MDIViewPane)x).Decorator.Child).DataContext != null
                              select x;

            foreach (MDIViewPane item in activePanes)
            {
                AdornerDecorator adorner = item.Decorator;
                object datacontext = ((UserControl)adorner.Child).DataContext;
                ((UserControl)adorner.Child).DataContext = null;
                if (datacontext is PresenterViewModelBase)
                    ((PresenterViewModelBase)datacontext).RefreshBindings(refreshObservableCollections);
                ((UserControl)adorner.Child).DataContext = datacontext;
                // The pane's own DataContext is cycled as well so bindings on the pane
                // re-evaluate. The same object is restored, so FindOpenedView still matches it.
                item.DataContext = null;
                item.DataContext = datacontext;
            }
        }
        public UserControl FindView(object viewModel)
        {
            // Returns the view inside the pane shown for this view-model, or null when no pane
            // matches or its decorator holds no UserControl.
            MDIViewPane pane = this.FindOpenedView(viewModel);
            if (pane != null && FindOpenedView(viewModel).Decorator.Child is UserControl)
                return (UserControl)FindOpenedView(viewModel).Decorator.Child;
            return null;
        }

        public void ShowView(UserControl view, bool canUserCloseView = true, string focusPropertyName = "")
        {
            // When a focus target is given, focus is applied on Loaded, which for a new pane fires
            // after it is added to the group.
            if (!string.IsNullOrEmpty(focusPropertyName))
            {
                _focusPropertyName = focusPropertyName;
                view.Loaded += View_SetFocusField;
            }
            RadPaneGroup group = null;
            if (Docking.ActivePane != null)
            {
                group = Docking.ActivePane.Parent as RadPaneGroup;
            }

            // Every pane created below goes into DocHost, whatever group the active pane is in.
            group = DocHost;
            MDIViewPane pane = this.FindOpenedView(view.DataContext);
            if (pane != null)
            {
                // An already opened view is usually loaded already, so focus is set immediately
                // and retried on its next GotFocus; whichever handler runs first unsubscribes
                // both.
                if (!string.IsNullOrEmpty(focusPropertyName))
                {
                    this._focusPropertyName = focusPropertyName;
                    view.GotFocus += View_SetFocusField;
                    BindingHelper.SetFocusTo(view, focusPropertyName);
                }
                if (pane.IsHidden) pane.IsHidden = false;
                pane.IsActive = true;
            }
            else
            {
                pane = new MDIViewPane();
                pane.DataContext = view.DataContext;
                pane.CanDockInDocumentHost = true;
                // The view sits in the pane's AdornerDecorator rather than in Content, which is
                // why the lookups read Decorator.Child.
                pane.Decorator.Child = view;
                pane.CanUserPin= true;
                // CanUserClose is only turned off here; otherwise the pane keeps its default.
                if (!canUserCloseView) pane.CanUserClose = false;

                group.AddItem(pane, DockPosition.Center);
                pane.IsActive = true;
            }
        }

        private void View_SetFocusField(object sender, RoutedEventArgs e)
        {
            var view = (UserControl)sender;
            // Both subscriptions are removed so focus is set once, whichever event fired.
            view.Loaded -= View_SetFocusField;
            view.GotFocus -= View_SetFocusField;
            BindingHelper.SetFocusTo((UserControl)sender, _focusPropertyName);
            _focusPropertyName = "";
            System.Diagnostics.Debug.WriteLine("Focus to " + _focusPropertyName);
        }
        private MDIViewPane FindOpenedView(object viewModel)
        {
            // A null view-model never matches, so a view without one always opens in a new pane.
            if (viewModel == null) return null;
            // Matches by reference equality over every pane, including the navigation and
            // validation panes; the first match is cast to MDIViewPane.
            var view = Docking.Panes.Where(x => x.DataContext == viewModel).FirstOrDefault();
            return (MDIViewPane)view;
        }
        /// <summary>
        /// Discard request for the next close; Docking_PreviewClose reads and resets it.
        /// </summary>
        bool _discardNextClose = false;
        public bool CloseView(object viewModel, bool discardChanges = false)
        {
            MDIViewPane mdiViewPan = this.FindOpenedView(viewModel);
            // A view that is not open counts as already closed.
            if (mdiViewPan == null) return true;
            _discardNextClose = discardChanges;
            mdiViewPan.IsHidden = true;
            // Only if the pane is still hidden are its references dropped and ViewClosed raised;
            // the return value tells the caller whether the close took effect.
            if (mdiViewPan.IsHidden)
            {
                mdiViewPan.Content = null;
                mdiViewPan.DataContext = null;
                if (viewModel is IPresenterViewModel)
                    ((IPresenterViewModel)viewModel).ViewClosed();
            }
            return mdiViewPan.IsHidden;
        }
        #endregion

        #region Private Methods

        private void Docking_PreviewClose(object sender, Telerik.Windows.Controls.Docking.StateChangeEventArgs e)
        {
            // Only the first pane of the event is checked.
            RadPane item = e.Panes.First();

            if (item is MDIViewPane && item.DataContext is IPresenterViewModel)
            {
                // ViewClosing receives the discard flag set by CloseView. Returning false marks
                // the event handled, which keeps the pane open.
                if (!((IPresenterViewModel)item.DataContext).ViewClosing(_discardNextClose)) e.Handled = true;
                else
                {
                    item.DataContext = null;

                    if (item.Content is AdornerDecorator)
                    {
                        ((AdornerDecorator)item.Content).DataContext = null;
                    }
                }
            }
            // The flag is reset whatever the outcome, so a discard request covers one close only.
            _discardNextClose = false;
        }

        private void Docking_ActivePaneChanged(object sender, ActivePangeChangedEventArgs e)
        {
            if (e.NewPane == null) return;
            object viewModel = e.NewPane.DataContext;
            if (viewModel is PresenterViewModelBase)
            {
                // Selects the activated pane's view-model in nav, but only for
                // PresenterViewModelBase view-models.
                nav.SelectedItem = viewModel;
            }
        }

        #endregion


        #region IPresenter Members

        public void UpdateBindingSources()
        {
            // Updates binding sources in this view's parent window and in every window that window
            // owns; the non-short-circuit | evaluates both comparisons.
            foreach (Window win in Application.Current.Windows)
            {
                var parent = this.ParentOfType<Window>();
                if (win is Window &&
                    (parent == win.Owner | win == parent))
                    BindingHelper.UpdateBindingSources(win);
            }
        }

        #endregion

        #region NavigationTree
        public bool IsValidationVisible
        {
            get
            {
                return !this.validations.IsHidden;
            }
            set
            {
                // Visibility is stored only in the pane's IsHidden, so the getter always reflects
                // the pane itself.
                this.validations.IsHidden = !value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsValidationVisible"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void Docking_Close(object sender, StateChangeEventArgs e)
        {
            // For the validation or navigation pane, closing only raises PropertyChanged so
            // bindings to the matching visibility property re-read IsHidden; these panes are never
            // removed.
            if (e.Panes.Where(x => x == this.validations).Count() > 0)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsValidationVisible"));
            }
            else
                if (e.Panes.Where(x => x == this.navigation).Count() > 0)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsNavigationVisible"));
            }
            else
            {
                // Any other closed pane is detached from its parent so it does not stay in
                // Docking.Panes.
                foreach (RadPane item in e.Panes)
                {
                    if (item != this.navigation && item != this.validations)
                        item.RemoveFromParent();
                }
            }
        }
        public bool IsNavigationVisible
        {
            get
            {
                return !this.navigation.IsHidden;
            }
            set
            {
                this.navigation.IsHidden = !value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsNavigationVisible"));
            }
        }
    }
}
