/*
 * Home screen tile that opens the pickers dashboard in the portal when its button is clicked.
 * Because the DashBoardPickers constructor loads its template list, creating it only on the first
 * click means the service is queried once here, and later clicks show the same list until its
 * Refresh button reloads it. Each click passes the kept dashboard to the PortalController, first
 * for menu items and then as the current view. The IHomeScreenLink properties are plain fields
 * defaulting to label Pickers, display order 20 and group order 30, in the same group as GridLink.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BRIVOVEX.Core.Portal;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// Interaction logic for PickerLink.xaml
    /// </summary>
    public partial class PickerLink : UserControl, IHomeScreenLink
    {
        /// <summary>
        /// Supplied by the constructor and used on every click.
        /// </summary>
        private PortalController _controller = null;
        /// <summary>
        /// Null until the first click; then reused, so its loaded list persists between visits.
        /// </summary>
        private DashBoardPickers _pickerDashboard = null;

        private string _masterTableHeaderName = "Pickers";
        private string _groupName = "Adhoc Reporting Management";

        private int _displayOrder = 20;
        private int _groupDisplayOrder = 30;
        /// <summary>
        /// Starts false and changes only through the IsDisplayed setter.
        /// </summary>
        private bool _isDisplayed = false;


        public PickerLink(PortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The finally block resets the cursor even when the dashboard's constructor or the
            // controller calls throw.
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                //Create dashboard instance if needed
                if (_pickerDashboard == null)
                {
                    _pickerDashboard = new DashBoardPickers();
                }
                
                _controller.AddMenuItems(_pickerDashboard);
                // The view title comes from the XAML header text; a null Content would throw
                // NullReferenceException at ToString.
                _controller.SetCurrentView(_pickerDashboard, true, this.HeaderTitle.Content.ToString(), "");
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
