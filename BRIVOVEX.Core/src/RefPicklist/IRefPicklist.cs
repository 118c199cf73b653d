namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// Service contract for the Data API.
    /// </summary> 
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example/BRIVOVEX/Core/IRefPicklist")]
    [BRIVOVEX.Core.Utility.WCFAttribute("Core/RefPicklist.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet()]
    public interface IRefPicklist
    {
        /// <summary>
        /// Gets the ref picklist by context.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdRefPicklist GetRefPicklistByContexts(string token, params string[] contexts);

        /// <summary>
        /// Gets the context by code.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        string GetContextByCode(string token, string code);

        /// <summary>
        /// Gets all ref picklists and their contexts by code.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        dsdRefPicklistLoad GetAllContextsByCode(string token, string code);

        /// <summary>
        /// Adds a favorite to the respective ref picklist/context.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void AddFavorite(string token, string context, long refPicklistDataID);

        /// <summary>
        /// Removes a favorite from the respective ref picklist/context.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void RemoveFavorite(string token, string context, long refPicklistDataID);
    }
}
