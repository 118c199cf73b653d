/*
 * Declares the WCF contract for parties. It offers single and multiple loads into a PARTY_PAYLOAD,
 * picker data filtered by a query string, saving, validation into a ValidationCollection, a
 * progress query and unlocking by LockToken.
 */
using System;
using BRIVOVEX.Core.Utility;
using System.ServiceModel;
using BRIVOVEX.Core.Validations;

namespace BRIVOVEX.Core.Party
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IParty")]
    [WCF("Core/Party.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IParty
    {
        [OperationContract]
        PARTY_PAYLOAD Load(string Token, long PartyID, bool ReadOnly);

        [OperationContract]
        PARTY_PAYLOAD LoadMulti(string Token, long[] PartyID, bool ReadOnly);

        [OperationContract]
        dsdParty LoadPartyPickerData(string Token, string QueryFilters);

        [OperationContract]
        PARTY_PAYLOAD Save(string Token, PARTY_PAYLOAD Data, bool UnlockAfterSave);

        [OperationContract]
        ValidationCollection Validate(String Token, PARTY_PAYLOAD Data);

        /// <summary>
        /// ValidationProgress is the only operation here that takes no Token.
        /// </summary>
        [OperationContract]
        int ValidationProgress();

        [OperationContract]
        void Unlock(string Token, string LockToken);
    }
}
