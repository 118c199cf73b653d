/*
 * Implements a portal home-screen link. When its button is clicked it creates a release dashboard
 * once, registers the dashboard's menu items with the portal controller and shows it as the
 * current view, titled from the link's header. Menu label, group, display orders and visibility
 * are settable properties backed by fields with defaults, and visibility starts from whether the
 * user holds the DeploymentWrite role.
 */
namespace BRIVOVEX.Core.Deployment {
    
    /// <summary>
    /// ReleaseLink
    /// </summary>
    public partial class ReleaseLink : System.Windows.Controls.UserControl, BRIVOVEX.Core.Portal.IHomeScreenLink, System.Windows.Markup.IComponentConnector {
        
        private PortalController _controller = null;

        private BRIVOVEX.Core.Deployment.Admin.ReleaseDashboard _releaseDashboard = null;

        private string _masterTableHeaderName = "Release";

        private string _groupName = "Product Release Management";

        private int _displayOrder = 1;

        private int _groupDisplayOrder = 20;

        /// <summary>
        /// Evaluated once when the control is constructed, so a later role change has no effect
        /// unless IsDisplayed is set.
        /// </summary>
        private bool _isDisplayed  = BRIVOVEX.Core.Utility.Roles.HasAccess("DeploymentWrite");

        public ReleaseLink(PortalController Controller) {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // The dashboard is kept in a field and reused on later clicks, but AddMenuItems
                // runs on every click.
                if ((_releaseDashboard == null)) {
                    _releaseDashboard = new BRIVOVEX.Core.Deployment.Admin.ReleaseDashboard();
                }
                _controller.AddMenuItems(_releaseDashboard);
                // HeaderTitle.Content.ToString() throws NullReferenceException if the header has
                // no content.
                _controller.SetCurrentView(_releaseDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally {
                // Restores the normal cursor even when building or showing the dashboard throws.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        public string MenuLabel {
            get { return _masterTableHeaderName; }
            set { _masterTableHeaderName = value; }
        }

        public int DisplayOrder {
            get { return _displayOrder; }
            set { _displayOrder = value; }
        }

        public string GroupName {
            get { return _groupName; }
            set { _groupName = value; }
        }

        public int GroupDisplayOrder {
            get { return _groupDisplayOrder; }
            set { _groupDisplayOrder = value; }
        }

        public bool IsDisplayed {
            get { return _isDisplayed; }
            set { _isDisplayed = value; }
        }
    }
}
