/*
 * Serializable data contract that carries a dictionary dataset, a lock token string and a
 * validation dataset together as one payload.
 */
using System;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.DataDictionary
{
    [DataContract]
    public class DictionaryData
    {
        #region Data Array Member Declarations

        [DataMember]
        public dsdDictionary Data;

        [DataMember]
        public string LockToken;

        [DataMember]
        public DataManager.dsdValidation dsValidation;

        #endregion
    }
}
