/*
 * Carries an ad hoc report template across WCF as a data contract, pairing the template dataset
 * with a lock token and validation data.
 */
namespace BRIVOVEX.Core.AdhocReport
{
    using System.ServiceModel;
    using System.Runtime.Serialization;
    using System.ServiceModel.Channels;
    using System.ComponentModel.DataAnnotations;

    [DataContract]
    public class AdhocTemplateData
    {
        [DataMember]
        public dsdAdhocReportTemplate Data = null;

        [DataMember]
        public string LockToken = "";

        /// <summary>
        /// The matching member in the definition class is named dsValidation, so the two contracts
        /// use different serialized names.
        /// </summary>
        [DataMember]
        public DataManager.dsdValidation ValidationData = null;

        public AdhocTemplateData()
        {

        }
    }
}
