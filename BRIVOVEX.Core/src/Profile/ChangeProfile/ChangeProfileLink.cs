/*
 * Lets the user switch the active profile from a settings home-screen link. On click it first
 * stops if the tabbed-window helper reports false. It then shows a single-select picker that
 * includes deleted and disabled profiles. If the user confirms, it applies the chosen profile,
 * resets the property cache and reinitialises portals through the controller passed to the
 * constructor. If the user cancels, it puts the profile back. SetProfile is the one place that
 * changes the profile: it updates the cached active profile ID, the server session property and
 * the window title resource, in that order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Session;
using System.ServiceModel;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Prop;


namespace BRIVOVEX.Core.Profile.ChangeProfile
{
    public partial class ChangeProfileLink : UserControl, IHomeScreenLink
    {
        SettingsPortalController _controller = null;
        private string _masterTableHeaderName = "Change Roles";
        private string _groupName = "Profile Settings";
        int _displayOrder = 1;
        int _groupDisplayOrder = 1;
        /// <summary>
        /// A field initializer, so the access check runs once when the control is constructed, not
        /// each time IsDisplayed is read; the setter can still override it afterwards.
        /// </summary>
        bool _isDisplayed = Roles.HasAccess("BRIVOVEX_ChangeProfile");

        public ChangeProfileLink(SettingsPortalController Controller)
        {
            InitializeComponent();
            _controller = Controller;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //check any windows opened
            if (!TabbedPortalHelper.CheckAndCloseWindows(TabbedPortalHelper.TabbedPortal))
                return;

            BRIVOVEX.Core.Session.dsdSessionInfo info = Cache.GetSessionInfo();
            ISession api = WCF.Create<ISession>();
            // The cached original profile ID and the user's current profile ID differ only after
            // an earlier switch. Example: original 5, current 9 sets profile 5 before the picker
            // opens and sets 9 again if the dialog is cancelled.
            long returnProfileID = Cache.GetOriginalProfileID();
            long currentProfileID = info.User[0].ProfileID;

            //reset profile temporarily so that only the allowed profiles will show
            if (returnProfileID != currentProfileID)
                SetProfile(info.Session[0].Token, api, returnProfileID);

            //Pick New Profile
            ProfilePickerDialog profilePicker = new ProfilePickerDialog();
            profilePicker.AllowMultiSelect = false;
            profilePicker.ShowDeletedAndDisabledProfiles = true;
            profilePicker.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            if (profilePicker.ShowDialog() == true)
            {
                // ShowDialog returns true only after ItemSelected has stored ProfileID, so Value
                // is set here.
                long previouslySetProfileID = profilePicker.ProfileID.Value;
                SetProfile(info.Session[0].Token, api, previouslySetProfileID);
                // The cache reset and portal reinit run only after the new profile is stored in
                // both the cache and the session.
                PropCache.ResetCache();
                _controller.ReinitPortals();
            }
            else
            {
                //set profile back to the current profile
                if (returnProfileID != currentProfileID)
                    SetProfile(info.Session[0].Token, api, currentProfileID);
            }
        }

        /// <summary>
        /// Uses the profile lookup's first row for the window title with no empty check, so a
        /// profile ID with no row ends in an exception after the cache and session are already
        /// changed.
        /// </summary>
        private void SetProfile(string token, ISession api, long profileID)
        {
            //Set User Profile 
            Cache.SetActiveProfileID(profileID);

            //Set token
            api.SetSessionProperty(token, "SessionActiveProfileID", profileID.ToString());

            //Set window title
            Application.Current.Resources["PortalWindowTitle"] = String.Format(Cache.WindowTitleFormat,
                                                                    Cache.BuildDefinitionName, Cache.DBName, Cache.DeploymentVersion,
                                                                    Cache.GetActiveUsername(),
                                                                    Cache.GetProfileInfo(profileID, false).Profile[0].Name, Cache.GetValue("ReleaseName"));
        }

        #region IHomeScreen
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
