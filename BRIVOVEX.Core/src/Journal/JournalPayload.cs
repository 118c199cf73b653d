/*
 * Serializable message that bundles a validation data set (created empty), a journal data set
 * (null until set) and a lock token.
 */
using System.Runtime.Serialization;

using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Journal
{
    [DataContract]
    public class JournalPayload
    {
        [DataMember] public dsdValidation ValidationDataSet = new dsdValidation();
        [DataMember] public dsdJournal JournalDataSet = null;
        [DataMember] public string LockToken = "";
    }
}
