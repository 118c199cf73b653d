/*
 * A home-screen tile that, when clicked, shows the profile Dashboard in the portal controller's
 * view area. The dashboard is created on the first click and reused on later clicks. The menu
 * label, group and ordering values come from IHomeScreenLink properties with fixed defaults.
 * Whether the tile is shown comes from the user's "ProfileWrite" access.
 */
namespace BRIVOVEX.Core.Profile.Admin
{
    using System.Windows.Controls;
    using System.Windows.Input;

    using BRIVOVEX.Core.Portal;
    using BRIVOVEX.Core.Utility;

    public partial class ProfileLink : UserControl, IHomeScreenLink
    {
        private PortalController _controller = null;
        /// <summary>
        /// Kept across clicks, so the same Dashboard instance and its state are shown again.
        /// </summary>
        private Dashboard _userDashboard = null;

        public ProfileLink(PortalController Controller)
        {
            this.InitializeComponent();

            _controller = Controller;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The finally block restores the cursor even if the controller throws.
                Mouse.OverrideCursor = Cursors.Wait;

                if (_userDashboard == null)
                {
                    _userDashboard = new Dashboard();
                }

                // Menu items are added before the view is switched to the dashboard.
                _controller.AddMenuItems(_userDashboard);
                _controller.SetCurrentView(_userDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        //Contractual Requirements
        private string _masterTableHeaderName = "Profiles";
        public string MenuLabel
        {
            get { return _masterTableHeaderName; }
            set { _masterTableHeaderName = value; }
        }

        //Contractual Requirements
        private int _displayOrder = 0;
        public int DisplayOrder
        {
            get { return _displayOrder; }
            set { _displayOrder = value; }
        }

        //Contractual Requirements
        private string _groupName = "User Management";
        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        //Contractual Requirements
        private int _groupDisplayOrder = 40;
        public int GroupDisplayOrder
        {
            get { return _groupDisplayOrder; }
            set { _groupDisplayOrder = value; }
        }

        //Contractual Requirements
        private bool _isDisplayed = Roles.HasAccess("ProfileWrite");
        /// <summary>
        /// Checked once when the tile is constructed; a later change of access does not update it.
        /// </summary>
        public bool IsDisplayed
        {
            get { return _isDisplayed; }
            set { _isDisplayed = value; }
        }
    }
}
