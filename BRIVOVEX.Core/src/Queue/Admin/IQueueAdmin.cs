namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// Service contract for the Data API.
    /// </summary> 
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example/BRIVOVEX/Core/IQueueAdmin")]
    [BRIVOVEX.Core.Utility.WCFAttribute("Core/QueueAdmin.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet()]
    public interface IQueueAdmin
    {
        /// <summary>
        /// Loads a queue by the specific identifier.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="QueueID">The identifier of the queue.</param>
        /// <param name="ReadOnly">Load as readonly.</param>
        /// <returns>The queue payload.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        QueueAdminPayload LoadQueue(string Token, long QueueID, bool ReadOnly);

        /// <summary>
        /// This method loads a queue by its key.
        /// </summary>
        /// <param name="Token">employee Token</param>
        /// <param name="QueueKey">unique key</param>
        [System.ServiceModel.OperationContractAttribute()]
        QueueAdminPayload LoadQueueByKey(string Token, string QueueKey);

        /// <summary>
        /// This method loads all queues in a queue category
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        QueueAdminPayload LoadQueuesByCategory(string Token, string QueueCategoryKey);
        
        /// <summary>
        /// Loads a series of queues by their identifiers.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="QueueIDs">An array of queue identifiers.</param>
        /// <param name="ReadOnly">Load as readonly.</param>
        /// <returns>A queue admin payload.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        QueueAdminPayload LoadQueueMulti(string Token, long[] QueueIDs, bool ReadOnly);

        /// <summary>
        /// Loads the associated queue and message reference information.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <returns>The queue and message reference data versus the queue admin.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        dsdQueueAndMessageReference LoadQueueAndMessageReference(string Token);

        /// <summary>
        /// Saves the specified queue.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="Data">The data to be saved.</param>
        /// <param name="UnlockAfterSave">Keep the lock?.</param>
        /// <returns>A queue admin payload reflecting save.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        QueueAdminPayload SaveQueue(string Token, QueueAdminPayload Data, bool UnlockAfterSave);

        /// <summary>
        /// Unlocks the component associated with the specified token.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="Data">The data being associated with the unlock.</param>
        [System.ServiceModel.OperationContractAttribute()]
        void CloseQueue(string Token, QueueAdminPayload Data);

        /// <summary>
        /// This method loads the messages of a queue
        /// </summary>
        /// <param name="UseCreatedOn">When using the date filter if true we filter on created on else we filter on last processed.</param>
        /// <param name="SearchString">string that the message must start with</param>
        [System.ServiceModel.OperationContractAttribute()]
        dsdMessageAdmin LoadQueueMessages(string Token, long QueueID, bool UseDateFilter, bool UseCreatedOn, System.DateTime StartDateTime, System.DateTime EndDateTime, string SearchString);

        /// <summary>
        /// This method gets a list of available message listeners and processors
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        QueueDefinition[] GetAvailableListenersAndProcessors(string Token);

        /// <summary>
        /// Validates the data for the specified payload.
        /// </summary>
        /// <param name="Token">The employee token.</param>
        /// <param name="Payload">The payload to be validated.</param>
        /// <param name="ValidationLevel">The validation level.</param>
        /// <returns>An error collection.</returns>
        [System.ServiceModel.OperationContractAttribute()]
        BRIVOVEX.Core.Validations.ValidationCollection Validate(string Token, QueueAdminPayload Payload, BRIVOVEX.Core.DataManager.ValidationType ValidationLevel);

        /// <summary>
        /// This method gets the % complete of any validation requests.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        int ValidationProgress();

        /// <summary>
        /// Reprocesses an in error message
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool ReprocessMessage(string Token, long MessageID);

        /// <summary>
        /// This method loads the message by a specified MessageID. We don't use the messageRunID as 1. not all messages have a RunID, 2. to preserve bandwidth.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdMessageAdmin LoadMessage(string Token, long MessageID);

        /// <summary>
        /// This method determines whether a queue type allows reprocessing of messages
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool AllowMessageReprocessing(string Token, long QueueID);

        /// <summary>
        /// This method loads a queue category
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdQueueCategory LoadQueueCategory(string Token, string QueueCategoryKey);

        /// <summary>
        /// This method saves a queue category, dependent upon the payload flags
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdQueueCategory SaveQueueCategory(string Token, dsdQueueCategory Data);
        
        /// <summary>
        /// This method gets all queue categories and their associated queues
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdQueueCategory GetQueueCategoryList(string Token);

        /// <summary>
        /// This method deletes a queue category
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void DeleteQueueCategory(string Token, string QueueCategoryKey);

        /// <summary>
        /// Validates the queue category information
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        BRIVOVEX.Core.Validations.ValidationCollection ValidateQueueCategory(string token, dsdQueueCategory data, BRIVOVEX.Core.DataManager.ValidationType validationLevel);

        /// <summary>
        /// Get a list of the messagte trace data
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<byte[]> GetMessageTraceData(string Token, long MessageID);

        /// <summary>
        /// Gets the data needed for the queue and queue message references.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdQueueReference GetQueueReferenceData(string Token);
    }
}
