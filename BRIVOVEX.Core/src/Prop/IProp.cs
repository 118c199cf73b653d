using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using BRIVOVEX.Core.Profile.Defaults;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Prop
{
    /// <summary>
    /// This namespace differs from the other Core contracts, yet it is still part of the wire
    /// contract.
    /// </summary>
    [ServiceContract(Namespace = "http://www.fenmebex.com/RIV/Case/Interfaces/IProp")]
    [WCF("Core/Prop.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IProp
    {
        /// <summary>
        /// Given the the <paramref name="Token"/> and the <paramref name="PropertyName"/>, what is the
        /// value of the property?
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PropertyName"></param>
        /// <returns>Value of the property</returns>
        [OperationContract]
        String GetProfileProperty(String Token, String PropertyName);

        /// <summary>
        /// Given the the <paramref name="Token"/>, the <paramref name="ProfileID"/> and the <paramref name="PropertyName"/>, what is the
        /// value of the property?
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PropertyName"></param>
        /// <returns>Value of the property</returns>
        [OperationContract]
        String GetProfilePropertyByProfileID(String Token, Int64 ProfileID, String PropertyName);

        /// <summary>
        /// Defaults for the profile tied to the token.
        /// </summary>
        [OperationContract]
        List<DefaultProperty> GetProfilePropertyDefaults(string Token);

        /// <summary>
        /// Defaults for an explicit profile.
        /// </summary>
        [OperationContract]
        List<DefaultProperty> GetProfilePropertyDefaultsByProfileID(string token, Int64 profileID);

        /// <summary>
        /// Sets the default values on the given profile.
        /// </summary>
        [OperationContract]
        void SetProfilePropertyDefaults(String Token, Int64 ProfileID, dsdFabricatedData Props);

        /// <summary>
        /// Given the the <paramref name="Token"/> and the <paramref name="propertyName"/>, delete that
        /// property from persisted storage. 
        /// If the <paramref name="profileID"/> is 0, then it is a global property; else, it belongs to that profile.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="propertyName"></param>
        [OperationContract]
        void DeleteProfileProperty(String token, Int64 profileID, String propertyName);

        /// <summary>
        /// Does the proprty specified by <paramref name="PropertyName"/> exist in persisted settings?
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        [OperationContract]
        bool PropertyExists(String token, String PropertyName);

        /// <summary>
        /// Lists the properties belonging to the user.
        /// </summary>
        [OperationContract]
        dsdProperty GetUserPropertyList(String token);
    }
}
