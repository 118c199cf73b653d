/*
 * Checks ProfileManager.Delete against FakeProfile. The manager is created with
 * FormatterServices.GetUninitializedObject, so no constructor runs and every field stays at its
 * default, and Delete has to work without them. FakeProfile returns a profile row only for
 * editable loads of IDs other than 404 and records each save as
 * "token|ID|IsDeleted|UnlockAfterSave", so Saved shows which deletes reached a save and with which
 * flags. The constructor registers the type through Fakes.Use and sets the session token before
 * each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Profile;
using BRIVOVEX.Core.Profile.Admin;
using BRIVOVEX.Core.Profile.Defaults;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Portal
{
    /// <summary>
    /// The Profiles tile of the administration portal deletes the selected profiles through
    /// ProfileManager.Delete: the profile is loaded for editing, marked deleted and saved with its
    /// lock released. The manager's constructor builds its WPF viewer, so it is taken without it.
    /// </summary>
    public class ProfileDeleteTests
    {
        public ProfileDeleteTests()
        {
            Fakes.Use(typeof(IProfile), typeof(FakeProfile));
            Cache.SessionToken = "profile-token";
        }

        [Fact]
        public void DeleteSavesTheLoadedProfileMarkedDeletedAndUnlocksIt()
        {
            // GetUninitializedObject skips the constructor and all field initializers.
            var manager = (ProfileManager)FormatterServices.GetUninitializedObject(typeof(ProfileManager));
            // Saved is static and shared, so it is emptied before this test counts.
            FakeProfile.Saved.Clear();

            manager.Delete(5L);
            // ID 404 loads an empty profile; the test expects no save for it and no exception from
            // Delete.
            manager.Delete(404L);

            // A single save: profile 5, the session token, the row marked deleted and the lock
            // released after saving.
            Assert.Equal(new[] { "profile-token|5|True|True" }, FakeProfile.Saved);
        }
    }

    /// <summary>The profile service: profile 404 does not exist; saves are recorded.</summary>
    public class FakeProfile : IProfile
    {
        public static List<string> Saved = new List<string>();

        public ProfileData LoadProfile(string Token, bool ReadOnly, long ProfileID)
        {
            var data = new ProfileData();
            // A read-only load or ID 404 returns an empty ProfileData, so there is no row to mark.
            if (!ReadOnly && ProfileID != 404)
            {
                // AcceptChanges leaves the row Unchanged, so the deletion mark set by the manager
                // shows as a Modified change on save.
                data.Data.Profile.Rows.Add(ProfileID, 0L, (short)1, "Sales", false, true, 7L, DateTime.Today, DateTime.Today);
                data.Data.AcceptChanges();
            }
            return data;
        }

        public ProfileData SaveProfile(string Token, ProfileData ProfileData, bool UnlockAfterSave)
        {
            // Indexing row 0 throws on an empty Profile table, so a save is recorded only for a
            // loaded profile.
            dsdProfile.ProfileRow row = ProfileData.Data.Profile[0];
            Saved.Add(Token + "|" + row.ProfileID + "|" + row.IsDeleted + "|" + UnlockAfterSave);
            return ProfileData;
        }

        /// <summary>
        /// These members are not reached by Delete; each throws NotSupportedException, so an
        /// unexpected call fails the test.
        /// </summary>
        public dsdProfileType GetProfileTypes(string Token) { throw new NotSupportedException(); }
        public dsdProfile GetProfileInfoByProfileID(string Token, long ProfileID) { throw new NotSupportedException(); }
        public void UnlockProfile(string Token, string LockToken) { throw new NotSupportedException(); }
        public DataSet GetProfileTree(long userID, long profileID) { throw new NotSupportedException(); }
        public DataSet GetProfileProperties(long userID, long profileID) { throw new NotSupportedException(); }
        public void UnlockProfileProperty(string Token, ProfilePropertyData PropertyData) { throw new NotSupportedException(); }
        public ProfilePropertyData GetPluginXamlEntries(string Token) { throw new NotSupportedException(); }
        public ProfilePropertyData LoadTicketUDFCustomFieldsProfileProperty(string Token, bool ReadOnly) { throw new NotSupportedException(); }
        public ProfilePropertyData LoadTicketCustomerInfoProfileProperty(string Token, bool ReadOnly) { throw new NotSupportedException(); }
        public ProfilePropertyData SaveTicketUDFCustomFieldsProfileProperty(string Token, ProfilePropertyData ProfileData, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public ProfilePropertyData SaveTicketCustomerInfoProfileProperty(string Token, ProfilePropertyData ProfileData, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public dsdProfilePropertyHeirarchy GetProfilePropertyHeirarchyData(string Token, long ProfileID) { throw new NotSupportedException(); }
        public void SaveProfilePropertyHierarchyData(string Token, long ProfileID, dsdProfilePropertyHeirarchy PropertyData) { throw new NotSupportedException(); }
        public dsdPropertyRef GetProfilePropertyRefList(string Token) { throw new NotSupportedException(); }
        public ProfileExData LoadProfileEx(string token, long profileID) { throw new NotSupportedException(); }
        public ProfileExData SaveProfileEx(string token, ProfileExData profileData) { throw new NotSupportedException(); }
        public string GetParentProfileName(string token, long parentProfileID) { throw new NotSupportedException(); }
        public dsdProfilesByPermission GetProfilesByPermission(string token, string permissionKey) { throw new NotSupportedException(); }
        public dsdValidation DeleteProfilePermission(string token, long profilePermissionID) { throw new NotSupportedException(); }
    }
}
