/*
 * Home-screen tile whose button opens the account link manager for the signed-in user, while its
 * label, group, ordering and visibility are settable properties exposed through
 * Portal.IHomeScreenLink.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;

namespace BRIVOVEX.Core.User
{
	public partial class AccountLinkLink : UserControl, Portal.IHomeScreenLink
	{
		private SettingsPortalController _controller = null;
		private string _masterTableHeaderName = "Account Link";
		private string _groupName = "System Management";
		private int _displayOrder = 40;
		private int _groupDisplayOrder = 20;
		/// <summary>
		/// Computed once per instance at construction: true when the current roles grant either
		/// AccountLinkUserRead or AccountLinkUserWrite, and the setter can still override it
		/// afterwards.
		/// </summary>
		private bool _isDisplayed = Utility.Roles.HasAccess(new string[] { "AccountLinkUserRead" }) || Utility.Roles.HasAccess(new string[] { "AccountLinkUserWrite" });
		public AccountLinkLink(SettingsPortalController Controller)
		{
			InitializeComponent();
			_controller = Controller;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// The ID comes from the first user entry of the cached session info, so the manager
			// opens on the signed-in user's own account.
			long accountId = Utility.Cache.GetSessionInfo().User[0].UserID;
			User.Admin.AccountLinkManager window = new User.Admin.AccountLinkManager(accountId);
			window.ChangeRequestFrom = Utility.Cache.ChangeRequestFrom.User;
			window.Open(false, new object[] { accountId });
		}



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
	}
}
