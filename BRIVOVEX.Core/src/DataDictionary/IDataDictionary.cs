/*
 * Declares the WCF service contract for data dictionaries, with Core/DataDictionary.svc named in
 * its WCF attribute. Each operation takes a Token string first. Load returns a whole dictionary as
 * DictionaryData, Load_Table returns one table as dsdDictionaryTable, and Save sends a
 * dsdDictionary together with a LockToken, which Unlock also takes. MergeDatabaseInfo takes a
 * dsdDictionary plus server and database names and returns a dsdDictionary.
 */
namespace BRIVOVEX.Core.DataDictionary
{
    using BRIVOVEX.Core.Profile.Defaults;
    using BRIVOVEX.Core.Utility;
    using BRIVOVEX.Core.Utility.Surrogates;
    using System;
    using System.ServiceModel;

    [CompressDataSet, ServiceContract(Namespace="http://www.vendor.example/BRIVOVEX/Core/IDataDictionary"), BRIVOVEX.Core.Utility.WCF("Core/DataDictionary.svc")]
    public interface IDataDictionary
    {
        [OperationContract]
        void Delete(string Token, long DictionaryID);
        [OperationContract]
        DictionaryData Load(string Token, bool ReadOnly, long DictionaryID);
        [OperationContract]
        dsdDictionaryTable Load_Table(string Token, bool ReadOnly, long DictionaryID, long DictionaryTableID);
        [OperationContract]
        DictionaryData Save(string Token, dsdDictionary DictionaryData, string LockToken, bool UnlockAfterSave);
        [OperationContract]
        void Unlock(string Token, string LockToken);
        [OperationContract]
        dsdDictionaryPrefix LoadDictionaryPrefixByLogicalName(string Token, string DictionaryLogicalName);
        [OperationContract]
        dsdDictionary MergeDatabaseInfo(string Token, dsdDictionary dsDictionaryData, string ServerName, string DatabaseName);
    }
}
