/*
 * Login dialog bound to the shared command-line settings. OK checks that an endpoint is given,
 * plus a username and password when no token is present, then points Cache.WCFRoot at the endpoint
 * and creates a session proxy. With no token it logs in to obtain one; with a token it checks the
 * token through Tick. Success closes the dialog with DialogResult true, while any failure shows a
 * message and leaves the dialog open. Cancel closes with false.
 */
using System.Windows;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Login
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {

        public Login()
        {
            SetWindowIcon();
            // DataContext is set before InitializeComponent, so the XAML bindings resolve against
            // the shared settings object.
            DataContext = LoginHelper.CommandLineArguments;
            InitializeComponent();
        }

        private void SetWindowIcon()
        {
            Icon = LoginHelper.WindowIcon;    
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The password is copied by hand because a PasswordBox password is not bound like the
            // other fields.
            System.Windows.Controls.PasswordBox pb = (System.Windows.Controls.PasswordBox)e.Source;
            CmdLineArgs cla = (CmdLineArgs)pb.DataContext;
            cla.Password = pb.Password;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(LoginHelper.CommandLineArguments.BaseURI))
            {
                MessageBox.Show("An endpoint is required");
                return;
            }

            // A supplied token makes the username and password optional.
            if (string.IsNullOrEmpty(LoginHelper.CommandLineArguments.Token))
            {
                if (string.IsNullOrEmpty(LoginHelper.CommandLineArguments.Username))
                {
                    MessageBox.Show("A username is required");
                    return;
                }
                if (string.IsNullOrEmpty(LoginHelper.CommandLineArguments.Password))
                {
                    MessageBox.Show("A password is required");
                    return;
                }
            }

            Cache.WCFRoot = LoginHelper.CommandLineArguments.BaseURI;

            ISession session;
            try
            {
                session = WCF.Create<ISession>();
            }
            catch (System.Exception exc)
            {
                MessageBox.Show("Error creating session API: " + exc.Message);
                return;
            }

            if (string.IsNullOrEmpty(LoginHelper.CommandLineArguments.Token))
            {
                string strtoken;

                try
                {
                    strtoken = session.Login(LoginHelper.CommandLineArguments.Username, LoginHelper.CommandLineArguments.Password);
                }
                catch (System.Exception exc)
                {
                    MessageBox.Show("Error logging in user: " + exc.Message);
                    return;
                }

                // A returned token shorter than 45 characters counts as a failed login, and the
                // returned text is shown in the message. LoginHelper's startup loop instead
                // requires exactly 45.
                if (string.IsNullOrEmpty(strtoken) || strtoken.Length < 45)
                {
                    MessageBox.Show(string.Format("Login and/or password is invalid {0}", strtoken));
                    return;
                }
                // Only the settings object gets the new token here; LoginHelper.OnStartup copies
                // it into Cache.SessionToken after the dialog returns true.
                LoginHelper.CommandLineArguments.Token = strtoken;
            }
            else
            {
                bool valid;
                try
                {
                    valid = session.Tick(LoginHelper.CommandLineArguments.Token);
                }
                catch (System.Exception exc)
                {
                    MessageBox.Show("Error validating session token: " + exc.Message);
                    return;
                }
                if (!valid)
                {
                    MessageBox.Show("The session token provided is invalid.");
                    return;
                }
                // In this branch the validated token goes straight into the cache.
                Cache.SessionToken = LoginHelper.CommandLineArguments.Token;
            }
            
            DialogResult = true;
            Close();
        }
    }
}
