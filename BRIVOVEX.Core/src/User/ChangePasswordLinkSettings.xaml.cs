/*
 * Adds a home-screen settings link that opens a modal change-password dialog for the signed-in
 * user. The constructor only stores the portal controller. The button handler copies the first
 * cached session's token and the first user's details into the dialog before showing it. The
 * remaining properties give the home screen the menu label, group, ordering and visibility it uses
 * to place the link.
 */
using System.Windows;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.User.Admin;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.User
{
    public partial class ChangePasswordLinkSettings : System.Windows.Controls.UserControl, IHomeScreenLink
    {
        private SettingsPortalController _controller = null;
        private string _masterTableHeaderName = "Change Password";
        private string _groupName = "System Management";
        /// <summary>
        /// Ordering values used to place the link within its group and to place the group among
        /// other groups.
        /// </summary>
        private int _displayOrder = 10;
        private int _groupDisplayOrder = 20;

        private bool _isDisplayed = true;

        public ChangePasswordLinkSettings(SettingsPortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;


        } // end constructor

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // Index 0 is read from both the Session and User arrays, so each must hold at least
            // one entry.
            var session = Cache.GetSessionInfo();

            var changePassWindow = new ChangePassword(false);
            changePassWindow.SetChangeRequestFrom = Cache.ChangeRequestFrom.User;
            changePassWindow.Token = session.Session[0].Token;
            changePassWindow.Username = session.User[0].Username;
            changePassWindow.SetFullName = session.User[0].Name.Trim();
            changePassWindow.SetProfileID = session.User[0].ProfileID;
            changePassWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Blocks until the dialog closes.
            changePassWindow.ShowDialog();

        }

        #region IHomeScreenLink Members

        public string MenuLabel
        {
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
            get { return _isDisplayed; }

            set { _isDisplayed = value; }
        }
        #endregion
    }
}
