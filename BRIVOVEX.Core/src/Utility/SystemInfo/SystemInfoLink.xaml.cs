/*
 * Home-screen tile that opens the system information window and exposes the menu placement values
 * required by IHomeScreenLink. Each placement property is a plain read-write wrapper over a field
 * with a fixed default. Clicking records a trace entry for the active user and then shows a new
 * display window.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Utility.SystemInfo
{
    /// <summary>
    /// Interaction logic for SystemInfoLink.xaml
    /// </summary>
    public partial class SystemInfoLink : UserControl, BRIVOVEX.Core.Portal.IHomeScreenLink
    {
        private SettingsPortalController _controller = null;
        public SystemInfoLink(SettingsPortalController controller)
        {
            this.InitializeComponent();
            _controller = controller;
        }

        #region Events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The trace is recorded before the window is built, so a click is logged even if the
            // display constructor throws.
            BRIVOVEX.Core.Trace.Trace.Record("Feature", "BRIVOVEX", "System Information Clicked", "System Information Clicked by " + Cache.GetActiveUsername(), ByteConversions.ConvertStringToBytes(Cache.GetActiveUsername()));
            // Uses the default noServices of false, so the email controls are shown. Show is
            // non-modal, so each click opens another window.
            BRIVOVEX.Core.Utility.SystemInfo.SystemInfoDisplay fDisplay = new BRIVOVEX.Core.Utility.SystemInfo.SystemInfoDisplay();
            fDisplay.Title = "System Information";
            fDisplay.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            fDisplay.Show();
        }
        #endregion Events

        #region IHomeScreenLink Members

        /// <summary>
        /// Backs MenuLabel, whose default label matches the window title set on click.
        /// </summary>
        private string _masterTableHeaderName = "System Information";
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

        /// <summary>
        /// Default position of this link within its group.
        /// </summary>
        private int _displayOrder = 50;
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

        private string _groupName = "System Management";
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

        /// <summary>
        /// Default position of the "System Management" group among the other groups.
        /// </summary>
        private int _groupDisplayOrder = 20;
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

        /// <summary>
        /// Defaults to shown until a caller sets it to false.
        /// </summary>
        private bool _isDisplayed = true;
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
        #endregion IHomeScreenLink Members
    }
}
