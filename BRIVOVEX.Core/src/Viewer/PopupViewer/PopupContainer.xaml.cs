/*
 * Hosts one part inside a popup frame with OK and Cancel buttons, a title text and two drag
 * thumbs. SetPart must be called before the buttons are used, because Cancel and Commit call into
 * the stored part, and each raises Close only when the part agrees to close. On first load the
 * frame shrinks to fit the part, centres itself in the space it first had, and shifts by the main
 * window's scroll offsets. After that, one thumb resizes the frame and the other moves it through
 * its margin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Viewer.PopupViewer
{
    /// <summary>
    /// Interaction logic for PopupContainer.xaml
    /// </summary>
    public partial class PopupContainer : UserControl
    {
        private IPart _part;
        /// <summary>
        /// Guards the Loaded handler, since Loaded can fire again when the control re-enters the
        /// tree, and the shrink and scroll offset must be applied only once.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Raised only after the part accepts closing; PopupViewer listens to it to pop this frame
        /// off its stack.
        /// </summary>
        public event EventHandler Close;

        public PopupContainer()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ctlPopup_Loaded);
        }

        public void SetPart(IPart Part)
        {
            _part = Part;
            content.Content = Part;
        }

        /// <summary>
        /// Lets the part discard its changes, then asks it to close. If the part refuses, this
        /// returns false and the popup stays open, even though CancelPart has already run.
        /// </summary>
        internal bool Cancel()
        {
            _part.CancelPart();
            if (_part.ClosePart())
            {
                if (Close != null)
                    Close(this, new EventArgs());
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Same as Cancel but without CancelPart, so the part closes with its current state.
        /// </summary>
        internal bool Commit()
        {
            if (_part.ClosePart())
            {
                if (Close != null)
                    Close(this, new EventArgs());
                return true;
            }
            else
                return false;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            Commit();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Changes the size by the drag distance but never goes below MinHeight or MinWidth; e.g.
        /// Height 300, MinHeight 200 and a drag of -150 gives 150, which is clamped to 200.
        /// </summary>
        private void thumbSize_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double yadjust = this.Height + e.VerticalChange;
            if (this.MinHeight > yadjust)
                this.Height = this.MinHeight;
            else
                this.Height = yadjust;

            double xadjust = this.Width + e.HorizontalChange;
            if (this.MinWidth > xadjust)
                this.Width = this.MinWidth;
            else
                this.Width = xadjust;
        }

        /// <summary>
        /// Moves the frame by shifting its top and left margins, clamped at 0 so it cannot be
        /// dragged above or left of its container's origin.
        /// </summary>
        private void thumbTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement parentElement = (FrameworkElement)base.Parent;
            Thickness margin = new Thickness(this.Margin.Left, this.Margin.Top, this.Margin.Right, this.Margin.Bottom);
            
            double yadjust = margin.Top + e.VerticalChange;
            if (yadjust < 0)
                margin.Top = 0;
            else
                margin.Top = yadjust;

            double xadjust = margin.Left + e.HorizontalChange;
            if (xadjust < 0)
                margin.Left = 0;
            else
                margin.Left = xadjust;

            this.Margin = margin;
        }
     
        private void ctlPopup_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            //make popup smaller if possible
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            // The frame's size minus the content viewport is the space the frame itself uses
            // around the part; adding it back to the part's size gives the smallest frame that
            // still fits.
            double heightBuffer = Height - content.ViewportHeight;
            double widthBuffer = Width - content.ViewportWidth;
            Thickness margin = new Thickness(this.Margin.Left, this.Margin.Top, this.Margin.Right, this.Margin.Bottom);
            UserControl part = (UserControl)content.Content;

            // E.g. frame 600 high, buffer 60, part 400: Height becomes 460 and the top margin
            // floor(140 / 2) = 70, centring the smaller frame in the original area.
            if (part.ActualHeight + heightBuffer < this.ActualHeight)
            {
                double origHeight = ActualHeight;
                Height = part.ActualHeight + heightBuffer;
                margin.Top = Math.Floor((origHeight - Height) / 2);
            }

            if (part.ActualWidth + widthBuffer < this.ActualWidth)
            {
                double origWidth = ActualWidth;
                Width = part.ActualWidth + widthBuffer;
                margin.Left = Math.Floor((origWidth - Width) / 2);
            }

            //base top-left on scrolled position of mainWindow containter (when popup is reopened after scrolling down / right)
            margin.Top += mainWindow.scrollContainer.VerticalOffset;
            margin.Left += mainWindow.scrollContainer.HorizontalOffset;

            this.Margin = margin;
        }
    }
}
