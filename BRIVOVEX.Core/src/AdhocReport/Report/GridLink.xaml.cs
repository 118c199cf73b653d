/*
 * Home screen tile that opens the grids dashboard in the portal when its button is clicked. The
 * DashBoardGrids instance is created on the first click and kept, so later clicks hand the same
 * object to the PortalController, first for its menu items and then as the current view. The
 * IHomeScreenLink properties are plain fields with defaults: label Grids, display order 10, and
 * group order 30 in the same group as PickerLink, which uses display order 20.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BRIVOVEX.Core.Portal;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// Interaction logic for GridLink.xaml
    /// </summary>
    public partial class GridLink : UserControl, IHomeScreenLink
    {
        /// <summary>
        /// Set once by the constructor and used on every click.
        /// </summary>
        private PortalController _controller = null;
        /// <summary>
        /// Null until the first click; from then on the same dashboard is reused for the life of
        /// this link.
        /// </summary>
        private DashBoardGrids _gridDashboard = null;

        private string _masterTableHeaderName = "Grids";
        private string _groupName = "Adhoc Reporting Management";

        private int _displayOrder = 10;
        private int _groupDisplayOrder = 30;
        /// <summary>
        /// Starts false and changes only through the IsDisplayed setter.
        /// </summary>
        private bool _isDisplayed = false;

        public GridLink(PortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The finally block clears the wait cursor even if creating or showing the dashboard
            // throws.
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                //Create dashboard instance if needed
                if (_gridDashboard == null)
                {
                    _gridDashboard = new DashBoardGrids();
                }
                // Menu items are added before the view is switched, on every click, not only the
                // first.
                _controller.AddMenuItems(_gridDashboard);
                // Uses the XAML header text as the view title; a null Content would make ToString
                // throw NullReferenceException.
                _controller.SetCurrentView(_gridDashboard, true,this.HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        #region "IHomeScreenLink Implementation"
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
