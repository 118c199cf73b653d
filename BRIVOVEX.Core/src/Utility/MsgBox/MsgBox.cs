using System.Windows;

namespace BRIVOVEX.Core.Utility.MsgBox
{
    /// <summary>
    /// Messaging service class providing equivalent Dialog functions to MessageBox.
    /// </summary>
    public static class MsgBox     
    {
        #region Public Methods
        /// <summary>
        /// Show Dialog with text.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            // A null owner lets Dialog fall back to the viewer's main window. Overloads without
            // defaultResult pass defaultSpecified false, so OK or Yes gets focus.
            return MsgBox.Show(null, messageBoxText, string.Empty, 
                                MessageBoxButton.OK, MessageBoxImage.None, 
                                MessageBoxResult.None, false); 
        }
        /// <summary>
        /// Show Dialog with text.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            return MsgBox.Show(owner, messageBoxText, string.Empty, 
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false);
        }
        /// <summary>
        /// Show Dialog with text and caption.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return MsgBox.Show(null, messageBoxText, caption,
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false);
        }
        /// <summary>
        /// Show Dialog with text and caption.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false);
        }
        /// <summary>
        /// Show Dialog with text, caption and window timeout.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, int timeout, string timeoutText)
        {
            // The only public overload with a timeout: OK button, and MessageBoxResult.None when
            // the countdown closes the dialog. The countdown runs only for a positive timeout with
            // non-empty timeoutText.
            return MsgBox.Show(null, messageBoxText, caption,
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false, timeout, timeoutText);
        }
        /// <summary>
        /// Show Dialog with text, caption and button.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Shows any MessageBoxButton set; with no default given, OK or Yes is focused.
            return MsgBox.Show(null, messageBoxText, caption,
                                button, MessageBoxImage.None,
                                MessageBoxResult.None, false);
        }
        /// <summary>
        /// Show Dialog with text, caption and button.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                button, MessageBoxImage.None,
                                MessageBoxResult.None, false);
        }
        /// <summary>
        /// Show Dialog with text, caption, button and icon.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon)
        {
            return MsgBox.Show(null, messageBoxText, caption,
                                button, icon,
                                MessageBoxResult.None, false);
        }
        /// <summary>
        /// Show Dialog with text, caption, button and icon.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                button, icon,
                                MessageBoxResult.None, false);
        }
        /// <summary>
        /// Show Dialog with text, caption, button, icon and default result value.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, 
                                    MessageBoxButton button, MessageBoxImage icon, 
                                    MessageBoxResult defaultResult)
        {
            // Supplying defaultResult sets defaultSpecified true; a default outside the button set
            // leaves no button focused.
            return MsgBox.Show(null, messageBoxText, caption,
                                button, icon,
                                defaultResult, true);
        }
        /// <summary>
        /// Show Dialog with owner, text, caption, button, icon and default result value.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon,
                                    MessageBoxResult defaultResult)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                button, icon,
                                defaultResult, true);
        }

        /// <summary>
        /// Show Dialog with settable parent, text, caption, button, icon,
        /// default result value, specifying whether a default result was set.
        /// </summary>
        private static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon,
                                    MessageBoxResult defaultResult, bool defaultSpecified, int timeout = 0, string timeoutText = "")
        {
            // The do-not-show-again checkbox is hidden in every overload without an out parameter.
            Dialog messageBoxForm = new Dialog(owner, messageBoxText, caption,
                                             button, icon, defaultResult, defaultSpecified, false, timeout, timeoutText);
            // ShowDialog blocks until the dialog closes, so Result is final when read.
            messageBoxForm.ShowDialog();
            return messageBoxForm.Result;
        }

        /// <summary>
        /// Show Dialog with text.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, out bool dismissed)
        {
            // Overloads with out dismissed show the do-not-show-again checkbox and report its
            // state; none of them offers a timeout.
            return MsgBox.Show(null, messageBoxText, string.Empty,
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, out bool dismissed)
        {
            return MsgBox.Show(owner, messageBoxText, string.Empty,
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text and caption.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, out bool dismissed)
        {
            return MsgBox.Show(null, messageBoxText, caption,
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text and caption.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, out bool dismissed)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                MessageBoxButton.OK, MessageBoxImage.None,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text, caption and button.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, out bool dismissed)
        {
            return MsgBox.Show(null, messageBoxText, caption,
                                button, MessageBoxImage.None,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text, caption and button.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, out bool dismissed)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                button, MessageBoxImage.None,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text, caption, button and icon.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon, out bool dismissed)
        {
            return MsgBox.Show(null, messageBoxText, caption,
                                button, icon,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text, caption, button and icon.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon, out bool dismissed)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                button, icon,
                                MessageBoxResult.None, false, out dismissed);
        }
        /// <summary>
        /// Show Dialog with text, caption, button, icon and default result value.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon,
                                    MessageBoxResult defaultResult, out bool dismissed)
        {
            return MsgBox.Show(null, messageBoxText, caption,
                                button, icon,
                                defaultResult, true, out dismissed);
        }
        /// <summary>
        /// Show Dialog with owner, text, caption, button, icon and default result value.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon,
                                    MessageBoxResult defaultResult, out bool dismissed)
        {
            return MsgBox.Show(owner, messageBoxText, caption,
                                button, icon,
                                defaultResult, true, out dismissed);
        }

        /// <summary>
        /// Show Dialog with settable parent, text, caption, button, icon,
        /// default result value, specifying whether a default result was set.
        /// </summary>
        private static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
                                    MessageBoxButton button, MessageBoxImage icon,
                                    MessageBoxResult defaultResult, bool defaultSpecified, out bool dismissed, int timeout = 0, string timeoutText = "")
        {
            // True makes the checkbox visible.
            Dialog messageBoxForm = new Dialog(owner, messageBoxText, caption,
                                             button, icon, defaultResult, defaultSpecified, true, timeout, timeoutText);
            messageBoxForm.ShowDialog();
            // True only when the box was ticked and the dialog closed with a button; key, timeout
            // or title bar closes give false.
            dismissed = messageBoxForm.DoNotShowAgain;
            return messageBoxForm.Result;
        }
        #endregion
    }
}
