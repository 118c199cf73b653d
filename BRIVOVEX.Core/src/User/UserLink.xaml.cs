/*
 * Home-screen tile that opens the user administration dashboard through the portal controller when
 * its button is clicked. The dashboard is built lazily on the first click and reused afterwards,
 * so later clicks return to the same instance with its state intact. The IHomeScreenLink
 * properties expose label, group, ordering and visibility as plain settable fields. Visibility is
 * seeded once from the UserWrite role check when the control is created.
 */
namespace BRIVOVEX.Core.User
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    /// <summary>
    /// Interaction logic for UserLink.xaml
    /// </summary>
    public partial class UserLink : UserControl, Portal.IHomeScreenLink
    {
        private PortalController _controller = null;
        /// <summary>
        /// Null until the first click; kept so that repeated clicks reuse one dashboard rather than
        /// building a new one.
        /// </summary>
        private Admin.Dashboard _profileDashboard = null;
        private string _masterTableHeaderName = "Users";
        private string _groupName = "User Management";
        private int _displayOrder = 0;
        private int _groupDisplayOrder = 40;
        /// <summary>
        /// Evaluated once when the control is constructed, so a later change in the user's roles is
        /// not seen unless IsDisplayed is set.
        /// </summary>
        private bool _isDisplayed = Utility.Roles.HasAccess("UserWrite");

        public UserLink(PortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (_profileDashboard == null)
                {
                    _profileDashboard = new Admin.Dashboard();
                }

                _controller.AddMenuItems(_profileDashboard);
                // HeaderTitle.Content must be non-null here, because ToString is called on it to
                // supply the view title.
                _controller.SetCurrentView(_profileDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                // Runs in finally so the wait cursor is cleared even if building or showing the
                // dashboard throws.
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
