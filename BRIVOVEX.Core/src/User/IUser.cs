using BRIVOVEX.Core.DataManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using BRIVOVEX.Core.User.Admin;
using BRIVOVEX.Core.Utility;
using static BRIVOVEX.Core.Utility.Cache;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.User
{
    /// <summary>
    /// As with ISession, this namespace is part of the wire contract, and clients are bound to its
    /// exact value.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/BRIVOVEX/Core/IUser")]
    [WCF("Core/User.svc")]
    [CompressDataSet] 
    public interface IUser
    {
        /// <summary>
        /// Loads the user information.
        /// </summary>
        [OperationContract]
        UserData Load(string Token, bool ReadOnly, long UserID);

        /// <summary>
        /// Saves the user information and returns the saved data.
        /// </summary>
        [OperationContract]
        UserData Save(string Token, UserData Data, bool UnlockAfterSave);

        /// <summary>
        /// Unlocks the user's profile.
        /// </summary>
        [OperationContract]
        void Unlock(string Token, string LockToken);

        /// <summary>
        /// Deletes the user info.
        /// </summary>
        [OperationContract]
        void Delete(string Token, long UserID);

        /// <summary>
        /// Returns the number of failed login attempts in a row.
        /// </summary>
        [OperationContract]
        int GetUserLockoutCount(string Token);

        /// <summary>
        /// Gets the UserID's that are associated with the token.
        /// </summary>
        [OperationContract]
        long[] GetProfileIDs(string Token);

        /// <summary>
        /// Gets the complete user list with all data.
        /// </summary>
        [OperationContract]
        dsdUserList GetUserList(string Token);

        /// <summary>
        /// Gets the active users.
        /// </summary>
        [OperationContract]
        dsdUserList GetActiveUserList(string Token);

        /// <summary>
        /// Returns a string describing the password restrictions.
        /// </summary>
        [OperationContract]
        string GetPasswordRestrictionString(string BaseString, string Token);

        /// <summary>
        /// Changes the password based on the session user.  New password must match requirements.
        /// It returns a tuple with a true/false and a message in case of a failure.
        /// </summary>
        [OperationContract]
        Tuple<bool,string> ChangePassword(string Token, string CurrentPassword, string NewPassword, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// Changes the password based on the given username.  New password must match requirements.
        /// It returns a tuple with a true/false and a message in case of a failure.  It will not
        /// validate that the password has expired.
        /// </summary>
        [OperationContract]
        Tuple<bool, string> ChangePasswordWithoutExpirationCheck(string Username, string CurrentPassword, string NewPassword, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// Change a user's password.  The current (admin) user's password is required, as well as the new password.
        /// Optionally we can ignore the Requirement checking.
        /// </summary>
        /// <param name="IgnorePassRequirements">Don't validate against requirements tables</param>
        [OperationContract]
        void ChangeUserPasswordByAdmin(string Token, string AdminPassword, string UserId, string NewPassword, bool IgnorePassRequirements, bool IsNewUser = false);

        /// <summary>
        /// Takes a username and current password instead of a token, so it can be called without a
        /// session.
        /// </summary>
        [OperationContract]
        List<Tuple<string, int>> GetProfilePasswordProperties(string Username, string CurrentPassword, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// The signature has no token and no password; the profile ID alone identifies the user.
        /// </summary>
        [OperationContract]
        List<Tuple<string, int>> GetProfilePasswordPropertiesByProfileID(long ProfileID, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// Changes the password based on the session user.  New password must match requirements.
        /// returns an int value for what to do. 100 - success, 10 - old, 20 - length, 30 - repetition, 40 - dict, 55 - history
        /// </summary>
        [OperationContract]
        int ChangePasswordWithStatus(string Token, string CurrentPassword, string NewPassword, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// Changes the password based on the session user.  New password must match requirements.
        /// returns an int value for what to do. 100 - success, 10 - old, 20 - length, 30 - repetition, 40 - dict, 55 - history
        /// This method does not require the current password; it can be used when a user is locked out but we want to let them change
        /// pw without having to be admin.
        /// </summary>
        [OperationContract]
        int ChangePasswordWithStatusNoCurrentNeeded(string Token, string NewPassword, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// Reset user's password to a random generated value.  Send e-mail with new password instructions to user.
        /// </summary>
        [OperationContract]
        void ResetPassword(string token, long userID);

        /// <summary>
        /// Resets the password and emails the password to the given email address
        /// </summary>
        [OperationContract]
        void ResetUserPassword(string Username, string EmailAddress, string EmailSubject, string EmailBody);

        /// <summary>
        /// Emails the username recognized by the email address.
        /// </summary>
        [OperationContract]
        void ForgotUsername(string EmailAddress, string EmailSubject, string EmailBody);

        /// <summary>
        /// Initializes the password.
        /// </summary>
        [OperationContract]
        void InitializePassword(string EmailSubject, string EmailBody, string EmailAddress, int ExpirationDays, string ForUsername = "");

        /// <summary>
        /// Unlocks the user account.
        /// </summary>
        [OperationContract]
        void UnlockAccount(string Token, long UserID);

        /// <summary>
        /// Checks to see if the password is valid
        /// </summary>
        [OperationContract]
        bool IsPasswordValid(string Token, string NewPassword, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// Checks to see if the password is valid for the user
        /// </summary>
        [OperationContract]
        bool IsUserPasswordValid(long ProfileID, string NewPassword, ChangeRequestFrom ChangeRequestFrom);

        /// <summary>
        /// Saves the Skin to the database.
        /// </summary>
        [OperationContract]
        void SetSkin(string token, string skinName);

        /// <summary>
        /// Gets the skin of the specified user.
        /// </summary>
        [OperationContract]
        string GetSkin(string token);

        /// <summary>
        /// Saves the skin palette to the database.
        /// </summary>
        [OperationContract]
        void SetSkinPalette(string token, string palette);

        /// <summary>
        /// Gets the skin palette of the specified user.
        /// </summary>
        [OperationContract]
        string GetSkinPalette(string token);

        /// <summary>
        /// Gets the skin property based on property name such as 'Skin', 'SkinPalette' and 'Welcome'
        /// </summary>
        [OperationContract]
        string GetUserProfileProperty(string token, string UserPropertyName);

        /// <summary>
        /// Sets the skin property based on property name such as 'Skin', 'SkinPalette' and 'Welcome' with a new value
        /// </summary>
        [OperationContract]
        void SetUserProfileProperty(string token, string UserPropertyName, string UserPropertyValue);

        /// <summary>
        /// Get User Profile with corresponding System/Custom Role Permission. 
        /// </summary>
        [OperationContract]
        dsdUser LoadUsersWithPermissions(string Token, List<string> PermissionList);

        /// <summary>
        /// Get User Profiles that belongs to the specified Product System Role.
        /// </summary>
        [OperationContract]
        dsdUser LoadUsersWithSystemRole(string token, string systemRoleKey);

        /// <summary>
        /// Get User Profiles that belongs to the specified Custom Role.
        /// </summary>
        [OperationContract]
        dsdUser LoadUsersWithCustomRole(string token, long customRoleID);

        /// <summary>
        /// Returns the user's UserData after the system role is removed, so callers can use the
        /// result instead of calling Load again.
        /// </summary>
        [OperationContract]
        UserData DeleteUserSystemRole(string token, long userID, string systemRoleKey);

        /// <summary>
        /// Same as the system-role variant, but the role is identified by its numeric custom role
        /// ID rather than a string key.
        /// </summary>
        [OperationContract]
        UserData DeleteUserCustomRole(string token, long userID, long customRoleID);

        /// <summary>
        /// Checks to see whether email address is registered by a user account.
        /// </summary>
        [OperationContract]
        bool IsEmailAddressUnused(string EmailAddress);

        /// <summary>
        /// Checks to see whether email address is registered by a username.
        /// </summary>
        [OperationContract]
        bool IsUsernameUnused(string Username);

        /// <summary>
        /// Get user email by username.
        /// </summary>
        [OperationContract]
        string GetEmailAddressByUsername(string Username);

        /// <summary>
        /// Returns one user's links as dsdUserAccountLink. LoadUserAccounts returns
        /// dsdFabUserAccountLink instead and can filter on enabled state.
        /// </summary>
        [OperationContract]
        dsdUserAccountLink LoadUserAccountLinks(string Token, long UserID);

        /// <summary>
        /// This is the only account-link load that takes an onlyReturnEnabled filter.
        /// </summary>
        [OperationContract]
        dsdFabUserAccountLink LoadUserAccounts(string Token, long UserID, bool onlyReturnEnabled);
        
        /// <summary>
        /// Checks credentials directly and takes no session token. ModuleKey and FilerCode are
        /// passed along with the username and password.
        /// </summary>
        [OperationContract]
        bool IsLoginValid(string Username, string Password, string ModuleKey, string FilerCode);

        /// <summary>
        /// forUserID is passed separately from Token, so the owner of the new link is given
        /// explicitly. Returns a dsdValidation rather than a bool.
        /// </summary>
        [OperationContract]
        dsdValidation LoginAndCreateAccountLink(string Token, string ModuleKey, string LinkName, string Username, string Password, string FilerCode, long forUserID);

        /// <summary>
        /// Parameter names are part of the message, so the lower-case token and filerCode here
        /// differ on the wire from Token and FilerCode elsewhere.
        /// </summary>
        [OperationContract]
        string GetABILayoutPage(string token, string filerCode);

        /// <summary>
        /// The link is identified by UserAccountLinkID alone, and no user ID is passed.
        /// </summary>
        [OperationContract]
        void DeleteUserAccountLink(string Token, long UserAccountLinkID);

        /// <summary>
        /// Only the nickname is sent as a new value, and the result comes back as a bool.
        /// </summary>
        [OperationContract]
        bool UpdateUserAccountLink(string token, long userAccountLinkID, string nickname);

        /// <summary>
        /// Takes no token, so this can be called without a session. It returns a UserData.
        /// </summary>
        [OperationContract]
        UserData CreateNewAccount(UserData userData);

        /// <summary>
        /// Takes no arguments, so the profile ID comes from the service and not from the caller.
        /// </summary>
        [OperationContract]
        long GetNewAccountProfileID();

        /// <summary>
        /// The target user is given by userID, separately from the session user behind token.
        /// </summary>
        [OperationContract]
        void SendAccountUpdateEmailNotification(string token, long userID);
    }
}
