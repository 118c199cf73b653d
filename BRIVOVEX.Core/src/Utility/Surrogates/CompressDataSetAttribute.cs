/*
 * WCF calls the Apply methods when it builds a client channel or a service host for a contract
 * that carries this attribute, and both of them hand the contract to UseSurrogate. The binding
 * parameters and validation steps add nothing.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace BRIVOVEX.Core.Utility.Surrogates
{
    /// <summary>
    /// Put on a service contract: every operation's data sets travel compressed through
    /// CompressDataSetSurrogate, on the client and on the server alike.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class CompressDataSetAttribute : Attribute, IContractBehavior
    {
        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            UseSurrogate(contractDescription);
        }

        public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            UseSurrogate(contractDescription);
        }

        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// An operation that has no DataContractSerializerOperationBehavior is left as it is. Each
        /// operation gets its own surrogate instance, which replaces any surrogate set on it
        /// before.
        /// </summary>
        private static void UseSurrogate(ContractDescription contractDescription)
        {
            foreach (OperationDescription operation in contractDescription.Operations)
            {
                var behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (behavior != null)
                    behavior.DataContractSurrogate = new CompressDataSetSurrogate();
            }
        }
    }
}
