/*
 * Declares the WCF contract for administering queues. It lists the running queues as a
 * dsdSimpleQueue, and shuts down, starts or updates the queues given in such a set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;
namespace BRIVOVEX.Core.Queue
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IQueueManagement")]
    [WCF("Core/QueueManagement.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IQueueManagement
    {
        [OperationContract]
        dsdSimpleQueue GetRunningQueues(String Token);
        /// <summary>
        /// Only the shutdown operation returns a value, a long.
        /// </summary>
        [OperationContract]
        long ShutDownRunningQueues(String Token,dsdSimpleQueue dsQueue);
        [OperationContract]
        void StartSpecifiedQueues(String Token,dsdSimpleQueue dsQueue);
        [OperationContract]
        void UpdateQueues(String Token,dsdSimpleQueue dsQueue);
    }
}
