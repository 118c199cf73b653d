/*
 * Dialog that asks the user service to send a temporary password for a username. On load it reads
 * an optional company name from the branding assembly's resources and focuses the username box. OK
 * trims and checks the username, asks the service whether it exists, looks up its email address
 * and requests a reset email whose subject carries the brand name. DialogResult becomes true only
 * when that path finishes without an exception; Close sets it false.
 */
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.Utility;
using System;
using System.Configuration;
using System.Resources;
using System.Windows;
using System.Windows.Input;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Interaction logic for ForgotPassword.xaml
    /// </summary>
    public partial class ForgotPassword : Window
    {
        /// <summary>
        /// Service address read from the LaunchPadBaseURI app setting when the window is created;
        /// it is null if the setting is absent.
        /// </summary>
        private string baseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"];
        /// <summary>
        /// Stays empty unless the branding resources supply a non-empty BrandingCompanyName;
        /// cmdOK_Click then uses a fixed default name instead.
        /// </summary>
        private string _brandingCompanyName = "";

        public ForgotPassword()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
            Icon = LaunchpadHelper.WindowIcon;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing means the branding lookup and focus run only on the first Loaded
            // event.
            Loaded -= Window_Loaded;

            //In branding.dll - get company name if defined.
            ResourceManager resourceSet = new ResourceManager("Brand.Properties.Resources", LaunchpadHelper.BrandingAssembly);
            // A failure while reading the resource, such as a missing resource set, is swallowed
            // so the window still opens with the default brand.
            try
            {
                if (!String.IsNullOrEmpty(resourceSet.GetString("BrandingCompanyName"))) _brandingCompanyName = resourceSet.GetString("BrandingCompanyName");
            }
            catch { }

            //Set focus
            Keyboard.Focus(txtUsername);
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            string sBrand = String.IsNullOrEmpty(_brandingCompanyName) ? "FenmeBex" : _brandingCompanyName;

            // The trimmed value is written back so the box and every later service call use the
            // same text; input of only spaces becomes empty and is rejected below.
            txtUsername.Text = txtUsername.Text.Trim();

            if (txtUsername.Text == "")
            {
                MessageBox.Show("Please enter a username.", "Enter Username", MessageBoxButton.OK, MessageBoxImage.Information);
                Keyboard.Focus(txtUsername);
                return;
            }

            IUser onlineUserService = WCF.Create<IUser>(baseURI);

            // True means no account has this name, so nothing is sent and the dialog stays open.
            if (onlineUserService.IsUsernameUnused(txtUsername.Text))
            {
                MessageBox.Show("Username - " + txtUsername.Text + " - does not exist.", "Invalid Username", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            string sInitEmailSubject = sBrand + " Reset Password Request";
            // The body keeps the literal ##USR## and ##PW## tokens; nothing here substitutes them.
            string sInitEmailBody = "The temporary password for ##USR## is ##PW##";
           
            try
            {
                string sEmailAddress = onlineUserService.GetEmailAddressByUsername(txtUsername.Text);
                
                // The reset is requested only when the lookup returns a non-empty address.
                if (sEmailAddress != "")
                {
                    onlineUserService.InitializePassword(sInitEmailSubject, sInitEmailBody, sEmailAddress, 1, txtUsername.Text);
                }
            }
            catch (Exception err)
            {
                // A service error shows its message and leaves the dialog open for another try.
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            MessageBox.Show("An email containing the password information has been sent to the email address associated with your Username. Please check your inbox.", "Email Sent", MessageBoxButton.OK, MessageBoxImage.Information);
            DialogResult = true;
            Close();
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
