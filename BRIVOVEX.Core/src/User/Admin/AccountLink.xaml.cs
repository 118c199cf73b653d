/*
 * Shows a user's linked external accounts in a modal window and lets the user add, edit and delete
 * them. The window gets its data from the manager's Payload table, and every change goes back
 * through that same manager. Add and edit both open an AccountLinkSetup dialog. When the dialog
 * returns true, the add path appends a row and the edit path keeps the change, and each then calls
 * Save. Closing the window sends a "refresh" message, except when it was opened from Admin or
 * NewAccount.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Part;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.User.Admin
{
    public partial class AccountLink : Window, IPart
    {
        /// <summary>
        /// The view source declared in XAML resources; Window_Loaded, the add path and
        /// EditAccountLink all work through this one instance.
        /// </summary>
        private CollectionViewSource _cvsUserAccountLink;
        private CancelTracker _cancelTracker;
        private AccountLinkManager _manager;
        private Cache.ChangeRequestFrom _changeRequestFrom; //This is to track where this part is opened from.

        private string _title = "Linked Accounts";
        public event EventHandler PartTitleChanged;
        private HotkeyCommands _hotkey = new HotkeyCommands();
        private bool _adminAccess = Roles.HasAccess("SRAdmin");

        public AccountLink()
        {
            InitializeComponent();

            // The cast throws if the XAML resource is missing or has another type, so the window
            // cannot be built without it.
            _cvsUserAccountLink = (CollectionViewSource) FindResource("cvsUserAccountLink");

            Loaded += Window_Loaded;
            Closing += AccountLink_Closing;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching the handler makes the data binding run once, even if the window is loaded
            // again.
            Loaded -= Window_Loaded;

            // Manager must already be set here, or _manager is null and this throws; LaunchViewer
            // sets Manager before it calls ShowDialog.
            DataSetHelper.SetDataSource(_cvsUserAccountLink, _manager.Payload.FabUserAccountLink);

            DataSetHelper.SetPartView(this, _cvsUserAccountLink);
        }

        public Cache.ChangeRequestFrom SetChangeRequestFrom
        {
            set { _changeRequestFrom = value; }
        }

        private void AccountLink_Closing(object sender, CancelEventArgs e)
        {
            // Detaching first means the cleanup below runs once per window.
            Closing -= AccountLink_Closing;

            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            _cancelTracker = null;
            _manager = null;

            // A refresh is sent only when the window was opened from somewhere other than Admin or
            // NewAccount; the default value of _changeRequestFrom counts as "somewhere other"
            // unless it is one of those two.
            if (_changeRequestFrom != Cache.ChangeRequestFrom.Admin && _changeRequestFrom != Cache.ChangeRequestFrom.NewAccount)
                Messenger.Default.Send(new NotificationMessage("refresh")); //Whoever is listeing will get this message and be able to act on it. MVVMlight implementation of RegisterMessage Pattern
        }

        /// <summary>
        /// Looks the view source up again by resource key instead of using _cvsUserAccountLink;
        /// both point to the same resource.
        /// </summary>
        public dsdUserAccountLink.UserAccountLinkRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdUserAccountLink.UserAccountLinkRow>(FindResource("cvsUserAccountLink"));
        }

        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            get { return _manager; }
            set { _manager = (AccountLinkManager) value; }
        }

        public bool IsNewRow { get; set; }

        /// <summary>
        /// Does the same cleanup and refresh as AccountLink_Closing, then always returns true, so
        /// closing is never blocked.
        /// </summary>
        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            _cancelTracker = null;
            _manager = null;

            if (_changeRequestFrom != Cache.ChangeRequestFrom.Admin && _changeRequestFrom != Cache.ChangeRequestFrom.NewAccount)
                Messenger.Default.Send(new NotificationMessage("refresh")); //Whoever is listeing will get this message and be able to act on it. MVVMlight implementation of RegisterMessage Pattern

            return true;
        }

        /// <summary>
        /// Unlike ClosePart, this keeps the cancel tracker and the manager; it only sends the
        /// conditional refresh.
        /// </summary>
        public void CancelPart()
        {
            if (_changeRequestFrom != Cache.ChangeRequestFrom.Admin && _changeRequestFrom != Cache.ChangeRequestFrom.NewAccount)
                Messenger.Default.Send(new NotificationMessage("refresh")); //Whoever is listeing will get this message and be able to act on it. MVVMlight implementation of RegisterMessage Pattern
        }

        private void cmdAddABIAccount_Click(object sender, RoutedEventArgs e)
        {
            LaunchAccountSetup("ABI", "ABIVB6");
        }

        private void cmdAddISFAccount_Click(object sender, RoutedEventArgs e)
        {
            LaunchAccountSetup("ISF", "ISFDG3");
        }

        /// <summary>
        /// Shared by the ABI and ISF buttons. The account type sets the dialog title and the rules
        /// it enforces, and the module key is stored on the new row. Example: the ABI button passes
        /// "ABI" and "ABIVB6".
        /// </summary>
        private void LaunchAccountSetup(string accountType, string moduleKey)
        {
            var accountSetup = new AccountLinkSetup
            {
                Manager = _manager,
                Owner = this,
                IsNewRow = true,
                AccountType = accountType,
                ModuleKey = moduleKey
            };
            accountSetup.Title = "Setup a New " + accountType + " Account Link";
            accountSetup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog returns true only when the dialog's OK path set DialogResult, which for a
            // new row requires a valid login check.
            if (accountSetup.ShowDialog() == true)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Name comes from the dialog, and for ABI it already ends in " - " plus the
                    // filer code. The row gets the current local time and true as its last value.
                    _manager.Payload.FabUserAccountLink.AddFabUserAccountLinkRow(moduleKey, accountSetup.Name,
                        accountSetup.Filer, accountSetup.UserName, accountSetup.Password, DateTime.Now,
                        accountSetup.Email, true);
                    // Save sends the Added row to the service, reloads from the server, merges,
                    // and accepts changes.
                    _manager.Save(true);
                    // Refreshes the view so the merged rows appear without reopening the window.
                    DataSetHelper.RefreshViewSource(_cvsUserAccountLink); //Make sure it refreshes
                }
                finally
                {
                    // Restoring the cursor in finally means a failed save does not leave the wait
                    // cursor stuck.
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void cmdDeleteAccount_Click(object sender, MouseButtonEventArgs e)
        {
            // The click comes from an element inside a grid row; walking up to the GridViewRow
            // finds which record was clicked.
            GridViewRow row = UIHelper.TryFindParent<GridViewRow>(sender as DependencyObject);
            if (row != null)
            {
                if (row.Item is DataRowView)
                {
                    if (MsgBox.Show(UIHelper.TryFindParent<Window>(sender as System.Windows.Controls.Image),"Are you sure you want to delete the selected Account Link?", "Confirm Account Link Delete",
                         MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Assumes the UserAccountLinkID column holds a long; the unboxing cast
                        // throws for any other type.
                        long id = (long)(((DataRowView)row.Item).Row["UserAccountLinkID"]);
                        // Delete calls the service first and then removes the matching local rows,
                        // so no Save is needed afterwards.
                        _manager.Delete(id);
                    }
                }
            }
        }

        private void cmdEditAccount_Click(object sender, MouseButtonEventArgs e)
        {
            GridViewRow row = UIHelper.TryFindParent<GridViewRow>(sender as DependencyObject);
            if (row != null)
            {
                if (row.Item is DataRowView)
                {
                    EditAccountLink((DataRowView)row.Item);
                }
            }
        }

        private void grdAccountLink_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only when the double-click started inside a row, so clicks on headers or empty
            // space do nothing.
            if (((FrameworkElement) e.OriginalSource).ParentOfType<GridViewRow>() != null)
            {
                var row = (DataRowView) grdAccountLink.SelectedItem;
                if (row == null)
                    return;
                EditAccountLink(row);
            }
        }

        /// <summary>
        /// The dialog edits the data row it gets as DataContext. OK saves every pending change, and
        /// Cancel calls RejectChanges on the whole table, which undoes every pending change there,
        /// not just this row's.
        /// </summary>
        private void EditAccountLink(DataRowView gridRow)
        {
            // Makes the edited row current in the view before the dialog opens.
            DataSetHelper.SetCurrentRowOnViewSource(_cvsUserAccountLink, gridRow.Row);

            var accountSetup = new AccountLinkSetup
            {
                Manager = _manager,
                Owner = this,
                DataContext = gridRow.Row,
                IsNewRow = false
            };
            accountSetup.Title = "Edit Linked Account";
            accountSetup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (accountSetup.ShowDialog() == true)
            {
                _manager.Save(true);
            }
            else
            {
                _manager.Payload.FabUserAccountLink.RejectChanges();
            }
        }
    }
}
