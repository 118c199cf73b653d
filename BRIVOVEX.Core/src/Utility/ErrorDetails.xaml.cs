/*
 * Error dialog that shows error text, can email an error report, and reports through DialogResult
 * which button closed it. The constructor saves the current Mouse.OverrideCursor and clears it, so
 * the default cursor shows while the dialog is open; Window_Closing puts the saved cursor back.
 * Both buttons call EmailError before closing. Continue passes true and sets DialogResult true.
 * Close passes false and sets DialogResult false.
 */
namespace BRIVOVEX.Core.Utility {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BRIVOVEX.Core.Utility.MsgBox;
    using BRIVOVEX.Core.Viewer;

    /// <summary>
    /// Interaction logic for ErrorDetails.xaml
    /// </summary>
    public partial class ErrorDetails {

        #region Private Fields

        /// <summary>
        /// Makes Window_Loaded append the WindowTitle suffix only once, even if Loaded is raised
        /// again.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Holds the cursor override that was in force when the dialog was built, so Window_Closing
        /// can restore it.
        /// </summary>
        private Cursor _origCursor = null;

        #endregion Private Fields

        #region Public Constructors

        public ErrorDetails() {
            InitializeComponent();

            _origCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether [enable continue].
        /// </summary>
        /// <value><c>true</c> if [enable continue]; otherwise, <c>false</c>.</value>
        public bool EnableContinue {
            set
            {
                // Hiding uses Collapsed, so the button takes up no layout space.
                if (value) //Show button
                    cmdContinue.Visibility = System.Windows.Visibility.Visible;
                else //Hide the button
                    cmdContinue.Visibility = System.Windows.Visibility.Collapsed;
            }
            get
            {
                // Only Collapsed reads as false, so a button set to Hidden elsewhere would still
                // report true.
                if (cmdContinue.Visibility == System.Windows.Visibility.Collapsed)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Gets or sets the error data.
        /// </summary>
        /// <value>The error data.</value>
        public string ErrorData {
            get { return txtData.Text; }
            set
            {
                txtData.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the error title.
        /// </summary>
        /// <value>The error title.</value>
        public string ErrorTitle { get; set; }

        /// <summary>
        /// Gets or sets the window title.
        /// </summary>
        /// <value>The window title.</value>
        public string WindowTitle { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Emails the error.
        /// </summary>
        /// <param name="isIgnored">if set to <c>true</c> [is ignored].</param>
        public void EmailError(bool isIgnored) {
            // IsChecked is a nullable bool, and null counts as unchecked, so nothing is sent.
            if (chkEmailError.IsChecked != null && chkEmailError.IsChecked.Value) {
                try {
                    var sess = WCF.Create<Session.ISession>();
                    string logdata = "";
                    // Builds one log block per registered viewer: the viewer's window title, its
                    // logged data, then a blank line.
                    foreach (ViewerBase viewerBase in ViewerBase.RegisteredViewers)
                        logdata += viewerBase._mainWindow.Title + " Data Log:\r\n" + viewerBase.GetLoggedData() + "\r\n\r\n";

                    // When ignored, a marker line goes before the user comments. Otherwise the
                    // trailing line breaks are trimmed from the log.
                    if (isIgnored)
                        sess.EmailErrorReport(Cache.SessionToken, ErrorTitle, txtData.Text, "IGNORE AND CONTINUE CLICKED\r\n" + txtUserComments.Text, logdata);
                    else
                        sess.EmailErrorReport(Cache.SessionToken, ErrorTitle, txtData.Text, txtUserComments.Text, logdata.TrimEnd('\r', '\n'));

                    Mouse.OverrideCursor = null;
                } catch (Exception ex) {
                    // The cursor is cleared before the message box opens, so a failed send does
                    // not leave an override cursor showing.
                    Mouse.OverrideCursor = null;
                    MsgBox.MsgBox.Show(this, "Could not send error report: " + ex.Message + "\r\n\r\n" + ex.ToString());
                }
            }
        }

      

        #endregion Public Methods

        #region Private Methods

        private void cmdClose_Click(object sender, RoutedEventArgs e) {
            EmailError(false);
            DialogResult = false;
            this.Close();
        }

        private void cmdContinue_Click(object sender, RoutedEventArgs e) {
            EmailError(true);
            DialogResult = true;
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
           
            Mouse.OverrideCursor = _origCursor;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Returns early on later Loaded events, so the title is not extended twice.
            if (_isLoaded) return;

            //We've set a window title
            if (WindowTitle != "") this.Title = this.Title + " - " + WindowTitle;
          
            _isLoaded = true;
        }

        #endregion Private Methods

       
    }
}
