/*
 * Home-screen link tile that opens a shared dictionary dashboard through the portal controller.
 * The menu label, group name and display orders are plain get/set properties with built-in
 * defaults. Visibility is decided once from the current user's roles when the control is created.
 * Clicking the button builds the dashboard if needed, registers its menu items and makes it the
 * current view.
 */
using System.Windows.Controls;
using System.Windows;
using BRIVOVEX.Core.Portal;
using System.Windows.Input;
using System.Collections.Generic;
using BRIVOVEX.Core.DataDictionary.Admin;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.DataDictionary
{
	/// <summary>
	/// Interaction logic for DictionaryLink.xaml
	/// </summary>
	public partial class DictionaryLink : UserControl, IHomeScreenLink
	{
        private PortalController _controller = null;
        /// <summary>
        /// Created on the first click and reused afterwards, so later clicks show the same
        /// dashboard instance with its state instead of a new one.
        /// </summary>
        private Dashboard _dictionaryDashboard = null;

        private string _masterTableHeaderName = "Dictionary";
        private string _groupName = "System Management";
        private int _displayOrder = 20;
        private int _groupDisplayOrder = 10;
        /// <summary>
        /// Evaluated once by the field initializer when the control is constructed, so later role
        /// changes are not reflected unless IsDisplayed is set.
        /// </summary>
        private bool _isDisplayed = Roles.HasAccess(new string[] { "DictionaryWrite" });
        #region Constructor

        public DictionaryLink(PortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        #endregion

        #region Control Events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_dictionaryDashboard == null)
                {
                    _dictionaryDashboard = new Dashboard();
                }
                _controller.AddMenuItems(_dictionaryDashboard);
                // The view title is taken from the header label's content, not from MenuLabel, so
                // changing MenuLabel alone leaves the shown title unchanged.
                _controller.SetCurrentView(_dictionaryDashboard, true, HeaderTitle.Content.ToString(), "");
            }
            finally
            {
                // Reset in finally so the wait cursor is removed even if building or showing the
                // dashboard throws.
                Mouse.OverrideCursor = null;
            }
        }

        #endregion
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

        #region Masters Sql Add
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
        #endregion Masters Sql Add
    }
}
