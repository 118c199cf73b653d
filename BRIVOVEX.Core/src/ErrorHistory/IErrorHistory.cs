/*
 * Declares the WCF contract for the error history log. Callers record an exception as separate
 * strings for its type, message, stack trace and inner exception, and can load or delete a logged
 * entry by its 64-bit ID.
 */
#region Imports

using System;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

#endregion

#region Namespace, Class Declaration

namespace BRIVOVEX.Core.ErrorHistory
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IErrorHistory")]
    [WCF("Core/ErrorHistory.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IErrorHistory
    {
        /// <summary>
        /// Logs exception to Database
        /// </summary>
        /// <param name="Token"></param>
        [OperationContract]
        void LogError(String Token, String ExceptionType, String ExceptionMessage, String StackTrace, String InnerException);

        [OperationContract]
        dsdErrorHistory LoadError(String Token, Int64 ErrorHistoryID);

        [OperationContract]
        void DeleteErrorHistory(String Token, Int64 ErrorHistoryID);
    }
}

#endregion
