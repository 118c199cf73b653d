using BRIVOVEX.Core.Part;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BRIVOVEX.Core.Viewer.PopupViewerLight
{
    /// <summary>
    /// Interaction logic for PopupContainer.xaml
    /// </summary>
    public partial class PopupContainer : UserControl
    {
        private double _loadedPartHeight = 0;
        private double _loadedPartWidth = 0;
        private bool _isLoaded = false;

        /// <summary>
        /// Part Host for PopupContainer
        /// </summary>
        private IPart _part = null;

        /// <summary>
        /// Raised when the popup container is closed.
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// Creates an instance of PopupContainer
        /// </summary>
        public PopupContainer()
        {
            InitializeComponent();

            // The handler removes itself after its first run.
            Loaded += new RoutedEventHandler(ctlPopup_Loaded);
        }

        /// <summary>
        /// Sets the part of the popup container and its properties of the container based on the parameters.
        /// </summary>
        /// <param name="Part">An IPart object.</param>
        /// <param name="button">One of the MessageBoxButton values that specifies which buttons to display. Default value is MessageboxButton.OKCancel</param>
        /// <param name="defaultResult">One of the MessageBoxResult values that specifies the default result of the message box. Default value is MessageBoxResult.None</param>
        /// <param name="defaultSpecified">Boolean value indicating whether defaultResult is specified or not. Defaults to false</param>
        public void SetPart(IPart Part, MessageBoxButton? button = MessageBoxButton.OKCancel, MessageBoxResult defaultResult = MessageBoxResult.None, bool defaultSpecified = false)
        {
            _part = Part;
            content.Content = _part;

            // A null button set shows no buttons and no resize grip here. The grip can still
            // appear on load if the content scrolls.
            if (button != null)
            {
                grdResize.Visibility = Visibility.Visible;

                switch (button)
                {
                    case MessageBoxButton.OK:

                        btnOK.Visibility = Visibility.Visible;
                        // OK alone is the only layout that sets IsDefault, so Enter clicks it. The
                        // other layouts rely on keyboard focus instead.
                        btnOK.IsDefault = true;

                        break;
                    case MessageBoxButton.OKCancel:

                        btnOK.Visibility = Visibility.Visible;
                        btnCancel.Visibility = Visibility.Visible;
                        // IsCancel makes Escape click Cancel. YesNo has no Cancel button, so
                        // Escape is not bound there.
                        btnCancel.IsCancel = true;

                        // A defaultResult that matches no visible button leaves focus where it
                        // was.
                        if (defaultSpecified)
                        {
                            if (defaultResult == MessageBoxResult.OK)
                                btnOK.Focus();
                            else if (defaultResult == MessageBoxResult.Cancel)
                                btnCancel.Focus();
                        }
                        else
                            btnOK.Focus();

                        break;
                    case MessageBoxButton.YesNo:

                        btnYes.Visibility = Visibility.Visible;
                        btnNo.Visibility = Visibility.Visible;

                        if (defaultSpecified)
                        {
                            if (defaultResult == MessageBoxResult.Yes)
                                btnYes.Focus();
                            else if (defaultResult == MessageBoxResult.No)
                                btnNo.Focus();
                        }
                        else
                            btnYes.Focus();



                        break;
                    case MessageBoxButton.YesNoCancel:

                        btnYes.Visibility = Visibility.Visible;
                        btnNo.Visibility = Visibility.Visible;
                        btnCancel.Visibility = Visibility.Visible;
                        btnCancel.IsCancel = true;

                        if (defaultSpecified)
                        {
                            if (defaultResult == MessageBoxResult.Yes)
                                btnYes.Focus();
                            else if (defaultResult == MessageBoxResult.No)
                                btnNo.Focus();
                            else if (defaultResult == MessageBoxResult.Cancel)
                                btnCancel.Focus();
                        }
                        else
                            btnYes.Focus();
                        break;
                }

                // The Y and N shortcuts are hooked only for prompts with Yes and No buttons.
                // PreviewKeyDown tunnels, so the keys reach this handler before the focused
                // content does.
                if (button == MessageBoxButton.YesNo || button == (MessageBoxButton.YesNoCancel))
                    PreviewKeyDown += new KeyEventHandler(UserControl_PreviewKeyDown);
            }
        }

        /// <summary>
        /// Calls the cancel method to cancel out of popup, closes the parts and then disables the event.
        /// </summary>
        /// <returns>returns boolean value that indicated the part is closed or not.</returns>
        public bool Cancel()
        {
            // Detaching stops Y and N from acting after the popup is dismissed. Removing a handler
            // that was never attached has no effect.
            PreviewKeyDown -= UserControl_PreviewKeyDown;
            // The part is told to cancel before it is asked to close. Close is raised only when
            // ClosePart returns true.
            _part.CancelPart();
            if (_part.ClosePart())
            {
                if (Close != null)
                    Close(this, new EventArgs());

                return true;
            }

            return false;
        }

        /// <summary>
        /// Commits to a popup, closes the parts and then disables the event.
        /// </summary>
        /// <returns>returns boolean value that indicated the part is closed or not.</returns>
        public bool Commit()
        {
            PreviewKeyDown -= UserControl_PreviewKeyDown;
            if (_part.ClosePart())
            {
                if (Close != null)
                    Close(this, new EventArgs());

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for the tag name and calls the appropriate method.
        /// </summary>
        /// <param name="sender">the object sender.</param>
        /// <param name="e">RoutedEventArgs to pass the event parameter.</param>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            MessageBoxResult result;
            // Button Tags in the XAML must be MessageBoxResult names. A tag that does not parse
            // makes the click do nothing.
            if (Enum.TryParse<MessageBoxResult>(button.Tag.ToString(), out result))
            {
                // Only OK and Yes commit. Every other result cancels the part before closing it.
                switch (result)
                {
                    case MessageBoxResult.OK:
                    case MessageBoxResult.Yes:
                        Commit();
                        break;
                    case MessageBoxResult.None:
                    case MessageBoxResult.No:
                    case MessageBoxResult.Cancel:
                    default:
                        Cancel();
                        break;
                }
            }
        }

        /// <summary>
        /// To resize the popup container.
        /// </summary>
        /// <param name="sender">the object sender.</param>
        /// <param name="e">DragDeltaEventArgs.</param>
        private void thumbSize_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The size is clamped to MinWidth and MinHeight from the XAML (150 x 100). For
            // example, Height 120 dragged by -50 becomes 70 and is reset to 100.
            Height += e.VerticalChange;
            Width += e.HorizontalChange;

            if (MinHeight > Height)
                Height = MinHeight;

            if (MinWidth > Width)
                Width = MinWidth;
        }

        /// <summary>
        /// Drags the thumbtop when Thumbtop dragdelta event is invoked.
        /// </summary>
        /// <param name="sender">the object sender.</param>
        /// <param name="e">DragDeltaEventArgs.</param>
        private void thumbTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement parent = (FrameworkElement)this.Parent;

            Thickness thk = new System.Windows.Thickness(Margin.Left + e.HorizontalChange, Margin.Top + e.VerticalChange, Margin.Right, Margin.Bottom);

            // Only the top and left are clamped at 0, so the popup can be dragged past the right
            // and bottom edges.
            if (thk.Top < 0)
                thk.Top = 0;

            if (thk.Left < 0)
                thk.Left = 0;

            Margin = thk;
        }

        /// <summary>
        /// Resize Popup Container when the ctlPopup is Loaded.
        /// </summary>
        /// <param name="sender">the object sender.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void ctlPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-attached. The flag and the unsubscribe
            // make the first sizing run once.
            if (_isLoaded) return;

            _isLoaded = true;
            Loaded -= ctlPopup_Loaded;
            ResizePopupContainer();

            // The grip is shown when the content still scrolls after sizing, meaning the part did
            // not fit, so the user can enlarge the popup.
            if (content.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible || content.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
                grdResize.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Sets the size of the popup container.
        /// </summary>
        public void ResizePopupContainer()
        {
            Window window = Window.GetWindow(this);
            Thickness popupMargin = new Thickness(Margin.Left, Margin.Top, Margin.Right, Margin.Bottom);
            var part = _part as UserControl;

            // Sizing is skipped when the part's actual size equals the last recorded size. Both
            // fields start at 0, so a part that still measures 0 x 0 is never sized.
            if (_loadedPartHeight == part.ActualHeight && _loadedPartWidth == part.ActualWidth)
                return;

            // Any window other than MainWindow goes to the popout branch.
            if (window is MainWindow)
                ResizePopoutContainer_InMainWindow(window, popupMargin, part);
            else
                ResizePopoutContainer_InPopoutWindow(window, popupMargin, part);
        }

        /// <summary>
        /// Resize the PopupContainer if the container is displayed in the Main window.
        /// </summary>
        /// <param name="window">Main window.</param>
        /// <param name="popupMargin">Margin of the Popup Container.</param>
        /// <param name="part">Part to be displayed in Popup container.</param>
        private void ResizePopoutContainer_InMainWindow(Window window, Thickness popupMargin, UserControl part)
        {
            var mainWindow = window as MainWindow;
            var main = mainWindow.scrollContainer;

            //check the popup margin align with the scrollcontainer of the MainWindow.
            popupMargin.Left = main.HorizontalOffset;
            // Starting from the scroll offsets keeps the popup inside the part of the scrolled
            // content that is currently on screen.
            popupMargin.Top = main.VerticalOffset;

            //obtain the height of the scrollcontainer content.
            var hr = main.ActualHeight;

            //obtain the width of the scrollcontainer content.
            var wr = main.ActualWidth;

            // Visible scrollbars take up space inside ActualWidth and ActualHeight, so they are
            // subtracted to get the area actually on screen.
            if (main.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
                wr -= SystemParameters.VerticalScrollBarWidth;

            if (main.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
                hr -= SystemParameters.HorizontalScrollBarHeight;

            //Obtain the height having whitespace.
            var h = Height - content.ViewportHeight;

            //Obtain the width having whitespace.
            var w = Width - content.ViewportWidth;

            //check if verticalscrollbar is added into Popupcontainer view and set width accordingly
            if (content.ComputedVerticalScrollBarVisibility != System.Windows.Visibility.Visible)
                w += (SystemParameters.VerticalScrollBarWidth + content.Padding.Left + content.Padding.Right + content.Margin.Left + content.Margin.Right);


            //Obtain the part width of the content to be accommodated in popup container.
            double PopupWidth = part.ActualWidth + w;

            //Obtain the part height of the content to be accommodated in popup container.
            double PopupHeight = part.ActualHeight + h;

            //check if the part height/width will be within the main view. If exceeds adjust the popupheight/width accordingly. 
            if (PopupWidth <= wr)
                Width = PopupWidth;
            else
                Width = wr;

            // Chrome is the container size minus the scroll viewport. For example, Height 300 with
            // ViewportHeight 200 gives h = 100; a part 150 high then needs 250, but the height is
            // capped at the visible area hr.
            if (PopupHeight <= hr)
                Height = PopupHeight;
            else
                Height = hr;

            // Forces an immediate layout pass so the new Width and Height are applied before the
            // margin moves the popup.
            InvalidateVisual();
            UpdateLayout();

            //Adjust popupmargin to align the popup container in the Main window.
            popupMargin.Top = popupMargin.Top + (hr - Height) / 2;
            // Centres within the visible area. For example, hr = 600 and Height = 250 adds (600 -
            // 250) / 2 = 175 to the scroll offset already in Top.
            popupMargin.Left = popupMargin.Left + (wr - Width) / 2;

            Margin = popupMargin;
            _loadedPartHeight = part.Height;
            _loadedPartWidth = part.Width;
        }

        /// <summary>
        /// Resize the PopupContainer if the container is displayed outside the main window.
        /// </summary>
        /// <param name="window">Popout window.</param>
        /// <param name="popupMargin">Margin of the Popup Container.</param>
        /// <param name="part">Part to be displayed in Popup container.</param>
        private void ResizePopoutContainer_InPopoutWindow(Window window, Thickness popupMargin, UserControl part)
        {
            var popoutWindow = window as PopoutWindow;
            var main = popoutWindow.content;

            //start the popup margin at the origin of the popout window content.
            popupMargin.Left = 0;
            popupMargin.Top = 0;

            //obtain the height of the popout window content.
            var hr = main.ActualHeight;

            //obtain the width of the popout window content.
            var wr = main.ActualWidth;

            //Obtain the height having whitespace.
            var h = Height - content.ViewportHeight;

            //Obtain the width having whitespace.
            var w = Width - content.ViewportWidth;

            //check if verticalscrollbar is added into Popupcontainer view and set width accordingly
            if (content.ComputedVerticalScrollBarVisibility != System.Windows.Visibility.Visible)
                w += (SystemParameters.VerticalScrollBarWidth + content.Padding.Left + content.Padding.Right + content.Margin.Left + content.Margin.Right);

            //Obtain the part width of the content to be accommodated in popup container.
            double PopupWidth = part.ActualWidth + w;

            //Obtain the part height of the content to be accommodated in popup container.
            double PopupHeight = part.ActualHeight + h;

            //check if the part height/width will be within the popout view. If exceeds adjust the popupheight/width accordingly. 
            if (PopupWidth <= wr)
                Width = PopupWidth;
            else
                Width = wr;

            if (PopupHeight <= hr)
                Height = PopupHeight;
            else
                Height = hr;

            InvalidateVisual();
            UpdateLayout();

            //Adjust popupmargin to align the popup container in the popout window.
            popupMargin.Top = popupMargin.Top + (hr - Height) / 2;
            // Same centring as in the main window, but measured from the origin of the popout
            // content.
            popupMargin.Left = popupMargin.Left + (wr - Width) / 2;

            Margin = popupMargin;
            _loadedPartHeight = part.Height;
            _loadedPartWidth = part.Width;
        }

        /// <summary>
        /// Used to check the RefreshValidationFocus when storyboard is completed.
        /// </summary>
        /// <param name="sender">The object sender.</param>
        /// <param name="e">EventArgs.</param>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Runs when the 0.2 second fade-in from the XAML finishes. Sizing is repeated in case
            // the part's size changed after loading.
            if (_part is ISupportValidationFocus)
                ((ISupportValidationFocus)_part).RefreshValidationFocus();

            ResizePopupContainer();
        }

        /// <summary>
        /// Cancel or commit based on the key pressed. 
        /// </summary>
        /// <param name="sender">the object sender.</param>
        /// <param name="e">KeyEventArgs to get the information about the key pressed.</param>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.N:
                    Cancel();
                    break;
                case Key.Y:
                    Commit();
                    break;
            }
        }
    }
}
