/*
 * A modal dialog that collects a new password through the embedded password control and sends it
 * to the user service by one of three routes, chosen by the request source the caller supplies.
 * The caller sets the public properties before showing the window. Window_Loaded then builds the
 * title from them and copies them into the password control. On Change, the handler validates the
 * input and calls the route that matches the source. It closes with DialogResult true only when
 * that call succeeds, and an unrecognised source closes with false. Afterwards the caller can read
 * GetNewPassword (set only by the Admin route) or Token (replaced only by the Launchpad route).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRIVOVEX.Core.Utility;
using System;
using System.Configuration;

namespace BRIVOVEX.Core.User.Admin
{
    public partial class ChangePassword : Window
    {
        /// <summary>
        /// Selects which service call the Change button makes; if the caller never sets it, it
        /// keeps the enum's default value.
        /// </summary>
        private Cache.ChangeRequestFrom _changeRequestFrom;

        /// <summary>
        /// Sent as the session token on the User route, and overwritten with the string returned by
        /// a successful Launchpad change.
        /// </summary>
        private string _token = "";
        private string _username = "";
        private string _fullName = "";
        private string _currentPassword = "";
        private long _profileID = 0;
        /// <summary>
        /// Only forwarded to the admin service call; it has no other effect in this window.
        /// </summary>
        private bool _newUser;
        /// <summary>
        /// Remains null unless the Admin route succeeds, because no other route assigns it.
        /// </summary>
        private string _newPassword;

        public ChangePassword(bool IsNewUser = false)
        {
            InitializeComponent();
            _newUser = IsNewUser;
            
            // TryFindResource returns null when the current skin lacks the key, and in that case
            // the background from the XAML is kept.
            Brush bg = (Brush)Application.Current.TryFindResource("Skin_WindowBackgroundColor");
            if (bg != null)
            {
                this.Background = bg;
            }
        }

        /// <summary>
        /// Only values set before the window loads reach the title and the password control, since
        /// they are copied here once. Example: full name "A B" with username "ab" appends " - A B
        /// (ab)"; an empty full name with username "ab" appends " - ab"; if both are empty, " - NEW
        /// USER" is appended.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_fullName != "")
            {
                this.Title += String.Format(" - {0} ({1})", _fullName, _username);
            }
            else
            {
                if (_username != "")
                {
                    this.Title += String.Format(" - {0}", _username);
                }
                else
                {
                    this.Title += " - NEW USER";
                }
            }

            // The click handler later reads the entered current and new passwords back from this
            // control, so it needs the same context.
            pcPasswordControl.SetChangeRequestFrom = _changeRequestFrom;
            pcPasswordControl.SetProfileID = _profileID;
            pcPasswordControl.Username = _username;
            pcPasswordControl.CurrentPassword = _currentPassword;
        }

        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public string SetFullName
        {
            set { _fullName = value; }
        }

        public string CurrentPassword
        {
            get { return _currentPassword; }
            set { _currentPassword = value; }
        }

        public long SetProfileID
        {
            set { _profileID = value; }
        }

        public string GetNewPassword
        {
            get { return _newPassword; }
        }

        public Cache.ChangeRequestFrom SetChangeRequestFrom
        {
            set
            {
                _changeRequestFrom = value;
            }
        }

        private void cmdChangePassword_Click(object sender, RoutedEventArgs e)
        {
            // An empty new password from the control means entry or confirmation failed, so the
            // window stays open for correction.
            if (pcPasswordControl.GetNewPassword == "")
            {
                MessageBox.Show("Password is invalid, please ensure the entered password is valid and confirmed.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The Launchpad route skips this check and can submit an empty current password.
            if (_changeRequestFrom == Cache.ChangeRequestFrom.User || _changeRequestFrom == Cache.ChangeRequestFrom.Admin)
            {
                if (pcPasswordControl.CurrentPassword == "")
                {
                    MessageBox.Show("Please enter your current password.", "Provide Your Current Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            // The Admin route returns no result, so failure shows up only as an exception, and
            // success shows no message before closing.
            if (_changeRequestFrom == Cache.ChangeRequestFrom.Admin)
            {
                IUser proxy;
                try
                {
                    proxy = WCF.Create<IUser>();
                    // Sends the global Cache.SessionToken, not this window's Token property.
                    proxy.ChangeUserPasswordByAdmin(Cache.SessionToken, pcPasswordControl.CurrentPassword, _username, pcPasswordControl.GetNewPassword, pcPasswordControl.BypassPasswordRestrictions, _newUser);
                    _newPassword = pcPasswordControl.GetNewPassword;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else if (_changeRequestFrom == Cache.ChangeRequestFrom.User)
            {
                IUser proxy;
                try
                {
                    proxy = WCF.Create<IUser>();
                    // Item1 false means the service rejected the change and Item2 holds the
                    // reason; the dialog stays open so the user can try again.
                    Tuple<bool, string> result = proxy.ChangePassword(Token, pcPasswordControl.CurrentPassword, pcPasswordControl.GetNewPassword, _changeRequestFrom);
                    if (result.Item1 == false)
                    {
                        MessageBox.Show(result.Item2, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    else
                        MessageBox.Show("Password changed.", "Password Changed", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else if (_changeRequestFrom == Cache.ChangeRequestFrom.Launchpad)
            {
                IUser proxy;
                try
                {
                    // This route sends the request to the address in the LaunchPadBaseURI app
                    // setting instead of the default endpoint used by the other routes.
                    string baseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"];
                    proxy = WCF.Create<IUser>(baseURI);
                    Tuple<bool, string> result = proxy.ChangePasswordWithoutExpirationCheck(_username, pcPasswordControl.CurrentPassword, pcPasswordControl.GetNewPassword, _changeRequestFrom);
                    if (result.Item1 == false)
                    {
                        MessageBox.Show(result.Item2, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    else
                    {
                        // On success Item2 carries a token instead of a message, and the caller
                        // reads it back through Token.
                        _token = result.Item2;
                        MessageBox.Show("Password changed.", "Password Changed", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                // Any other request source closes the dialog as cancelled without contacting the
                // service.
                DialogResult = false;
                Close();
                return;
            }

            // Reached only when the chosen route finished without returning early.
            DialogResult = true;
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
