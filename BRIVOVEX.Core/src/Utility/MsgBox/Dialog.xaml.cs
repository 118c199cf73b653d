using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Interop;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Size = System.Windows.Size;

namespace BRIVOVEX.Core.Utility.MsgBox
{
    /// <summary>
    /// MessageBox interface implementation.  Allows creation of a MessageBox whose parent can be set.
    /// </summary>
    public partial class Dialog : Window, INotifyPropertyChanged
    {
        #region Constants
        // Set the minimum dimensions of the MessageBox.
        // The size of the form will vary based on length of the message itself
        private static readonly Size MIN_TEXT_SIZE            = new Size(250d, 60d);
        /// <summary>
        /// 42 wider than MIN_TEXT_SIZE, the 32 pixel icon plus its 10 pixel right margin (250 + 32
        /// + 10 = 292), so a dialog without an icon keeps the same minimum width.
        /// </summary>
        private static readonly Size MIN_TEXT_SIZE_NO_ICON    = new Size(292d, 60d);
        #endregion

        #region Properties
        /// <summary>
        /// Returns which button was clicked on the window.
        /// </summary>
        public MessageBoxResult Result { get; set; }
        /// <summary>
        /// Flag indicating if the 'Do Not Show Again' checkbox is checked.
        /// </summary>
        public bool DoNotShowAgain { get; set; }

        /// <summary>
        /// Set only for YesNo and YesNoCancel, where it turns on the Y and N key shortcuts.
        /// </summary>
        private bool _executeKeyCheck                          = false;
        private Cursor _origCursor                             = null;
        /// <summary>
        /// One worker runs once per one-second tick and is restarted from RunWorkerCompleted until
        /// the count reaches zero.
        /// </summary>
        private BackgroundWorker _worker                       = new BackgroundWorker();
        /// <summary>
        /// Seconds left; each tick shows the current value and then decrements it.
        /// </summary>
        private int _timeout                                   = 0;
        private string _timeoutText                            = "";
        private string _countdownText                          = "";
        /// <summary>
        /// Bound by txtTimeoutText through ElementName; it is set from DoWork on the worker thread,
        /// and PropertyChanged lets the binding pick up each new value.
        /// </summary>
        public string CountdownText
        {
            get { return _countdownText; }
            set
            {
                _countdownText = value;
                OnPropertyChanged("CountdownText");
            }
        }
        #endregion

        #region Constructor / Init / Startup / Load

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Dialog constructor.
        /// </summary>
        /// <param name="owner">
        /// Owner controls the window modality.  The Dialog window will appear on the
        /// center of the owning form.
        /// </param>
        /// <param name="messageBoxText">The Message to display on the Dialog</param>
        /// <param name="caption">The caption of the Dialog.</param>
        /// <param name="button">
        /// MessageBoxButton value indicating the button(s)
        /// to display on the Dialog
        /// </param>
        /// <param name="icon">
        /// MessageBoxImage value indicating which icon image to display on the Dialog
        /// </param>
        /// <param name="defaultResult">
        /// MessageBoxResult value indicating the default button that will have focus
        /// when the Dialog is rendered
        /// </param>
        public Dialog(Window owner, string messageBoxText, string caption, MessageBoxButton button,
                      MessageBoxImage icon, MessageBoxResult defaultResult, bool defaultSpecified, bool displayDoNotShowAgain, int timeout, string timeoutText)
        {
            // Must run first: the named controls used below are created here.
            InitializeComponent();

            _timeout =                                     timeout;
            _timeoutText =                                 timeoutText;

            // Save any override cursor (such as a wait cursor) and clear it so the dialog shows
            // the normal pointer; Window_Closing puts it back.
            _origCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;

            // With no owner given, fall back to the viewer's main window when one is found;
            // otherwise the dialog stays unowned and centres on the screen.
            if (owner == null)
            {
                BRIVOVEX.Core.Viewer.ViewerBase viewer = UIHelper.TryFindViewer(this);
                if (viewer != null)
                    this.Owner = viewer.MainWindow;
            }
            else
                this.Owner = owner;
           
            if (this.Owner != null)
            {
                // Center the window on its owner
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                // An owned dialog does not get its own taskbar entry.
                this.ShowInTaskbar = false;
            }
            else
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            // Set the Dialog text
            txtText.Text = messageBoxText;

            // Calculate the dimensions of the new Dialog form
            Size szText;
            if (icon == MessageBoxImage.None)
                szText = MIN_TEXT_SIZE_NO_ICON;
            else
                szText = MIN_TEXT_SIZE;
            // size is the measured extent of the message against unbounded space, compared below
            // with the chosen minimum.
            Size size = (Size)UIHelper.Size(txtText, new Size(Double.PositiveInfinity, Double.PositiveInfinity), szText.Width, szText.Height);


            // Set the size of the Dialog controls to accommodate the length of the text message
            if (size.Width > szText.Width)
                colText.Width = new GridLength(Math.Ceiling(size.Width));
            else
                colText.Width = new GridLength(szText.Width);
            // Only a short message gets a fixed row height; a taller one keeps the Auto row so all
            // of its text fits.
            if (size.Height < szText.Height)
                rowText.Height = new GridLength(szText.Height);
                     
            // Set the Dialog title
            this.Title = caption;

            // Set each control to the style passed into the constructor
            switch (button)
            {
                // IsDefault lets Enter click OK. No button here has IsCancel, so Escape does not
                // close this set.
                case MessageBoxButton.OK:
                    // btn_Click casts Tag to the result, so every button made visible needs a Tag.
                    btnOK.Tag = MessageBoxResult.OK;
                    btnOK.Visibility = Visibility.Visible;
                    btnOK.IsDefault = true;
                    break;
                case MessageBoxButton.OKCancel:
                    btnOK.Tag = MessageBoxResult.OK;
                    btnOK.Visibility = Visibility.Visible;
                    btnCancel.Tag = MessageBoxResult.Cancel;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsCancel = true;
                    // A default that names a button outside this set leaves no button focused.
                    if (defaultSpecified)
                    {
                        switch (defaultResult)
                        {
                            case MessageBoxResult.OK:
                                btnOK.Focus();
                                break;
                            case MessageBoxResult.Cancel:
                                btnCancel.Focus();
                                break;
                        }
                    }
                    else
                        btnOK.Focus();
                    break;
                // No Cancel button here, so Escape does not close the dialog; the Y and N keys do.
                case MessageBoxButton.YesNo:
                    btnYes.Tag = MessageBoxResult.Yes;
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Tag = MessageBoxResult.No;
                    btnNo.Visibility = Visibility.Visible;
                    if (defaultSpecified)
                    {
                        switch (defaultResult)
                        {
                            case MessageBoxResult.Yes:
                                btnYes.Focus();
                                break;
                            case MessageBoxResult.No:
                                btnNo.Focus();
                                break;
                        }
                    }
                    else
                        btnYes.Focus();
                    _executeKeyCheck = true;
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnYes.Tag = MessageBoxResult.Yes;
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Tag = MessageBoxResult.No;
                    btnNo.Visibility = Visibility.Visible;
                    btnCancel.Tag = MessageBoxResult.Cancel;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.IsCancel = true;
                    if (defaultSpecified)
                    {
                        switch (defaultResult)
                        {
                            case MessageBoxResult.Yes:
                                btnYes.Focus();
                                break;
                            case MessageBoxResult.No:
                                btnNo.Focus();
                                break;
                            case MessageBoxResult.Cancel:
                                btnCancel.Focus();
                                break;
                        }
                    }
                    else
                        btnYes.Focus();
                    _executeKeyCheck = true;
                    break;
            }

            // Set the Dialog icon
            BitmapSource img = null;
            // Error and Stop share Hand, Information shares Asterisk and Warning shares
            // Exclamation. Other values leave img null and the icon collapsed.
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    img = GetIconSource("/BRIVOVEX.Core;component/Icons/Large/SymbolError.png");
                    break;
                case MessageBoxImage.Question:
                    img = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Question.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case MessageBoxImage.Asterisk:
                    img = GetIconSource("/BRIVOVEX.Core;component/Icons/Large/SymbolInformation.png");
                    break;
                case MessageBoxImage.Exclamation:
                    img = GetIconSource("/BRIVOVEX.Core;component/Icons/Large/SymbolWarning.png");
                    break;
            }
            imgIcon.Source = img;
            if (img != null)
                imgIcon.Visibility = Visibility.Visible;

            if (displayDoNotShowAgain)
                chkDoNotShowAgain.Visibility = Visibility.Visible;

            // Stays None unless a button or the Y/N keys set it; closing from the title bar or by
            // timeout returns None.
            this.Result = MessageBoxResult.None;

            // Helps the timeout update its display
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // Both a positive timeout and non-empty text are needed; otherwise the countdown row
            // stays at height 0 and the dialog waits for the user.
            if (timeout > 0 && timeoutText != "")           // Will this query window timeout.
            {
                // Display the timeout controls on the form
                this.rowTimeout.Height = new System.Windows.GridLength(40);

                // Start worker
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// One tick: show the count, decrement it, wait a second. With timeout 3 the text reads 3,
        /// 2, 1 and the dialog closes after about three seconds.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Marks the run as cancelled so RunWorkerCompleted does not start another tick.
            if (_worker.CancellationPending) //close is clicked
                e.Cancel = true;
            CountdownText = string.Format("{0}: {1} seconds", _timeoutText, _timeout--); // Update textbox.
            Thread.Sleep(1000);               // Pause for a second.
        }
        
        /// <summary>
        /// Restarts the worker for the next tick; counting stops on cancel, on an error in a tick,
        /// or at zero.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // when timeout is finished
            if (!_worker.CancellationPending && !e.Cancelled && e.Error == null)
            {
                if (_timeout == 0)
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(Close));
                else
                    _worker.RunWorkerAsync(); // Restart counting.
            }
        }

        /// <summary>
        /// Notifies that Property value is changed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Helper Methods
        private BitmapSource GetIconSource(string iconPath)
        {
            Uri uri =                             new Uri("pack://application:,,," + iconPath.Replace("pack://application:,,,", ""), UriKind.RelativeOrAbsolute);
            // Used only to read the extension of the URI path.
            System.IO.FileInfo fi =               new System.IO.FileInfo(uri.AbsolutePath);
            string ext =                          fi.Extension;
            BitmapSource bmp =                    null;
            // Only .ico and .png are decoded, using the first frame; any other extension returns
            // null and the icon stays hidden.
            switch (ext)
            {
                case ".ico":
                    IconBitmapDecoder decIco =    new IconBitmapDecoder(uri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    bmp =                         decIco.Frames[0];
                    break;
                case ".png":
                    PngBitmapDecoder decPng =      new PngBitmapDecoder(uri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    bmp =                          decPng.Frames[0];
                    break;
            }
            return bmp;
        }
        #endregion

        #region Message Handling
        /// <summary>
        /// Button handler of Dialog.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Only visible buttons can be clicked, and each was given a Tag in the constructor.
            Button btn = sender as Button;
            this.Result = (System.Windows.MessageBoxResult)btn.Tag;
            // DoNotShowAgain is set only on a button close; Y/N keys, timeout or the title bar
            // leave it false.
            this.DoNotShowAgain = chkDoNotShowAgain.IsChecked.Value;
            this.Close();
        }

        /// <summary>
        /// Listener for Key pressed events, checks for the Y and N keys being pressed
        /// on Yes/No dialogs and closes the form with the matching result.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Preview handling sees Y and N before the focused button does, whichever button has
            // focus.
            if (_executeKeyCheck)
            {
                switch (e.Key)
                {
                    case Key.N:
                        this.Result = MessageBoxResult.No;
                        e.Handled = true;
                        this.Close();
                        break;
                    case Key.Y:
                        this.Result = MessageBoxResult.Yes;
                        e.Handled = true;
                        this.Close();
                        break;
                }
            }
        }
        #endregion


        /// <summary>
        /// Runs for every way of closing: stops the countdown and restores the cursor saved in the
        /// constructor.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _worker.CancelAsync();
            Mouse.OverrideCursor = _origCursor;
        }
    }
}
