/*
 * WCF service contract with a single operation that returns a dsdRefSMS for a Token.
 */
using System.ServiceModel;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.Utility.SMS
{
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/ISMS")]
    [WCF("Core/SMS.svc")]
    [CompressDataSet()]
    public interface ISMS
    {
        [OperationContract]
        dsdRefSMS GetSMSReference(string Token);
    }
}
