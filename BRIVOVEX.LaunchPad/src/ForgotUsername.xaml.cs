/*
 * Dialog that asks the user service to email the username linked to an email address. On load it
 * reads an optional brand name from the branding assembly and focuses the email box. OK strips
 * spaces, checks that the address is known and then sends a request whose subject and body include
 * the brand name and the address. DialogResult becomes true only when the request completes
 * without an exception.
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
    /// Interaction logic for ForgotUsername.xaml
    /// </summary>
    public partial class ForgotUsername : Window
    {
        private string baseURI = ConfigurationManager.AppSettings["LaunchPadBaseURI"];
        /// <summary>
        /// Stays empty unless the branding resources supply a non-empty BrandingCompanyName.
        /// </summary>
        private string _brandingCompanyName = "";

        public ForgotUsername()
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
            // A failure while reading the resource is swallowed so the window still opens with the
            // default brand.
            try
            {
                if (!String.IsNullOrEmpty(resourceSet.GetString("BrandingCompanyName"))) _brandingCompanyName = resourceSet.GetString("BrandingCompanyName");
            }
            catch { }
            
            //Set focus
            Keyboard.Focus(txtEmail);
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Uses a fixed default name when the branding resources gave no company name.
            string sBrand = String.IsNullOrEmpty(_brandingCompanyName) ? "FenmeBex" : _brandingCompanyName;

            txtEmail.Text = txtEmail.Text.Replace(" ", "");

            if (txtEmail.Text == "")
            {
                MessageBox.Show("Please enter a valid email address.", "Enter Email Address", MessageBoxButton.OK, MessageBoxImage.Information);
                Keyboard.Focus(txtEmail);
                return;
            }

            IUser onlineUserService = WCF.Create<IUser>(baseURI);

            // True means no account uses this address; the message then names the brand, which is
            // the default name when branding supplies none.
            if (onlineUserService.IsEmailAddressUnused(txtEmail.Text))
            {
                MessageBox.Show("Email Address - " + txtEmail.Text + " - is not associated with a " + sBrand + " Username.", "Invalid Email Address", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            string sForgotUsernameSubject = sBrand + " Username Request";
            // The body ends with a colon; the username itself is not added by this code.
            string sForgotUsernameBody = "The " + sBrand + " Username associated with the email address " + txtEmail.Text + " is:";

            try
            {
                onlineUserService.ForgotUsername(txtEmail.Text, sForgotUsernameSubject, sForgotUsernameBody);
            }
            catch (Exception err)
            {
                // A service error shows its message and leaves the dialog open for another try.
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            MessageBox.Show("Email sent. Please check your inbox.", "Email Sent", MessageBoxButton.OK, MessageBoxImage.Information);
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
