/*
 * WCF service contract for validations, addressed by application name, editor name and validation
 * key. Three queries return dsdValidationData with narrowing scope: every validation for an
 * application, those for one editor (with an IsServerValidation flag defaulting to false), and one
 * by key. Editing uses Load with a ReadOnly flag, Save with UnlockAfterSave and Unlock with a lock
 * token. Delete returns a bool, and SaveModuleRecord and SaveEditorRecord store
 * dsdValidationReference data.
 */
using BRIVOVEX.Core.Validations.Admin;
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.Validations
{
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/Validations/IValidation")]
    [BRIVOVEX.Core.Utility.WCF("Core/Validation.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface IValidation
    {
        [OperationContract]
        dsdValidationData GetAllValidationsByApp(String Token, String ApplicationName);

        [OperationContract]
        dsdValidationData GetValidationsByAppEditor(String Token, String ApplicationName, String EditorName, bool IsServerValidation = false);

        [OperationContract]
        dsdValidationData GetValidationsByAppEditorKey(String Token, String ApplicationName, String EditorName, String ValidationKey);
        
        [OperationContract]
        dsdValidationReference LoadReferenceData(String Token);

        [OperationContract] 
        ValidationEditorPayload Load(String Token, String ApplicationName, String EditorName, String ValidationKey, bool ReadOnly);

        [OperationContract]
        ValidationEditorPayload Save(String Token, ValidationEditorPayload Data, bool UnlockAfterSave);

        [OperationContract]
        bool Delete(String Token, String ApplicationName, String EditorName, String ValidationKey);

        [OperationContract]
        void Unlock(String Token, String LockToken);

        [OperationContract]
        bool SaveModuleRecord(String Token, dsdValidationReference Data);

        [OperationContract]
        bool SaveEditorRecord(String Token, dsdValidationReference Data);

    }
}
