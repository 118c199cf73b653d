/*
 * Serializable contract that carries a queue dataset, a lock token and validation results between
 * the dashboard's load and save calls.
 */
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Validations;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// Payload for queue administration
    /// </summary>
    [DataContract]
    public class QueueAdminPayload
    {
        [DataMember]
        public dsdQueueAdmin QueueDataSet = null;

        [DataMember]
        public string LockToken = "";

        /// <summary>
        /// Starts as an empty collection rather than null.
        /// </summary>
        [DataMember]
        public ValidationCollection ValidationList = new ValidationCollection();

    }
}
