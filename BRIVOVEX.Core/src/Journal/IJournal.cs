/*
 * Declares the WCF contract for journal records: lookup by name-value pairs, loading one journal
 * as a JournalPayload, reference data, saving a dsdJournal, and unlocking by LockToken.
 */
using System;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Journal
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IJournal")]
    [WCF("Core/Journal.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IJournal
    {
        /// <summary>
        /// The AdditionalFilter default is a C# call-site default and is not part of the service
        /// description.
        /// </summary>
        [OperationContract]
        dsdJournal LoadJournalByLookupFields(string Token, Tuple<string,string>[] NameValues, string AdditionalFilter = "");

        [OperationContract]
        JournalPayload Load(String Token, Int64 journalID, bool ReadOnly);

        [OperationContract]
        dsdJournalReference LoadJournalReferenceData(String Token);

        [OperationContract]
        dsdJournal Save(String Token, dsdJournal Data);

        [OperationContract]
        void Unlock(String Token, string LockToken);
    }
}
