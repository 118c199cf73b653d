/*
 * A WPF dialog that collects an email address, username, name, phone and password, checks them
 * locally and against a remote IUser service, then sends a new dsdUser dataset to that service to
 * create the account. The username box copies the email box until the user types a different
 * username; a flag shared by the two TextChanged handlers tracks this. cmdOK_Click runs its checks
 * in a fixed order and stops at the first failure with a message box. Only a successful creation
 * sets DialogResult to true, while the Close button sets it to false.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Interaction logic for NewAccount.xaml
    /// </summary>
    public partial class NewAccount : Window
    {
        /// <summary>
        /// Read once when the window is constructed; Window_Loaded shows a configuration error if
        /// it is null or empty, and both service calls use it.
        /// </summary>
        string baseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"];
        /// <summary>
        /// Set in cmdOK_Click just before InitializeUserDataAndCreateNewUser reads it, so that
        /// order must be kept.
        /// </summary>
        string properName = "";
        /// <summary>
        /// True while the username differs from the email and is not empty; while it is false,
        /// typing in the email box overwrites the username.
        /// </summary>
        bool _usernameEdited = false;

        public NewAccount()
        {
            InitializeComponent();
            this.Icon = LaunchpadHelper.WindowIcon;
            pcPasswordControl.SetChangeRequestFrom = Core.Utility.Cache.ChangeRequestFrom.NewAccount;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps the config check and focus step to a single run, even if WPF
            // raises Loaded again.
            this.Loaded -= this.Window_Loaded;
            if ((baseURI == null) || (baseURI == ""))
            {
                MessageBox.Show("Configuration error. Please contact Support for assistance.", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            Keyboard.Focus(this.txtEmail);
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_usernameEdited)
            {
                // Setting the username raises txtUsername_TextChanged, which sees the text equal
                // to the email and leaves the flag false.
                this.txtUsername.Text = this.txtEmail.Text;
            }

        }

        private void txtUsername_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((this.txtUsername.Text != "")&&(this.txtUsername.Text != this.txtEmail.Text))
            {
                _usernameEdited = true;
            }
            else
            {
                _usernameEdited = false;
            }
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // All spaces are removed from the email, inner ones too, but the username is only
            // trimmed at its ends. Writing the email back raises txtEmail_TextChanged, which may
            // copy it into the username before the username is trimmed.
            this.txtEmail.Text = this.txtEmail.Text.Replace(" ", "");
            this.txtUsername.Text = this.txtUsername.Text.Trim();
            // make sure email was entered
            if (this.txtEmail.Text == "")
            {
                MessageBox.Show("Please enter a valid email address.", "Enter Email Address", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Keyboard.Focus(this.txtEmail);
                return;
            }

            // make sure username was entered
            if (this.txtUsername.Text == "")
            {
                MessageBox.Show("Please enter a username.", "Enter Username", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Keyboard.Focus(this.txtUsername);
                return;
            }

            // Ensure password has been entered
            if(this.pcPasswordControl.GetNewPassword == "")
            {
                MessageBox.Show("Password is invalid, please ensure the entered password is valid and confirmed.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Make sure email isn't being used already
            try
            {
                // One proxy serves both uniqueness checks, and any exception from creating it or
                // from either call is reported as a connection error.
                IUser ix = WCF.Create<IUser>(this.baseURI);
                if (!(ix.IsEmailAddressUnused(this.txtEmail.Text)))
                {
                    MessageBox.Show("Email Address - " + this.txtEmail.Text + " - has already been registered. Please enter a different Email Address.", "Email Address Already Registered", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }


                // Make sure username isn't being used already
                if (!(ix.IsUsernameUnused(this.txtUsername.Text)))
                {
                    MessageBox.Show("Username - " + this.txtUsername.Text + " - has already been registered. Please enter a different Username.", "Username Already Registered", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            catch
            {
                MessageBox.Show("Unable to contact the server. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The separating space is always added, so "Ann" with an empty last name gives "Ann "
            // and two empty names give " ", which passes the 150 limit.
            properName = this.txtFirstName.Text.Trim() + " " + this.txtLastName.Text.Trim();

            if (properName.Length > 150)
            {
                MessageBox.Show("Name is too long. Please make sure both first name and last name combined are less than or equal to 150 characters.", "Name Too Long", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Runs only after every check above has passed, so the service is called once per
            // successful click.
            if (!InitializeUserDataAndCreateNewUser())
            {
                MessageBox.Show("Error creating user '" + this.txtUsername.Text + "'.\r\n\r\nUser account was not created.", "Error Creating New User", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            MessageBox.Show("New user '" + this.txtUsername.Text + "' created.", "New User Created", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            
            // Lets the code that opened this dialog with ShowDialog see that an account was
            // created.
            this.DialogResult = true;
            this.Close();
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private bool InitializeUserDataAndCreateNewUser()
        {
            // Initialize User and UserProfile
            UserData userData = new UserData();
            dsdUser userDS = new dsdUser();
            // The password is hashed before it goes into the row, and the PasswordSalt column is
            // left empty.
            dsdUser.UserRow userRow = userDS.User.AddUserRow(
                UserID: -1,
                Username: this.txtUsername.Text,
                Password: Core.Utility.Security.HashPassword(this.pcPasswordControl.GetNewPassword),
                FirstName: "",
                MiddleName: "",
                ProperName: this.properName,
                EmailAddress: this.txtEmail.Text,
                IsEnabled: true,
                IsDefaultGroupUser: false,
                ProfileID: "",
                AddedDate: System.DateTime.Now,
                IsADAuthenticated: false,
                ADServer: "",
                PasswordLastChanged: DateTime.Now,
                TempPasswordExpire: DateTime.Now,
                InvalidPasswordCount: 0,
                PasswordSalt: "",
                ForcePasswordChange: false,
                WorkspaceTerminal: "",
                ContactIP: "",
                ContactPhone: this.txtPhone.Text,
                IsDisabled: false,
                DisableContext: "",
                DisableReason: "",
                IsSystemGenerated: false);

            // These three columns are set to DBNull after the row is added, replacing the dates
            // and flag passed above.
            userRow.SetIsADAuthenticatedNull();
            userRow.SetPasswordLastChangedNull();
            userRow.SetTempPasswordExpireNull();

            // Links the profile to the new user row, passing the row's empty ProfileID.
            dsdUser.UserProfileRow userProfileRow = userDS.UserProfile.AddUserProfileRow(userRow, userRow.ProfileID);

            // Gives the new profile a single system role.
            userDS.UserProfileSystemRole.AddUserProfileSystemRoleRow(userProfileRow, "SBnetGenericAccess");

            userData.Data = userDS;

            UserData newUser = CreateNewUser(userData);

            // Success means the service returned a dataset with at least one User row; a null from
            // CreateNewUser counts as failure.
            if((newUser != null)
                && (newUser.Data != null)
                && (newUser.Data.User.Rows.Count > 0))
            {
                // user created!
                return true;
            }

            // User creation failured
            return false;
        }

        private UserData CreateNewUser(UserData userData)
        {
            try
            {
                IUser ix = WCF.Create<IUser>(this.baseURI);
                // Any exception from creating the proxy or from the call is swallowed and becomes
                // a null result.
                return ix.CreateNewAccount(userData);
            }
            catch
            {
                return null;
            }
        }
    }
}
