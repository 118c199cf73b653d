/*
 * Runs the dialog for adding or editing one linked account. The caller sets IsNewRow, AccountType
 * and ModuleKey before showing it. On load, it fetches the modules that need account links and
 * shows or hides the credential and filer fields for the mode and account type. OK checks the
 * required fields and then, for a new link, checks the existing rows in the manager for
 * duplicates. It then checks the login with the user service before copying the entered values
 * into public properties and closing with DialogResult true.
 */
using System.Linq;
using System.Windows;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.Module;
using System.Data;
using System.Windows.Data;
using System.Windows.Input;

namespace BRIVOVEX.Core.User.Admin
{
    public partial class AccountLinkSetup : Window
    {
        private CollectionViewSource _cvsUserAccountLink;
        private CollectionViewSource _cvsUserAccountLinkModules;
        /// <summary>
        /// The modules that require an account link, as loaded in Window_Loaded; OK checks them for
        /// each module's multiple-link setting.
        /// </summary>
        private dsdModule.ModuleRow[] modules;

        public AccountLinkSetup()
        {
            InitializeComponent();
            _cvsUserAccountLink = (CollectionViewSource)FindResource("cvsUserAccountLink");
            _cvsUserAccountLinkModules = (CollectionViewSource)FindResource("cvsUserAccountLinkModules");
            Loaded += Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Window_Loaded;
            // Name starts as the account type, and cmdOk later adds the filer code to it for ABI
            // links.
            this.Name = AccountType;
            DataSetHelper.SetPartView(this, _cvsUserAccountLink);
            IModule moduleClient = WCF.Create<IModule>();
            modules = moduleClient.LoadModuleList(Cache.SessionToken).Module.Where(x => x.RequiresUserAccountLink).ToArray();
            // The module view is bound only when at least one module needs a link; an empty list
            // leaves it unbound.
            if (modules.Count() > 0)
                DataSetHelper.SetDataSource(_cvsUserAccountLinkModules, modules);
            // An existing link can't have its credentials changed here, so they are hidden and the
            // filer code is read-only.
            if (!IsNewRow)
            {
                lblUserName.Visibility = Visibility.Hidden;
                txtUserName.Visibility = Visibility.Hidden;
                lblPassword.Visibility = Visibility.Hidden;
                txtPassword.Visibility = Visibility.Hidden;
                txtFilerCode.IsReadOnly = true;
            }
            // Only ABI links use a filer code, so the field is visible only for them.
            if (AccountType == "ABI")
            {
                lblFiler.Visibility = Visibility.Visible;
                txtFilerCode.Visibility = Visibility.Visible;
            }
            else
            {
                lblFiler.Visibility = Visibility.Hidden;
                txtFilerCode.Visibility = Visibility.Hidden;
            }
            Keyboard.Focus(txtUserName);
        }

        public AccountLinkManager Manager { get; set; }
        public bool IsNewRow { get; set; }

        public string Name { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Filer { get; set; }
        public string AccountType { get; set; }
        public string ModuleKey { get; set; }
        public string Email { get; set; }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            string warningBuilder = string.Empty;
            // All missing-field messages are collected, so one message box lists every problem. A
            // password is required only for a new link, and a filer code only for ABI.
            if (string.IsNullOrEmpty(txtUserName.Text))
                warningBuilder += "Please provide a User Name for this Linked Account" + System.Environment.NewLine;
            if (IsNewRow && string.IsNullOrEmpty(txtPassword.Password))
                warningBuilder += "Please provide a Password for this Linked Account" + System.Environment.NewLine;
            if (this.AccountType == "ABI" && string.IsNullOrEmpty(txtFilerCode.Text))
                warningBuilder += "Please provide a Filer Code or Company Name for this Linked Account" + System.Environment.NewLine;

            if (!string.IsNullOrEmpty(warningBuilder))
            {
                MsgBox.Show(warningBuilder);
                return;
            }
            if (IsNewRow)
            {
                //Let's not allow someone to key 2 different ABI accounts
                if (!(modules.Where(x => x.ModuleKey == ModuleKey && x.AllowMultipleAccountLinks == true).Count() > 0) &&
                    Manager.Payload.FabUserAccountLink.Where(x => x.ModuleKey == ModuleKey).Count() > 0)
                {
                    Core.Utility.MsgBox.MsgBox.Show("You cannot add a link to more than one " + this.AccountType + " module.", "Account Link Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // For ABIVB6, a duplicate is a row with the same user name, module key and filer
                // code, compared in upper case; for other modules, user name and module key are
                // enough.
                bool accountExists = ModuleKey == "ABIVB6" ? Manager.Payload.FabUserAccountLink.Where(x => x.UserName == this.txtUserName.Text && x.ModuleKey == ModuleKey && x.Filer == this.txtFilerCode.Text.ToUpper()).Count() > 0 : Manager.Payload.FabUserAccountLink.Where(x => x.UserName == this.txtUserName.Text && x.ModuleKey == ModuleKey).Count() > 0;
                if (accountExists)
                {
                    Core.Utility.MsgBox.MsgBox.Show("You've already linked to the " + this.AccountType + " module with this account.", "Account Link Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (ModuleKey == "ABIVB6")
                {
                    // For ABIVB6, a filer code may appear only once, whatever the user name.
                    if (Manager.Payload.FabUserAccountLink.Where(x => x.ModuleKey == ModuleKey && x.Filer == this.txtFilerCode.Text.ToUpper()).Count() > 0)
                    {
                        Core.Utility.MsgBox.MsgBox.Show("You already have a link to the " + this.AccountType + " module with Filer Code " + this.txtFilerCode.Text + ".", "Account Link Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            if (IsNewRow)
            {
                var userClient = WCF.Create<IUser>();
                // The filer code is sent in upper case, so "ab12" and "AB12" are treated the same.
                if (userClient.IsLoginValid(txtUserName.Text, txtPassword.Password, ModuleKey, txtFilerCode.Text.ToUpper()))
                {
                    UserName = txtUserName.Text;
                    Password = txtPassword.Password;
                    Filer = txtFilerCode.Text.ToUpper();
                    if (AccountType == "ABI")
                        Name = Name + " - " + Filer;
                    // Setting DialogResult to true makes ShowDialog in the caller return true, and
                    // the caller then adds the row and saves.
                    DialogResult = true;
                    Close();
                }
                else
                {
                    MsgBox.Show("The login information is not valid. Please try re-entering the information",
                        "Invalid Login Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                // An edit closes with true straight away; the caller saves, and it rejects the
                // table's changes only when this dialog returns false.
                DialogResult = true;
                Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
