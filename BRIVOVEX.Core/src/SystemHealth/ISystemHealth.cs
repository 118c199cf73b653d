/*
 * WCF service contract for system health, with most calls scoped by a Context string. Both data
 * queries return (DateTime, double) tuples. One takes a LastUpdateTime and a maximum count, and
 * the other takes a count alone. Definitions travel as a SystemHealthPayload, and unlocking takes
 * a lock token.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using BRIVOVEX.Core.Utility.Surrogates;

namespace BRIVOVEX.Core.SystemHealth
{
    /// <summary>
    /// One bit per weekday, so days combine with bitwise OR. For example, Monday | Wednesday |
    /// Friday is 2 + 8 + 32 = 42, and None (0) means no day.
    /// </summary>
    [Flags]
    public enum ActiveDays : short
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/ISystemHealth")]
   [BRIVOVEX.Core.Utility.WCF("Core/SystemHealth.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface ISystemHealth
    {
        [OperationContract]
        List<Tuple<DateTime, double>> GetSystemHealthData(string Token, string Context, DateTime LastUpdateTime, int MaxNumberToFetch);

        [OperationContract]
        List<Tuple<DateTime, double>> GetLastHealthDataPoints(string Token, string Context, int NumberToFetch);

        [OperationContract]        
        SystemHealthPayload LoadSystemHealthDefinition(string Token, string Context, bool ReadOnly);

        [OperationContract]
        SystemHealthPayload SaveSystemHealthDefinition(string Token, SystemHealthPayload Payload);

        [OperationContract]
        void DeleteSystemHealthDefinition(string Token, string Context);

        [OperationContract]
        void UnlockSystemHealthDefinition(string Token, string LockToken);
    }
}
