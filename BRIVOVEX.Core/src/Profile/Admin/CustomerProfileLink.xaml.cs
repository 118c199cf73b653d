/*
 * Puts a "Profiles" entry on the settings home screen and opens the profile dashboard when it is
 * clicked. The label, group, ordering and visibility are exposed through IHomeScreenLink and can
 * be overwritten by the host. Visibility starts as true only when the user has both the
 * ProfileWrite and CustomerProfileAccess roles. On each click the link hands its dashboard to the
 * controller passed into the constructor, first to add menu items and then to show it as the
 * current view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Portal;

namespace BRIVOVEX.Core.Profile.Admin
{
    /// <summary>
    /// Interaction logic for CustomerProfileLink.xaml
    /// </summary>
    public partial class CustomerProfileLink : UserControl, IHomeScreenLink
    {
        private SettingsPortalController _controller = null;
        /// <summary>
        /// Created on the first click and reused after that, so every later click passes the same
        /// Dashboard instance to the controller.
        /// </summary>
        private Dashboard _profileDashboard = null;

        private string _masterTableHeaderName = "Profiles";
        private string _groupName = "Profile Settings";
        private int _displayOrder = 99;
        private int _groupDisplayOrder = 40;
        /// <summary>
        /// The field initializer runs once, when the control is constructed, so role changes after
        /// that are not seen unless the setter is used.
        /// </summary>
        private bool _isDisplayed = Roles.HasAccess("ProfileWrite") && Roles.HasAccess("CustomerProfileAccess");

        public CustomerProfileLink(SettingsPortalController controller)
        {
            InitializeComponent();
            _controller = controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor covers building the dashboard and switching the view, and the
                // finally block clears it even if the controller throws.
                Mouse.OverrideCursor = Cursors.Wait;

                if (_profileDashboard == null)
                {
                    _profileDashboard = new Dashboard();
                }
                // Runs on every click, including when the dashboard is being reused.
                _controller.AddMenuItems(_profileDashboard);

                //Calls controller 
                _controller.SetCurrentView(_profileDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                // Setting null drops the override and restores the normal cursor.
                Mouse.OverrideCursor = null;
            }
        }

        //Implementation of Interface 
        #region IHomeScreenLink

        public string MenuLabel
        {
            // MenuLabel is stored in the header-name field, which starts as "Profiles".
            get { return _masterTableHeaderName; }
            set { _masterTableHeaderName = value; }
        }

        public int DisplayOrder
        {
            get { return _displayOrder; }
            set { _displayOrder = value; }
        }

        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        public int GroupDisplayOrder
        {
            get { return _groupDisplayOrder; }
            set { _groupDisplayOrder = value; }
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

        #endregion
    }
}
