/*
 * Settings-portal tile that opens the user Dashboard through a SettingsPortalController when
 * clicked, listed under the System Management group at group order 20. The dashboard is created on
 * the first click and cached, so each later click hands the same instance back to the controller.
 * The IHomeScreenLink properties are plain settable wrappers over the label, group, ordering and
 * visibility fields. Visibility starts from the UserWrite access check made at construction.
 */
namespace BRIVOVEX.Core.User
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BRIVOVEX.Core.Portal;
    using BRIVOVEX.Core.User.Admin;
    using BRIVOVEX.Core.Utility;
    /// <summary>
    /// Interaction logic for UserLinkSettings.xaml
    /// </summary>
    public partial class UserLinkSettings : UserControl, Portal.IHomeScreenLink
    {
        private SettingsPortalController _controller = null;
        /// <summary>
        /// Stays null until the first click and is then reused, so dashboard state survives leaving
        /// and returning to it.
        /// </summary>
        private Dashboard _userDashboard = null;
        private string _masterTableHeaderName = "Users";
        private string _groupName = "System Management";
        private int _displayOrder = 0;
        private int _groupDisplayOrder = 20;
        /// <summary>
        /// Checked once as the field initializer runs, before the constructor body, and not
        /// refreshed afterwards unless IsDisplayed is assigned.
        /// </summary>
        private bool _isDisplayed = Roles.HasAccess("UserWrite");

        public UserLinkSettings(SettingsPortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (_userDashboard == null)
                {
                    _userDashboard = new Dashboard();
                }

                _controller.AddMenuItems(_userDashboard);
                // The title passed to the view comes from the XAML HeaderTitle label, so its
                // Content must be set or ToString will fail.
                _controller.SetCurrentView(_userDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                // Cleared in finally so the cursor is restored whether or not adding menu items or
                // switching the view throws.
                Mouse.OverrideCursor = null;
            }
        }

        public string MenuLabel
        {
            get
            {
                return _masterTableHeaderName;
            }
            set
            {
                _masterTableHeaderName = value;
            }
        }

        public int DisplayOrder
        {
            get
            {
                return _displayOrder;
            }
            set
            {
                _displayOrder = value;
            }
        }

        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
            }
        }

        public int GroupDisplayOrder
        {
            get
            {
                return _groupDisplayOrder;
            }
            set
            {
                _groupDisplayOrder = value;
            }
        }

        public bool IsDisplayed
        {
            get
            {
                return _isDisplayed;
            }
            set
            {
                _isDisplayed = value;
            }
        }
    }
}
