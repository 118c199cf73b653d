namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// Service contract for the Data API.
    /// </summary> 
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example/BRIVOVEX/Core/IProfile")]
    [BRIVOVEX.Core.Utility.WCFAttribute("Core/Profile.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet()]
    public interface IProfile
    {
        /// <summary>
        /// Retrieves the associated profile types lookup list.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <returns>The profile types payload.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        dsdProfileType GetProfileTypes(string Token);
        
        /// <summary>
        /// Retrieves the associated profile information for the specified profile ID.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="ProfileID">The profile identifier to load.</param>
        /// <returns>The profile payload.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        dsdProfile GetProfileInfoByProfileID(string Token, long ProfileID);
        
        /// <summary>
        /// Unlocks the profile associated with the specified token.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="LockToken">The lock token obtained by a load.</param>
        [System.ServiceModel.OperationContractAttribute()]
        void UnlockProfile(string Token, string LockToken);
        
        /// <summary>
        /// Saves the specified profile information.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="ProfileData">The profile data to save.</param>
        /// <param name="UnlockAfterSave">Determines whether to keep a lock after save.</param>
        /// <returns>The profile data payload post save.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        ProfileData SaveProfile(string Token, ProfileData ProfileData, bool UnlockAfterSave);
        
        /// <summary>
        /// Loads the specified profile.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="ReadOnly">Whether to load in readonly mode.</param>
        /// <param name="ProfileID">The profile identifier to load.</param>
        /// <returns>The profile data payload.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        ProfileData LoadProfile(string Token, bool ReadOnly, long ProfileID);

        /// <summary>
        /// Grabs the profile tree based on a UserID.
        /// </summary>
        /// <param name="userID">The user in question.</param>
        /// <param name="profileID">The profile id of the selection.</param>
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetProfileTree(long userID, long profileID);

        /// <summary>
        /// Grabs the profile properties based on a UserID.
        /// </summary>
        /// <param name="userID">The user in question.</param>
        /// <param name="profileID">The profile id of the selection.</param>
        [System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet GetProfileProperties(long userID, long profileID);
        
        /// <summary>
        /// Unlocks a profile property specified by the parameters.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="PropertyData">The profile property data payload that contains the values for the unlock.</param>
        [System.ServiceModel.OperationContractAttribute()]
        void UnlockProfileProperty(string Token, ProfilePropertyData PropertyData);

        /// <summary>
        /// Gets the list of plugins and their xaml entries.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        [System.ServiceModel.OperationContractAttribute()]
        ProfilePropertyData GetPluginXamlEntries(string Token);

        /// <summary>
        /// Loads a ticket's UDF profile property
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="ReadOnly">Whether to load in readonly mode.</param>
        [System.ServiceModel.OperationContractAttribute()]
        ProfilePropertyData LoadTicketUDFCustomFieldsProfileProperty(string Token, bool ReadOnly);

        /// <summary>
        /// Loads a ticket's Customer Info profile property
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="ReadOnly">Whether to load in readonly mode.</param>
        [System.ServiceModel.OperationContractAttribute()]
        ProfilePropertyData LoadTicketCustomerInfoProfileProperty(string Token, bool ReadOnly);

        /// <summary>
        /// Saves the specified UDF profile property
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="ProfileData">The profile data to save.</param>
        /// <param name="UnlockAfterSave">Determines whether to keep a lock after save.</param>
        /// <returns>The profile data payload post save.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        ProfilePropertyData SaveTicketUDFCustomFieldsProfileProperty(string Token, ProfilePropertyData ProfileData, bool UnlockAfterSave);

        /// <summary>
        /// Saves the specified Customer Info profile property
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="ProfileData">The profile data to save.</param>
        /// <param name="UnlockAfterSave">Determines whether to keep a lock after save.</param>
        /// <returns>The profile data payload post save.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        ProfilePropertyData SaveTicketCustomerInfoProfileProperty(string Token, ProfilePropertyData ProfileData, bool UnlockAfterSave);
        
        #region Profile Property Heirarchy
        /// <summary>
        /// Gets the profile property heirarchy doc
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdProfilePropertyHeirarchy GetProfilePropertyHeirarchyData(string Token, long ProfileID);

        /// <summary>
        /// Saves the profile property heirarchy doc, removing/adding properties as necessary, but adding any heirarchy properties not
        /// contained in the Payload.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void SaveProfilePropertyHierarchyData(string Token, long ProfileID, dsdProfilePropertyHeirarchy PropertyData);

        /// <summary>
        /// Unlike the two hierarchy calls above, this takes only the session token and no profile
        /// identifier. The reference list it returns cannot vary with a profile selection.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        BRIVOVEX.Core.Profile.Defaults.dsdPropertyRef GetProfilePropertyRefList(string Token);
        #endregion
        
        
        /// <summary>
        /// Unlike LoadProfile, there is no ReadOnly argument, so the caller cannot choose the load
        /// mode here. WCF uses parameter names as the message part names on the wire. The lowercase
        /// token and profileID must therefore keep their spelling even though older operations use
        /// Token and ProfileID, or existing clients stop binding.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        ProfileExData LoadProfileEx(string token, long profileID);

        /// <summary>
        /// Unlike SaveProfile, there is no UnlockAfterSave flag. WCF sends the payload as a
        /// serialized copy, so changes made during the save show up only in the returned
        /// ProfileExData. Callers should carry on with that returned instance, not the one they
        /// passed in.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        ProfileExData SaveProfileEx(string token, ProfileExData profileData);
        
        /// <summary>
        /// This returns only the name as a plain string, so a caller can show a parent profile
        /// without loading its full ProfileExData payload. Renaming parentProfileID also changes
        /// the wire contract.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        string GetParentProfileName(string token, long parentProfileID);

        //added to support the Profiles by permission lookup field
        [System.ServiceModel.OperationContractAttribute()]
        dsdProfilesByPermission GetProfilesByPermission(string token, string permissionKey);

        /// <summary>
        /// The result comes back as a DataManager.dsdValidation set rather than void. Callers need
        /// to read it instead of treating a normal return as a completed delete.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        DataManager.dsdValidation DeleteProfilePermission(string token, long profilePermissionID);
    }
}
