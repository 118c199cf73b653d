/*
 * Home-screen tile that, when clicked, shows an Admin.Dashboard through the portal controller. The
 * dashboard is built on the first click and reused after that. Each click re-adds its menu items
 * and sets it as the current view, titled by the header label. Whether the tile is displayed comes
 * from the DeploymentWrite role check.
 */
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Portal;
using System.Windows.Input;
using BRIVOVEX.Core.Utility;
using System.ServiceModel;

namespace BRIVOVEX.Core.Deployment
{
	/// <summary>
	/// Interaction logic for DeploymentLink.xaml
	/// </summary>
	public partial class DeploymentLink : UserControl, IHomeScreenLink
	{
		private PortalController _controller = null;
		Admin.Dashboard _deploymentDashboard = null;


		private string _masterTableHeaderName = "Deployment";
		private string _groupName = "Product Release Management";
		private int _displayOrder = 2;
		private int _groupDisplayOrder = 20;
		/// <summary>
		/// Evaluated once when the control is constructed, so later role changes have no effect
		/// here unless the setter is used.
		/// </summary>
		private bool _isDisplayed = Roles.HasAccess("DeploymentWrite");

		public DeploymentLink(PortalController Controller)
		{
			InitializeComponent();
			_controller = Controller;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The wait cursor is cleared in finally, so it is restored even if the dashboard
				// or controller call throws.
				Mouse.OverrideCursor = Cursors.Wait;

				if (_deploymentDashboard == null)
				{
					_deploymentDashboard = new Admin.Dashboard();
				}

				_controller.AddMenuItems(_deploymentDashboard);
				_controller.SetCurrentView(_deploymentDashboard, true, HeaderTitle.Content.ToString(), "");

			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		#region IHomeScreenLink Members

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

		public bool IsDisplayed
		{
			get { return _isDisplayed; }
			set { _isDisplayed = value; }
		}

		#endregion
	}
}
