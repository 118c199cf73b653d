/*
 * Hosts a sequence of WizControl pages in one window with Back, Next, Delete, Finish and Cancel
 * buttons. A page is set through ShowControl, which places it in the container, subscribes to its
 * change events, and rebuilds the logo, header and button states from its properties. The buttons
 * then ask the current page which page comes next or whether finishing is allowed. Once loaded,
 * the window removes the system menu from its style, so the title bar has no close button. A flag
 * set when the user declines the Cancel prompt is read and cleared by the Closing handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using BRIVOVEX.Core.Utility;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.IO;

namespace BRIVOVEX.Core.Viewer.WizardViewer
{
    public partial class WizardDialog : Window
    {
        /// <summary>
        /// Page currently shown; ShowControl and the navigation handlers replace it, and every
        /// change handler reads from it.
        /// </summary>
        private WizControl _loadedCtl;
        public WizControl LoadedCtl
        {
            get { return _loadedCtl; }
        }

        /// <summary>
        /// Win32 window-style index and system-menu style bit, used with GetWindowLong and
        /// SetWindowLong in Window_Loaded.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Set when the user answers Cancel at the close prompt; Window_Closing copies it into
        /// e.Cancel and then resets it.
        /// </summary>
        bool _cancelCancel = false;

        /// <summary>
        /// When UIHelper finds a viewer, the dialog is owned by that viewer's main window, centred
        /// on it and kept off the taskbar; without a viewer, it centres on the screen.
        /// </summary>
        public WizardDialog()
        {
            InitializeComponent();

            ViewerBase viewer = UIHelper.TryFindViewer(this);
            if (viewer != null)
            {
                this.Owner = viewer.MainWindow;
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                this.ShowInTaskbar = false;
            }
            else
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Runs once the window handle exists, which the style change needs. Clearing WS_SYSMENU
        /// removes the system menu, and with it the title-bar close button. ShowControl then adds
        /// _loadedCtl, so a page must be set before the window loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);

            ShowControl();
        }

        public void SetIcon(string IconPath)
        {
            Uri uri = new Uri("pack://application:,,," + IconPath.Replace("pack://application:,,,", ""), UriKind.RelativeOrAbsolute);
            FileInfo info = new FileInfo(uri.AbsolutePath);

            //get the bitmap decoder - so that we can extract the 1st frame and build an icon out of that
            var fileExt = info.Extension;
            switch (fileExt)
            {
                case ".ico":
                    var icoDec = new System.Windows.Media.Imaging.IconBitmapDecoder(
                        uri,
                        BitmapCreateOptions.None,
                        BitmapCacheOption.Default);
                    this.Icon = icoDec.Frames[0];
                    break;
                case ".png":
                    System.Windows.Media.Imaging.PngBitmapDecoder pngDec = new System.Windows.Media.Imaging.PngBitmapDecoder(
                        uri,
                        BitmapCreateOptions.None,
                        BitmapCacheOption.Default);
                    this.Icon = pngDec.Frames[0];
                    break;
            }
        }

        public void SetTitle(string Title)
        {
            // Shows the given title, then the database name in brackets, then the deployment
            // version, with both values read from Cache.
            this.Title = string.Format("{0} [{1}] {2}", Title, Cache.DBName, Cache.DeploymentVersion);
        }

        /// <summary>
        /// Makes ctl the current page and rebuilds the dialog from it.
        /// </summary>
        public void ShowControl(WizControl ctl)
        {
            _loadedCtl = ctl;
            ShowControl();
        }

        /// <summary>
        /// Rebuilds the dialog for _loadedCtl. Every button is disabled first and re-enabled from
        /// the page's flags only after layout has run, so no button stays enabled from the previous
        /// page.
        /// </summary>
        private void ShowControl()
        {
            pnlContainer.Children.Clear();
            pnlContainer.Children.Add(_loadedCtl);
            SetWizControl(_loadedCtl);

            cmdBack.IsEnabled = false;
            cmdCancel.IsEnabled = false;
            cmdFinish.IsEnabled = false;
            cmdNext.IsEnabled = false;
            cmdDelete.IsEnabled = false;

            // With no image, both logo slots collapse and take no space.
            if (_loadedCtl.Image == null)
            {
                imgLeftLogo.Visibility = System.Windows.Visibility.Collapsed;
                imgTopLogo.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                if (_loadedCtl.ImageLocation == WizControl.Location.Left)
                {
                    imgLeftLogo.Visibility = System.Windows.Visibility.Visible;
                    imgTopLogo.Visibility = System.Windows.Visibility.Collapsed;
                    imgLeftLogo.Source = _loadedCtl.Image.Source;
                    // An explicit ImageSize is applied exactly with Fill stretch. Otherwise
                    // ActualWidth from the last layout pass is checked: a logo measured 150 wide
                    // is narrowed to 100 with Uniform stretch, which keeps its aspect ratio, while
                    // one 80 wide is left as is.
                    if (_loadedCtl.ImageSize != null)
                    {
                        imgLeftLogo.Stretch = Stretch.Fill;
                        imgLeftLogo.Width = _loadedCtl.ImageSize.Item1;
                        imgLeftLogo.Height = _loadedCtl.ImageSize.Item2;
                    }
                    else if (imgLeftLogo.ActualWidth > 100)
                    {
                        imgLeftLogo.Stretch = Stretch.Uniform;
                        imgLeftLogo.Width = 100;
                    }

                    // Forces a layout pass so the new logo size takes effect before the header and
                    // buttons are set.
                    imgLeftLogo.UpdateLayout();

                }
                else
                {
                    imgTopLogo.Visibility = System.Windows.Visibility.Visible;
                    imgLeftLogo.Visibility = System.Windows.Visibility.Collapsed;

                    imgTopLogo.Source = _loadedCtl.Image.Source;
                    // Same rule as the left slot, but applied to height: a top logo taller than
                    // 100 is scaled down to 100 high.
                    if (_loadedCtl.ImageSize != null)
                    {
                        imgTopLogo.Stretch = Stretch.Fill;
                        imgTopLogo.Width = _loadedCtl.ImageSize.Item1;
                        imgTopLogo.Height = _loadedCtl.ImageSize.Item2;
                    }
                    else if (imgTopLogo.ActualHeight > 100)
                    {
                        imgTopLogo.Stretch = Stretch.Uniform;
                        imgTopLogo.Height = 100;
                    }

                    imgTopLogo.UpdateLayout();

                    // With a top logo, the title and description are switched to left alignment.
                    lblTitle.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    lblTitle.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;

                    lblDescription.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    lblDescription.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                }
            }

            // Hidden rather than Collapsed, so the header keeps its space even when both texts are
            // empty.
            if (_loadedCtl.HeaderTitle == "" && _loadedCtl.HeaderDescription == "")
                pnlHeader.Visibility = System.Windows.Visibility.Hidden;
            else
            {
                pnlHeader.Visibility = System.Windows.Visibility.Visible;

                lblTitle.Content = this._loadedCtl.HeaderTitle;

                // The description goes in a wrapping TextBlock, because plain string content in a
                // Label does not wrap.
                TextBlock tbDesc = new TextBlock();
                tbDesc.Text = this._loadedCtl.HeaderDescription;
                tbDesc.TextWrapping = TextWrapping.Wrap;
                lblDescription.Content = tbDesc;
            }

            this.UpdateLayout();

            if (_loadedCtl.ShowBack)
                cmdBack.IsEnabled = true;
            else
                cmdBack.IsEnabled = false;

            if (_loadedCtl.ShowCancel)
                cmdCancel.IsEnabled = true;
            else
                cmdCancel.IsEnabled = false;

            if (_loadedCtl.ShowFinish)
                cmdFinish.IsEnabled = true;
            else
                cmdFinish.IsEnabled = false;

            if (_loadedCtl.ShowNext)
                cmdNext.IsEnabled = true;
            else
                cmdNext.IsEnabled = false;

            // Delete is hidden as well as disabled when the page does not offer it; Hidden keeps
            // its slot in the layout.
            if (_loadedCtl.ShowDelete)
            {
                cmdDelete.IsEnabled = true;
                cmdDelete.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                cmdDelete.IsEnabled = false;
                cmdDelete.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Makes w the current page and subscribes the dialog to each of its change events, so
        /// later property changes on the page update the matching button or header without another
        /// ShowControl. Each call adds another set of handlers to the page it is given.
        /// </summary>
        public void SetWizControl(WizControl w)
        {
            _loadedCtl = w;

            _loadedCtl.HeaderTitleChanged += new evtHeaderTitleChanged(_loadedCtl_HeaderTitleChanged);
            _loadedCtl.HeaderDescriptionChanged += new evtHeaderDescriptionChanged(_loadedCtl_HeaderDescriptionChanged);
            _loadedCtl.ShowBackChanged += new evtShowBackChanged(_loadedCtl_ShowBackChanged);
            _loadedCtl.ShowCancelChanged += new evtShowCancelChanged(_loadedCtl_ShowCancelChanged);
            _loadedCtl.ShowFinishChanged += new evtShowFinishChanged(_loadedCtl_ShowFinishedChanged);
            _loadedCtl.ShowNextChanged += new evtShowNextChanged(_loadedCtl_ShowNextChanged);
            _loadedCtl.ShowDeleteChanged +=new evtShowDeleteChanged(_loadedCtl_ShowDeleteChanged);
        }

        /// <summary>
        /// Asks for confirmation. OK closes the dialog with a false DialogResult; otherwise
        /// _cancelCancel is set, which Window_Closing reads on the next close.
        /// </summary>
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Utility.MsgBox.MsgBox.Show("Are you sure you want to close this wizard?", "Close Wizard?", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                this.DialogResult = false;
                this.Close();
            }
            else
                _cancelCancel = true;
        }

        /// <summary>
        /// Asks the page for the previous page; null keeps the current one. Otherwise the returned
        /// page becomes current and the whole dialog is rebuilt from it.
        /// </summary>
        public void cmdBack_Click(object sender, RoutedEventArgs e)
        {
            WizControl wizNext = _loadedCtl.GetPrevControl();
            if (wizNext == null)
                return;

            pnlContainer.Children.Remove(wizNext);
            _loadedCtl = wizNext;
            ShowControl();
        }

        /// <summary>
        /// Same flow as Back, but uses GetNextControl.
        /// </summary>
        private void cmdNext_Click(object sender, RoutedEventArgs e)
        {
            WizControl wizNext = _loadedCtl.GetNextControl();
            if (wizNext == null)
                return;

            pnlContainer.Children.Remove(wizNext);
            _loadedCtl = wizNext;
            ShowControl();
        }

        /// <summary>
        /// The page can veto finishing by returning false. Otherwise the dialog closes with a true
        /// DialogResult, which ShowDialog returns to its caller.
        /// </summary>
        private void cmdFinish_Click(object sender, RoutedEventArgs e)
        {
            if (!_loadedCtl.FinishWizard())
                return;

            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Same flow as Back, but uses GetDeleteControl.
        /// </summary>
        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            WizControl wizNext = _loadedCtl.GetDeleteControl();
            if (wizNext == null)
                return;

            pnlContainer.Children.Remove(wizNext);
            _loadedCtl = wizNext;
            ShowControl();
        }

        /// <summary>
        /// Refreshes the title and reapplies the empty-header rule, rebuilding the description as
        /// well so both texts match the page.
        /// </summary>
        void _loadedCtl_HeaderTitleChanged(object sender, EventArgs e)
        {
            lblTitle.Content = this._loadedCtl.HeaderTitle;
            if (_loadedCtl.HeaderTitle == "" && _loadedCtl.HeaderDescription == "")
                pnlHeader.Visibility = System.Windows.Visibility.Hidden;
            else
            {
                pnlHeader.Visibility = System.Windows.Visibility.Visible;

                lblTitle.Content = this._loadedCtl.HeaderTitle;

                TextBlock tbDesc = new TextBlock();
                tbDesc.Text = this._loadedCtl.HeaderDescription;
                tbDesc.TextWrapping = TextWrapping.Wrap;
                lblDescription.Content = tbDesc;
            }
        }

        /// <summary>
        /// Only the description is rebuilt here; the header's visibility is left as it was.
        /// </summary>
        void _loadedCtl_HeaderDescriptionChanged(object sender, EventArgs e)
        {
            TextBlock tbDesc = new TextBlock();
            tbDesc.Text = this._loadedCtl.HeaderDescription;
            tbDesc.TextWrapping = TextWrapping.Wrap;
            lblDescription.Content = tbDesc;
        }

        void _loadedCtl_ShowBackChanged(object sender, EventArgs e)
        {
            cmdBack.IsEnabled = _loadedCtl.ShowBack;
        }

        void _loadedCtl_ShowCancelChanged(object sender, EventArgs e)
        {
            cmdCancel.IsEnabled = _loadedCtl.ShowCancel;
        }

        void _loadedCtl_ShowFinishedChanged(object sender, EventArgs e)
        {
            cmdFinish.IsEnabled = _loadedCtl.ShowFinish;
        }

        void _loadedCtl_ShowNextChanged(object sender, EventArgs e)
        {
            cmdNext.IsEnabled = _loadedCtl.ShowNext;
        }

        /// <summary>
        /// Ties Delete's visibility to its enabled state, as ShowControl does.
        /// </summary>
        void _loadedCtl_ShowDeleteChanged(object sender, EventArgs e)
        {
            cmdDelete.IsEnabled = _loadedCtl.ShowDelete;
            cmdDelete.Visibility = _loadedCtl.ShowDelete ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Cancels this close when the user has just declined the Cancel prompt, then clears the
        /// flag so that only one close is affected.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = _cancelCancel;
            _cancelCancel = false;
        }
    }
}
