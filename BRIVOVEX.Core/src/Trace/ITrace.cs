/*
 * WCF service contract for trace records carried as TraceM models. Save takes a list and returns a
 * bool, Load returns the list for one trace ID, LoadMulti takes an array of IDs, and LoadTypes
 * returns TraceTypeM entries.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using BRIVOVEX.Core.Trace.Models;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.Trace
{
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/Trace/ITrace")]
   [BRIVOVEX.Core.Utility.WCF("Core/Trace.svc",false)]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface ITrace
    {
        [OperationContract]
        bool Save(String token, List<TraceM> data);

        [OperationContract]
        List<TraceM> Load(String token, long traceID);

        [OperationContract]
        List<TraceM> LoadMulti(String token, long[] traceIDs);

        [OperationContract]
        List<TraceTypeM> LoadTypes(string token);

    }
}
