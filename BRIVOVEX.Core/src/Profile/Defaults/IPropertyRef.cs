/*
 * Declares the WCF contract for property defaults. It loads the defaults for a table name and
 * database prefix as a dsdPropertyRef, and saves them from a dsdFabricatedData.
 */
using System;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile.Defaults
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IPropertyRef")]
    [WCF("Core/PropertyRef.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IPropertyRef
    {
        [OperationContract]
        dsdPropertyRef LoadDefaults(string Token, string DatabasePrefix, string TableName);

        [OperationContract]
        void SaveDefaults(String Token, dsdFabricatedData Props);
    }
}
