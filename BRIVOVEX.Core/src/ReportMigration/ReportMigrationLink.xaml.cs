/*
 * Home-screen link that opens the Report Migration dashboard. The first click creates one
 * ReportMigration and keeps it in _rptMigration; later clicks hand the same instance to the
 * PortalController, so the ticks the user set remain between visits. Grouping, order and
 * visibility are plain settable values read through IHomeScreenLink.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cache = BRIVOVEX.Core.Utility.Cache;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Portal;

namespace BRIVOVEX.Core.ReportMigration
{
    /// <summary>
    /// Interaction logic for ReportMigrationLink.xaml
    /// </summary>
    public partial class ReportMigrationLink : UserControl, IHomeScreenLink
    { 
        #region fields
        /// <summary>
        /// Supplied by the constructor; Button_Click needs it set to add and show the view.
        /// </summary>
        private PortalController _controller = null;
        private ReportMigration _rptMigration = null;

        private string _groupName = "Adhoc Reporting Management";
        private int _displayOrder = 40;
        private int _groupDisplayOrder = 30;
        /// <summary>
        /// Evaluated once, when the link is constructed; later role changes don't affect it unless
        /// IsDisplayed is set.
        /// </summary>
        private bool _isDisplayed = Roles.HasAccess("Public");
        #endregion

        #region ComponentModel

        public ReportMigrationLink(PortalController Controller)
        {
            InitializeComponent();
            MenuLabel = "Report Migration";
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The cursor is reset in finally so that it doesn't stay busy if adding or switching
            // the view throws.
            try
            {
                // Show busy cursor until the initial loading is complete
                Mouse.OverrideCursor = Cursors.Wait;

                // Created on the first click only, which also defers the report list fetch; that
                // fetch runs on the control's Loaded event.
                if (_rptMigration == null)
                {
                    _rptMigration = new ReportMigration();
                }

                _controller.AddMenuItems(_rptMigration); // Making menu item visable for current user, Note, this is controling the menu items from responsibilities, not access to view this link. They are seperate.
                // The view title is the header label's text with " Dashboard" appended; for
                // example, a header reading "Report Migration" gives "Report Migration Dashboard".
                _controller.SetCurrentView(_rptMigration, true, HeaderTitle.Content.ToString() + " Dashboard", "");
            }
            finally
            {
                // Remove the busy cursor
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #region IHomeScreenLink Properties
            public string MenuLabel
            {
                get; 
                set;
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

    #endregion

    }
}
