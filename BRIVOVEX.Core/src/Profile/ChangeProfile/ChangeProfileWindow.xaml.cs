/*
 * Shows a dialog in which the user picks a profile from a tree and confirms the change. On load it
 * fetches the profile rows for the session user through a service call and finds the depth-0 root
 * row. It then turns the enabled, non-deleted rows into nested ProfileHierarchy nodes and binds
 * them to the tree through a CollectionViewSource. Selecting a node stores SelectedProfile and
 * enables OK. Closing the window asks the user to confirm once a profile has been selected.
 */
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.Profile.ChangeProfile
{
    /// <summary>
    /// Interaction logic for ChangeProfileWindow.xaml
    /// </summary>
    public partial class ChangeProfileWindow : Window
    {
        private string _iconPath = @"/BRIVOVEX.Core;component/Icons/Large/BraviRioLogo.ico";

        private bool _useCurrentProfile;
 
        private Profile _rootProfile;
        private CollectionViewSource _cvsProfileData;

        public ChangeProfileWindow(bool useCurrentProfile = false)
        {
            InitializeComponent();
            // Resources declared in the XAML exist only after InitializeComponent, so this lookup
            // has to follow it.
            _cvsProfileData = (CollectionViewSource)FindResource("cvsProfileData");
            _useCurrentProfile = useCurrentProfile;
        }

        /// <summary>
        /// Set by tvProfileTree_Selected; callers read it after the dialog returns.
        /// </summary>
        public Profile SelectedProfile { get; set; }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            IProfile iProfile = WCF.Create<IProfile>();

            //Check to see if we are loading the current profile (maybe profile was changed further up the stack) or the original.
            long profileID = 0;

            // Recycling virtualization reuses item containers as the user scrolls.
            tvProfileTree.IsVirtualizing = true;
            tvProfileTree.SetValue(Telerik.Windows.Controls.TreeView.TreeViewPanel.VirtualizationModeProperty, Telerik.Windows.Controls.TreeView.VirtualizationMode.Recycling);
       

            // The current profile can differ from the original one if it was changed earlier in
            // the session.
            if (_useCurrentProfile)
                profileID = Cache.GetSessionInfo().User[0].ProfileID;
            else
                profileID = Cache.GetOriginalProfileID();

            DataSet dsProfileData = iProfile.GetProfileTree((long)Cache.GetSessionInfo().User[0].UserID, profileID);

            // _rootProfile is kept in a field because tvProfileTree_Loaded later uses its ID to
            // expand the root node.
            _rootProfile = GetRootProfile(dsProfileData.Tables[0]);
      
            // The tree starts at the root's parent ID. For example, root 10 with a null parent
            // maps to 0, so the first level holds every kept profile whose parent is 0 (the root,
            // if it is enabled), and its children are profiles whose parent is 10.
            IEnumerable<ProfileHierarchy> profileTree = GetProfilesHierarchy(ConvertToProfile(dsProfileData.Tables[0]), null, _rootProfile.ParentProfileID);
      
            _cvsProfileData.Source = profileTree;

            SetWindowIcon(_iconPath);
        }

        private void SetWindowIcon(string IconPath)
        {
            // Any existing pack prefix is removed before the prefix is added again, so both
            // relative and full pack paths end up as one absolute pack URI.
            Uri iconUri = new Uri("pack://application:,,," + @IconPath.Replace("pack://application:,,,", ""), UriKind.RelativeOrAbsolute);
            FileInfo fileInfo = new FileInfo(iconUri.AbsolutePath);

            // Only .ico and .png files are decoded; any other extension leaves the window's Icon
            // unchanged.
            switch (fileInfo.Extension)
            {
                case ".ico":
                    {
                        var icon = new IconBitmapDecoder(iconUri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                        Icon = icon.Frames[0];
                        break;
                    }
                case ".png":
                    {
                        var icon = new PngBitmapDecoder(iconUri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                        Icon = icon.Frames[0];
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the tree level by level. Each call keeps the profiles whose ParentProfileID
        /// matches the target ID, then recurses with each of them as the new parent. A null
        /// parentProfileID counts as 0, and a non-null parentProfile overrides the ID argument.
        /// Every call scans the whole list again.
        /// </summary>
        public IEnumerable<ProfileHierarchy> GetProfilesHierarchy(IEnumerable<Profile> allProfiles, Profile parentProfile, long? parentProfileID = 0)
        {
            var parentProfileId = (!parentProfileID.HasValue) ? 0 : (long)parentProfileID;
            if (parentProfile != null)
                parentProfileId = parentProfile.ProfileID;

            var validProfiles = allProfiles.Where(p => p.ParentProfileID == parentProfileId);

            var hierarchyProfiles = new Collection<ProfileHierarchy>();
            foreach (var p in validProfiles)
            {
                hierarchyProfiles.Add(new ProfileHierarchy
                                    {
                                        Profile = p,
                                        Profiles = GetProfilesHierarchy(allProfiles, p, 0)
                                    });
            }

            return hierarchyProfiles;
        }

        private Profile GetRootProfile(DataTable dataTable)
        {
            Profile root = null;

            // Depth is read through Convert.ToInt16, so any numeric column type works. The first
            // depth-0 row wins, and the method returns null when there is none.
            var rootRow = dataTable.AsEnumerable().Where(x => Convert.ToInt16(x["Depth"]) == 0).FirstOrDefault();
           
            if (rootRow != null)
            {
                root = new Profile();
                root.ProfileID = (long)rootRow["ProfileID"];
                // A DBNull parent becomes 0, which is the value GetProfilesHierarchy uses for the
                // top level.
                root.ParentProfileID = rootRow["ParentProfileID"] == DBNull.Value ? 0 : (long)rootRow["ParentProfileID"];
                root.ProfileTypeID = (short)rootRow["ProfileTypeID"];
                root.Name = (string)rootRow["Name"];
                root.IsDeleted = (bool)rootRow["IsDeleted"];
                root.IsEnabled = (bool)rootRow["IsEnabled"];
                root.CreatedByUserID = (long)rootRow["CreatedByUserID"];
                root.CreatedOn = (DateTime)rootRow["CreatedOn"];
                root.ModifiedOn = (DateTime)rootRow["ModifiedOn"];
            }

            return root;
        }

        /// <summary>
        /// Unlike GetRootProfile, this skips deleted or disabled rows, so each returned profile has
        /// IsDeleted false and IsEnabled true.
        /// </summary>
        private IEnumerable<Profile> ConvertToProfile(DataTable dataTable)
        {
            List<Profile> profiles = new List<Profile>();

            foreach (DataRow profileRow in dataTable.Rows)
            {
                //Filter any invalid profiles
                if ((bool)profileRow["IsDeleted"] || !(bool)profileRow["IsEnabled"])
                    continue;

                Profile profile = new Profile();

                profile.ProfileID = (long)profileRow["ProfileID"];
                profile.ParentProfileID = profileRow["ParentProfileID"] == DBNull.Value ? 0 : (long)profileRow["ParentProfileID"];
                profile.ProfileTypeID = (short)profileRow["ProfileTypeID"];
                profile.Name = (string)profileRow["Name"];
                profile.IsDeleted = (bool)profileRow["IsDeleted"];
                profile.IsEnabled = (bool)profileRow["IsEnabled"];
                profile.CreatedByUserID = (long)profileRow["CreatedByUserID"];
                profile.CreatedOn = (DateTime)profileRow["CreatedOn"];
                profile.ModifiedOn = (DateTime)profileRow["ModifiedOn"];

                profiles.Add(profile);
            }

            return profiles.AsEnumerable();
        }

        private void tvProfileTree_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The handler detaches itself so the root is expanded only on the first Loaded event.
            tvProfileTree.Loaded -= tvProfileTree_Loaded;
            // The root's ID is used as the item path; if no item matches, nothing is expanded.
            var rootProfileTreeViewItem = tvProfileTree.GetItemByPath(_rootProfile.ProfileID.ToString());
            if (rootProfileTreeViewItem != null)
                rootProfileTreeViewItem.IsExpanded = true;
           
        }

        private void tvProfileTree_Selected(object sender, RadRoutedEventArgs e)
        {
            SelectedProfile = ((ProfileHierarchy)tvProfileTree.SelectedItem).Profile;
            // OK stays disabled until a node is chosen. Window_Closing also reads this flag to
            // decide whether to prompt.
            btnOK.IsEnabled = true;
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Detached first so the confirmation can appear at most once, even if setting
            // DialogResult below leads back into closing.
            Closing -= Window_Closing;

            // The check is on btnOK.IsEnabled, not on which button was pressed. So Cancel or the
            // title-bar close after a selection also prompts, and answering Yes returns true.
            if (btnOK.IsEnabled)
            {
                if (MsgBox.Show(SelectedProfile.Name + " profile was selected. Do you want to change to this profile?", "Confirm Profile Change", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    this.DialogResult = true;
                }
                else 
                {
                    this.DialogResult = false;
                }
            }
        }
    }
}
