/*
 * Declares two WCF contracts with the same shape. IListener returns messages and IProcessor
 * processes a message set, and each has Begin, Commit and Rollback plus its own name, description
 * and property definitions. Begin receives a queue service token and property values.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;

namespace BRIVOVEX.Core.Queue
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IListener")]
    public interface IListener 
    {
        /// <summary>
        /// A fault declared with FaultContract reaches a WCF client as
        /// FaultException&lt;ListenerFault&gt;; other exception types are not part of this
        /// contract.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ListenerFault))]
        void Begin(string queueServiceToken, Property[] properties);

        [OperationContract]
        [FaultContract(typeof(ListenerFault))]
        void Commit();

        [OperationContract]
        [FaultContract(typeof(ListenerFault))]
        void Rollback();

        [OperationContract]
        [FaultContract(typeof(ListenerFault))]
        dsdMessage GetMessages(int messageLimit);

        [OperationContract]
        string GetName();

        [OperationContract]
        string GetDescription();

        [OperationContract]
        Property[] GetPropertyDefinitions();
    }

    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IProcessor")]
    public interface IProcessor 
    {
        [OperationContract]
        [FaultContract(typeof(ProcessorFault))]
        void Begin(string queueServiceToken, Property[] properties);

        [OperationContract]
        [FaultContract(typeof(ProcessorFault))]
        void Commit();

        [OperationContract]
        [FaultContract(typeof(ProcessorFault))]
        void Rollback();

        /// <summary>
        /// WCF passes arguments one way only, so any results come back in the returned dsdMessage
        /// rather than in the argument.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ProcessorFault))]
        dsdMessage ProcessMessages(dsdMessage messageData);

        [OperationContract]
        string GetName();

        [OperationContract]
        string GetDescription();

        [OperationContract]
        Property[] GetPropertyDefinitions();
    }
}
