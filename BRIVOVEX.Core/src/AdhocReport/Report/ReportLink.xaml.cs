/*
 * Puts a home-screen link for ad hoc reporting on the portal. Clicking it opens a report dashboard
 * through the portal controller. The menu label, group, display orders and visibility flag come
 * from fields with defaults, which callers can read or change through the link's properties.
 */
using BRIVOVEX.Core.Portal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// Interaction logic for ReportLink.xaml
    /// </summary>
    public partial class ReportLink : UserControl, IHomeScreenLink
    {
        /// <summary>
        /// Set by the constructor and used on each click to register menu items and switch the
        /// current view.
        /// </summary>
        private PortalController _controller = null;
        /// <summary>
        /// Made on the first click and then reused, so later clicks show the same dashboard
        /// instance.
        /// </summary>
        private Dashboard _reportDashboard = null;
        private string _masterTableHeaderName = "Reports";
        private string _groupName = "Adhoc Reporting Management";
        private int _displayOrder = 30;
        private int _groupDisplayOrder = 30;
        private bool _isDisplayed = false;

        public ReportLink(PortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows a wait cursor while the dashboard is built and shown; the finally block
                // clears the override even if a step throws.
                Mouse.OverrideCursor = Cursors.Wait;
                if (_reportDashboard == null)
                {
                    _reportDashboard = new Dashboard();
                }
                _controller.AddMenuItems(_reportDashboard);
                // The text of the header element becomes the view title.
                _controller.SetCurrentView(_reportDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public string MenuLabel
        {
            get
            { return _masterTableHeaderName; }
            set
            { _masterTableHeaderName = value; }
        }

        public int DisplayOrder
        {
            get
            { return _displayOrder; }
            set
            { _displayOrder = value; }
        }

        public string GroupName
        {
            get
            { return _groupName; }
            set
            { _groupName = value; }
        }

        public int GroupDisplayOrder
        {
            get
            { return _groupDisplayOrder; }
            set
            { _groupDisplayOrder = value; }
        }

        public bool IsDisplayed
        {
            get
            { return _isDisplayed; }
            set
            { _isDisplayed = value; }
        }
    }
}
