/*
 * Home-screen tile that shows a dashboard through the portal controller when clicked, and reports
 * its menu label, group, ordering and visibility to the portal. The dashboard is built on the
 * first click and reused afterwards, and visibility starts from whether the user has access to
 * BIERead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.BIE
{
	public partial class BIELink : UserControl, Portal.IHomeScreenLink
	{
		private String _masterTableHeaderName = "BIE";
		private String _groupName = "System Management";
		private Int32 _displayOrder = 10;
		private Int32 _groupDisplayOrder = 10;
		/// <summary>
		/// Evaluated once when the tile is constructed, not on each read.
		/// </summary>
		private Boolean _isDisplayed = Utility.Roles.HasAccess("BIERead");

		//Initialize with null, that way each new user with its new portal controller will get its own processor (and view) instances
		private PortalController _controller = null;
		private BIEDashboard _bieDashboard = null;

		public BIELink(BRIVOVEX.Core.PortalController Controller)
		{
			InitializeComponent();
			this._controller = Controller;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;
				// Reusing the same dashboard keeps its state across clicks for this controller.
				if (_bieDashboard == null)
				{
					_bieDashboard = new BIEDashboard();
				}
				_controller.AddMenuItems(_bieDashboard);
				_controller.SetCurrentView((UserControl)_bieDashboard, true, this.HeaderTitle.Content.ToString(), "");
			}
			finally
			{
				// Reset in finally so the wait cursor clears even if showing the view throws.
				Mouse.OverrideCursor = null;
			}
		}

		public String MenuLabel
		{
			get { return this._masterTableHeaderName; }
			set { this._masterTableHeaderName = value; }
		}

		public Int32 DisplayOrder
		{
			get { return this._displayOrder; }
			set { this._displayOrder = value; }
		}


		public String GroupName
		{
			get { return this._groupName; }
			set { this._groupName = value; }
		}

		public Int32 GroupDisplayOrder
		{
			get { return this._groupDisplayOrder; }
			set { this._groupDisplayOrder = value; }
		}

		public Boolean IsDisplayed
		{
			get { return this._isDisplayed; }
			set { this._isDisplayed = value; }
		}
	}
}
