/*
 * Presents views as RadPane tabs inside a Telerik RadDocking control that may sit in a RadWindow.
 * ShowView wraps a view in a scrolling UserControl whose DataContext is the view-model, and
 * FindView locates panes by that DataContext, so each view-model instance gets one pane. CloseView
 * stores a cancel flag and hides the pane. Docking_PreviewClose passes that flag to an
 * ISupportClose view-model and keeps the pane open on refusal. InitialView and InitialViewModel
 * open the first view from XAML, and closing the parent window first tries to close every view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.TreeView;
using Telerik;
using System.Windows.Threading;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.MVPVM
{
    /// <summary>
    /// PresenterMDI.xaml 的交互逻辑
    /// </summary>
    public partial class PresenterMDI : UserControl, IPresenter
    {


        #region Public Methods

        public PresenterMDI()
        {
            InitializeComponent();
        }
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Subscribes to PreviewClosed of the hosting RadWindow once the control has a
            // RadWindow ancestor.
            RadWindow window = this.FindParent<RadWindow>();
            if (window != null)
                window.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(ParentWindow_PreviewClosed);
        }

        private void ParentWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            RadWindow rw = (RadWindow)sender;
            // Only panes whose Content is a UserControl are considered; both ShowView overloads
            // give their panes such content.
            var views = from x in this.Docking.Panes
                        where x.Content is UserControl
                        select x;

            foreach (RadPane item in views)
            {
                // The first view that refuses to close cancels the window close and ends the loop,
                // leaving the remaining views untouched.
                if (!CloseView(((UserControl)item.Content).DataContext, false))
                {
                    e.Cancel = true;
                    return;
                }
            }
            // The handler is removed only after every view closed, so a cancelled window close
            // keeps it for the next attempt.
            rw.PreviewClosed -= ParentWindow_PreviewClosed;
        }

        public static readonly DependencyProperty InitialViewProperty =
        DependencyProperty.Register("InitialView", typeof(UserControl),
        typeof(PresenterMDI), new FrameworkPropertyMetadata(
        new PropertyChangedCallback(OnInitialViewPropertyChanged)));
        public UserControl InitialView
        {
            get { return (UserControl)GetValue(InitialViewProperty); }
            set { SetValue(InitialViewProperty, value); }
        }
        private static void OnInitialViewPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            PresenterMDI presenter = (PresenterMDI)source;
            // Shows the new view for its own DataContext; the cast requires a UserControl. Setting
            // InitialView to a view whose DataContext is vm opens one pane, and showing again for
            // the same vm reactivates that pane.
            presenter.ShowView(e.NewValue, ((UserControl)e.NewValue).DataContext);
        }
        public static readonly DependencyProperty ValidationControlDataContextProperty =
        DependencyProperty.Register("ValidationControlDataContext", typeof(object),
        typeof(PresenterMDI), new FrameworkPropertyMetadata(
        new PropertyChangedCallback(OnValidationControlDataContextPropertyChanged)));
        public object ValidationControlDataContext
        {
            get { return (object)GetValue(ValidationControlDataContextProperty); }
            set { SetValue(ValidationControlDataContextProperty, value); }
        }
        private static void OnValidationControlDataContextPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            PresenterMDI presenter = (PresenterMDI)source;
        }
        public static readonly DependencyProperty InitialViewModelProperty =
        DependencyProperty.Register("InitialViewModel", typeof(object),
        typeof(PresenterMDI), new FrameworkPropertyMetadata(
        new PropertyChangedCallback(OnInitialViewModelPropertyChanged)));
        public object InitialViewModel
        {
            get { return (object)GetValue(InitialViewModelProperty); }
            set { SetValue(InitialViewModelProperty, value); }
        }
        private static void OnInitialViewModelPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            PresenterMDI presenter = (PresenterMDI)source;
            // Nothing is shown until InitialView is set; after that, the existing InitialView is
            // shown for the new view-model.
            if (((PresenterMDI)source).InitialView != null)
                presenter.ShowView(((PresenterMDI)source).InitialView, e.NewValue);
        }
        #endregion

        #region Private Methods

        public void RefreshAllActiveViews()
        {
            // Cycling DataContext to null and back forces all bindings in each view to re-evaluate
            // against the same view-model.
            var activePanes = from x in Docking.Panes
                              where x.Content is UserControl && ((UserControl)x.Content).DataContext != null
                              select x;
            foreach (RadPane item in activePanes)
            {
                UserControl view = (UserControl)item.Content;
                object dataContext = view.DataContext;
                view.DataContext = null;
                view.DataContext = dataContext;
            }
        }
        #endregion


        #region IPresenter Members

        public void ShowView(UserControl view)
        {
            RadPaneGroup group = null;
            if (Docking.ActivePane != null)
            {
                group = Docking.ActivePane.Parent as RadPaneGroup;
            }
            // Falls back to DocHost when no pane is active or the active pane is not in a
            // RadPaneGroup.
            if (group == null)
            {
                group = DocHost;
            }
            // Reactivates the pane already showing this view's DataContext instead of opening a
            // duplicate.
            RadPane pane = this.FindView(view.DataContext);
            if (pane != null)
            {
                if (pane.IsHidden) pane.IsHidden = false;
                pane.IsActive = true;
                return;
            }
            pane = new MDIViewPane();
            pane.DataContext = view.DataContext;
            pane.CanDockInDocumentHost = true;
            // The view itself is the pane's Content, so FindView matches it through
            // view.DataContext.
            pane.Content = view;
            pane.CanUserPin = true;
            group.AddItem(pane, DockPosition.Center);
        }

        public void ShowView(object view, object viewModel, bool hideClose = false)
        {
            RadPaneGroup group = null;
            if (Docking.ActivePane != null)
            {
                group = Docking.ActivePane.Parent as RadPaneGroup;
            }

            if (group == null)
            {
                group = DocHost;
            }

            RadPane pane = this.FindView(viewModel);
            if (pane != null)
            {
                if (pane.IsHidden) pane.IsHidden = false;
                pane.IsActive = true;
                return;
            }
            // The view is wrapped in an auto-scrolling ScrollViewer inside a new UserControl whose
            // DataContext is the view-model; FindView depends on that UserControl being the pane's
            // Content.
            ScrollViewer sv = new ScrollViewer();
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            sv.Content = view;
            UserControl uc = new UserControl();
            uc.Content = sv;
            uc.DataContext = viewModel;

            pane = new RadPane();
            pane.CanDockInDocumentHost = true;
            pane.Content = uc;
            pane.Tag = viewModel;
            // With a null view-model the pane cannot be found by FindView or closed through
            // CloseView, and it cannot be closed by the user either. For example, viewModel null
            // with hideClose false still gives CanUserClose false.
            if ((viewModel == null) | hideClose) pane.CanUserClose = false;
            if (view is ViewBase)
            {
                // The header and the title follow the view's Title through a binding, so later
                // title changes appear on the pane.
                Binding viewBinding = new Binding(@"Title") { Source = view };
                pane.SetBinding(RadPane.HeaderProperty, viewBinding);
                pane.SetBinding(RadPane.TitleProperty, viewBinding);

                //set background brush
                object windowBackgroundBrush = System.Windows.Application.Current.TryFindResource(@"Skin_ViewerBackgroundBrush");
                // The brush is applied only when the application defines the resource;
                // SetResourceReference keeps it dynamic, so a later change to the resource
                // restyles the ScrollViewer.
                if (windowBackgroundBrush != null)
                    sv.SetResourceReference(Control.BackgroundProperty, "Skin_ViewerBackgroundBrush");
            }
            // The new pane is added without setting IsActive.
            group.AddItem(pane, DockPosition.Center);
        }

        private RadPane FindView(object viewModel)
        {
            // Null never matches, so panes created with a null view-model are invisible to
            // FindView and CloseView.
            if (viewModel == null) return null;
            // Compares by reference the DataContext of each pane's UserControl Content.
            var view = Docking.Panes.Where(x => x.Content is UserControl && ((UserControl)x.Content).DataContext == viewModel).FirstOrDefault();
            return view;
        }
        /// <summary>
        /// Cancel flag for the next close; Docking_PreviewClose consumes and resets it.
        /// </summary>
        bool _cancelNextClose = false;

        /// <summary>
        /// Close opened pane specified by viewmodel. If view is not opened true will be returned
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="cancel"></param>
        /// <returns></returns>
        public bool CloseView(object viewModel, bool cancel = false)
        {
            RadPane pane = this.FindView(viewModel);
            // A view that is not open is reported as closed.
            if (pane == null) return true;
            _cancelNextClose = cancel;
            pane.IsHidden = true;
            // Returns whether the pane ended up hidden, which ParentWindow_PreviewClosed uses to
            // decide whether to cancel.
            return pane.IsHidden;
        }

        private void Docking_PreviewClose(object sender, StateChangeEventArgs e)
        {
            RadPane item = e.Panes.First();
            // The closing pane's Content is expected to be a UserControl, as both ShowView
            // overloads create it.
            UserControl uc = (UserControl)item.Content;

            if (uc.DataContext is ISupportClose)
            {
                // Close receives the flag stored by CloseView; false marks the event handled and
                // the pane stays open.
                bool closed = ((ISupportClose)uc.DataContext).Close(_cancelNextClose);
                if (!closed) e.Handled = true;
            }

            // The flag is cleared after every close so it applies to a single close.
            _cancelNextClose = false;
        }

        #endregion
    }
}
