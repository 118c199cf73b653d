/*
 * Carries an ad hoc report definition across WCF as a data contract, bundling the report dataset
 * with a lock token and a validation dataset.
 */
namespace BRIVOVEX.Core.AdhocReport
{
    using System.ServiceModel;
    using System.Runtime.Serialization;
    using System.ServiceModel.Channels;
    using System.ComponentModel.DataAnnotations;

    [DataContract]
    public class AdhocDefinitionData
    {
        [DataMember]
        public dsdAdhocReport Data = null;

        [DataMember]
        public string LockToken = "";

        [DataMember]
        public DataManager.dsdValidation dsValidation = null;

        public AdhocDefinitionData()
        {
            
        }
    }
}
