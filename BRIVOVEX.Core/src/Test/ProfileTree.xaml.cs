/*
 * Loads the current user's profile tree from a service when the window loads and turns the first
 * table of the returned data set into flat profile objects. It then nests them into a hierarchy
 * that is bound to the tree view. Nesting is done recursively: each profile's parent ID is matched
 * to the current parent's ID, and roots are the profiles whose parent ID is 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BRIVOVEX.Core.Profile;
using System.Collections.ObjectModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Test
{
  using Profile = BRIVOVEX.Core.Profile.Profile;

  /// <summary>
  /// Interaction logic for ProfileTree.xaml
  /// </summary>
  public partial class ProfileTree : Window
  {
    public ProfileTree()
    {
      InitializeComponent();


    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      IProfile profileService = WCF.Create<IProfile>();
      // Both the user ID and the profile ID come from the first user entry of the cached session.
      DataSet dataSet = profileService.GetProfileTree(Cache.GetSessionInfo().User[0].UserID, Cache.GetSessionInfo().User[0].ProfileID);
     
      
      IEnumerable<Profile> allProfiles = ConvertToProfile(dataSet.Tables[0]);

      IEnumerable<ProfileHierarchy> profilesHierachy = GetProfilesHierarchy(allProfiles, null);

      treeView1.ItemsSource = profilesHierachy;
    }


    /// <summary>
    /// Returns the children of parentProfile, each wrapped with its own recursively built children;
    /// a null parent means the roots, whose ParentProfileID is 0, the same value ConvertToProfile
    /// stores for a database null. Example: rows (1, parent 0) and (2, parent 1) give one root 1
    /// holding one child 2. A profile whose parent ID matches no row never appears. Each call scans
    /// the whole list, so n profiles take about n squared comparisons.
    /// </summary>
    public IEnumerable<ProfileHierarchy> GetProfilesHierarchy(IEnumerable<Profile> allProfiles, Profile parentProfile)
    {
      long parentProfileId = 0;
      if (parentProfile != null)
        parentProfileId = parentProfile.ProfileID;

      IEnumerable<Profile> profiles = from p in allProfiles where p.ParentProfileID == parentProfileId select p;

      Collection<ProfileHierarchy> profilesHierarchy = new Collection<ProfileHierarchy>();

      foreach (Profile profile in profiles)
       profilesHierarchy.Add(new ProfileHierarchy {
        Profile = profile,
        Profiles = GetProfilesHierarchy(allProfiles, profile)
       });

      return profilesHierarchy;
    }




    private IEnumerable<Profile> ConvertToProfile(DataTable dataTable)
    {
      List<Profile> list = new List<Profile>();
      foreach (DataRow dr in dataTable.Rows)
      {
        Profile p = new Profile();
        // These casts unbox directly, so every column must hold exactly the C# type named here, or
        // an InvalidCastException is thrown.
        p.ProfileID         = (long)dr["ProfileID"];
        // A database null parent becomes 0 so that GetProfilesHierarchy treats the row as a root.
        p.ParentProfileID   = (dr["ParentProfileID"] == DBNull.Value ? 0 : (long)dr["ParentProfileID"]);
        p.ProfileTypeID     = (short)dr["ProfileTypeID"];
        p.Name              = (string)dr["Name"];
        p.IsDeleted         = (bool)dr["IsDeleted"];
        p.IsEnabled         = (bool)dr["IsEnabled"];
        p.CreatedByUserID   = (long)dr["CreatedByUserID"];
        p.CreatedOn         = (DateTime)dr["CreatedOn"];
        p.ModifiedOn        = (DateTime)dr["ModifiedOn"];
        list.Add(p);
      }
      return list.AsEnumerable();

    }

  }


}
