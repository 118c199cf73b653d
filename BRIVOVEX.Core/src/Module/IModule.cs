/*
 * Declares the WCF contract for modules, addressed by name. Operations load a module with a
 * read-only flag, save a ModulePayload, delete, unlock, list all modules, and check a module key
 * for duplicates.
 */
using System;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Module
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IModule")]
    [WCF("Core/Module.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IModule
    {
        [OperationContract]
        ModulePayload LoadModule(String Token, String ModuleName, bool ReadOnly);
        
        /// <summary>
        /// Unlike Load, Save takes the LockToken explicitly, alongside the UnlockAfterSave flag.
        /// </summary>
        [OperationContract]
        ModulePayload SaveModule(String Token, ModulePayload Payload, String LockToken, bool UnlockAfterSave);

        [OperationContract]
        void DeleteModule(String Token, String ModuleName);
        
        [OperationContract]
        void UnlockModule(String Token, string LockToken);

       [OperationContract]
        dsdModule LoadModuleList(String Token);

        [OperationContract]
        bool IsModuleKeyDuplicate(String Token, String ModuleKey);
    }
}
