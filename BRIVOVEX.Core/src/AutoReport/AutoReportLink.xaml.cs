/*
 * Shows a home-screen link that opens the auto-report dashboard in the portal controller when
 * clicked. The dashboard is created on the first click and reused after that, so its state carries
 * over between visits. Label, group and ordering start from fixed defaults and can be changed
 * through the settable properties.
 */
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// Interaction logic for AutoReportLink.xaml
    /// </summary>
    public partial class AutoReportLink : UserControl, IHomeScreenLink
    {
        private PortalController _controller = null;
        private AutoReportDashboard _autoReportDashboard = null;
        private string _masterTableHeaderName = "AutoReport";
        private String _groupName = "System Management";
        private int _displayOrder = 70;
        private int _groupDisplayOrder = 10;
        /// <summary>
        /// The role check runs once, when the link is constructed. Later role changes do not alter
        /// visibility unless IsDisplayed is set.
        /// </summary>
        private bool _isDisplayed = Roles.HasAccess("AutoReportWrite");

        public AutoReportLink(PortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The finally block restores the cursor even if the controller calls throw.
                Mouse.OverrideCursor = Cursors.Wait;
                if (_autoReportDashboard == null)
                {
                    _autoReportDashboard = new AutoReportDashboard();
                }
                // Menu items are added before the view switches, and the view title is the text of
                // the HeaderTitle label.
                _controller.AddMenuItems(_autoReportDashboard);
                _controller.SetCurrentView(_autoReportDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public String MenuLabel
        {
            get { return _masterTableHeaderName; }
            set { _masterTableHeaderName = value; }
        }

        public int DisplayOrder
        {
            get { return _displayOrder; }
            set { _displayOrder = value; }
        }

        public String GroupName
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
    }
}
