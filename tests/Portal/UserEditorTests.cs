/*
 * Checks UserManager.Close against FakeUser, which records each Unlock call as "token|lockToken"
 * in a static list. Loaded builds a manager without running its constructor, sets its private
 * _userData field by reflection to a UserData holding an empty dsdUser and the given lock token,
 * and sets ReadOnly, which together are what Close is expected to read. The test expects Close to
 * return true in all three cases, to call Unlock only for an editable manager with a non-empty
 * lock token, and afterwards to leave Data null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.User.Admin;
using BRIVOVEX.Core.Utility;
using Xunit;
using static BRIVOVEX.Core.Utility.Cache;

namespace BRIVOVEX.Tests.Portal
{
    /// <summary>
    /// The Users tile of the administration portal opens users in UserManager; closing the editor
    /// releases the server lock it holds, and a read-only copy holds none to release. Open and Save
    /// show message boxes, so only Close runs here; the manager is taken without its constructor.
    /// </summary>
    public class UserEditorTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the IUser registration and the session
        /// token are set before every test.
        /// </summary>
        public UserEditorTests()
        {
            Fakes.Use(typeof(IUser), typeof(FakeUser));
            Cache.SessionToken = "user-token";
        }

        private static UserManager Loaded(string lockToken, bool readOnly)
        {
            // GetUninitializedObject runs no constructor and no field initializer, leaving each
            // field at its default value.
            var manager = (UserManager)FormatterServices.GetUninitializedObject(typeof(UserManager));
            // The field is found by its name as a string, so if _userData is renamed in
            // UserManager, GetField returns null and this line throws.
            typeof(UserManager).GetField("_userData", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(manager, new UserData { Data = new dsdUser(), LockToken = lockToken });
            // ReadOnly is set after the data, and Close reads both.
            manager.ReadOnly = readOnly;
            return manager;
        }

        [Fact]
        public void ClosingUnlocksOnlyAnEditableUserThatHoldsALock()
        {
            // Unlocked is static and shared by all instances, so it is cleared before this test
            // counts calls.
            FakeUser.Unlocked.Clear();

            // A read-only copy holds no server lock, so closing it must not unlock, even with a
            // lock token present.
            Assert.True(Loaded("U1", true).Close());
            // An editable manager with an empty lock token has nothing to release.
            Assert.True(Loaded("", false).Close());
            Assert.Empty(FakeUser.Unlocked);

            UserManager editable = Loaded("U2", false);
            Assert.True(editable.Close());
            // The unlock carries the session token set in the constructor together with the
            // manager's lock token.
            Assert.Equal(new[] { "user-token|U2" }, FakeUser.Unlocked);
            // After the lock is released Close drops the loaded data.
            Assert.Null(editable.Data);
        }
    }

    /// <summary>The user service: the locks it was asked to release.</summary>
    public class FakeUser : IUser
    {
        /// <summary>
        /// Static so the test can read what Close did without reaching the FakeUser instance that
        /// Close used.
        /// </summary>
        public static List<string> Unlocked = new List<string>();

        /// <summary>
        /// The only IUser member Close is expected to call; it just records its arguments.
        /// </summary>
        public void Unlock(string Token, string LockToken) { Unlocked.Add(Token + "|" + LockToken); }

        /// <summary>
        /// The remaining members are there to satisfy IUser; each throws NotSupportedException, so
        /// any call Close made to them would fail the test.
        /// </summary>
        public UserData Load(string Token, bool ReadOnly, long UserID) { throw new NotSupportedException(); }
        public UserData Save(string Token, UserData Data, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public void Delete(string Token, long UserID) { throw new NotSupportedException(); }
        public int GetUserLockoutCount(string Token) { throw new NotSupportedException(); }
        public long[] GetProfileIDs(string Token) { throw new NotSupportedException(); }
        public dsdUserList GetUserList(string Token) { throw new NotSupportedException(); }
        public dsdUserList GetActiveUserList(string Token) { throw new NotSupportedException(); }
        public string GetPasswordRestrictionString(string BaseString, string Token) { throw new NotSupportedException(); }
        public Tuple<bool, string> ChangePassword(string Token, string CurrentPassword, string NewPassword, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public Tuple<bool, string> ChangePasswordWithoutExpirationCheck(string Username, string CurrentPassword, string NewPassword, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public void ChangeUserPasswordByAdmin(string Token, string AdminPassword, string UserId, string NewPassword, bool IgnorePassRequirements, bool IsNewUser = false) { throw new NotSupportedException(); }
        public List<Tuple<string, int>> GetProfilePasswordProperties(string Username, string CurrentPassword, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public List<Tuple<string, int>> GetProfilePasswordPropertiesByProfileID(long ProfileID, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public int ChangePasswordWithStatus(string Token, string CurrentPassword, string NewPassword, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public int ChangePasswordWithStatusNoCurrentNeeded(string Token, string NewPassword, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public void ResetPassword(string token, long userID) { throw new NotSupportedException(); }
        public void ResetUserPassword(string Username, string EmailAddress, string EmailSubject, string EmailBody) { throw new NotSupportedException(); }
        public void ForgotUsername(string EmailAddress, string EmailSubject, string EmailBody) { throw new NotSupportedException(); }
        public void InitializePassword(string EmailSubject, string EmailBody, string EmailAddress, int ExpirationDays, string ForUsername = "") { throw new NotSupportedException(); }
        public void UnlockAccount(string Token, long UserID) { throw new NotSupportedException(); }
        public bool IsPasswordValid(string Token, string NewPassword, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public bool IsUserPasswordValid(long ProfileID, string NewPassword, ChangeRequestFrom ChangeRequestFrom) { throw new NotSupportedException(); }
        public void SetSkin(string token, string skinName) { throw new NotSupportedException(); }
        public string GetSkin(string token) { throw new NotSupportedException(); }
        public void SetSkinPalette(string token, string palette) { throw new NotSupportedException(); }
        public string GetSkinPalette(string token) { throw new NotSupportedException(); }
        public string GetUserProfileProperty(string token, string UserPropertyName) { throw new NotSupportedException(); }
        public void SetUserProfileProperty(string token, string UserPropertyName, string UserPropertyValue) { throw new NotSupportedException(); }
        public dsdUser LoadUsersWithPermissions(string Token, List<string> PermissionList) { throw new NotSupportedException(); }
        public dsdUser LoadUsersWithSystemRole(string token, string systemRoleKey) { throw new NotSupportedException(); }
        public dsdUser LoadUsersWithCustomRole(string token, long customRoleID) { throw new NotSupportedException(); }
        public UserData DeleteUserSystemRole(string token, long userID, string systemRoleKey) { throw new NotSupportedException(); }
        public UserData DeleteUserCustomRole(string token, long userID, long customRoleID) { throw new NotSupportedException(); }
        public bool IsEmailAddressUnused(string EmailAddress) { throw new NotSupportedException(); }
        public bool IsUsernameUnused(string Username) { throw new NotSupportedException(); }
        public string GetEmailAddressByUsername(string Username) { throw new NotSupportedException(); }
        public dsdUserAccountLink LoadUserAccountLinks(string Token, long UserID) { throw new NotSupportedException(); }
        public dsdFabUserAccountLink LoadUserAccounts(string Token, long UserID, bool onlyReturnEnabled) { throw new NotSupportedException(); }
        public bool IsLoginValid(string Username, string Password, string ModuleKey, string FilerCode) { throw new NotSupportedException(); }
        public dsdValidation LoginAndCreateAccountLink(string Token, string ModuleKey, string LinkName, string Username, string Password, string FilerCode, long forUserID) { throw new NotSupportedException(); }
        public string GetABILayoutPage(string token, string filerCode) { throw new NotSupportedException(); }
        public void DeleteUserAccountLink(string Token, long UserAccountLinkID) { throw new NotSupportedException(); }
        public bool UpdateUserAccountLink(string token, long userAccountLinkID, string nickname) { throw new NotSupportedException(); }
        public UserData CreateNewAccount(UserData userData) { throw new NotSupportedException(); }
        public long GetNewAccountProfileID() { throw new NotSupportedException(); }
        public void SendAccountUpdateEmailNotification(string token, long userID) { throw new NotSupportedException(); }
    }
}
