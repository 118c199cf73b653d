/*
 * WCF service contract for schedules keyed by an Int64 ScheduleID. Every operation except
 * TestService takes a Token. LoadSchedule has a ReadOnly flag and returns ScheduleData.
 * SaveSchedule, DeleteSchedule and UnlockSchedule each take that ScheduleData, and SaveSchedule
 * can also unlock. NotifyExecutionStart and NotifyExecutionEnd take the ScheduleID of a run, and
 * the end call adds a completion code and a description. IsAlreadyRunning returns a String rather
 * than a bool.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using BRIVOVEX.Core.Utility.Surrogates;
namespace BRIVOVEX.Core.Scheduling
{
    [ServiceContract(Namespace = "http://www.tradeportal.example/BRIVOVEX/Core/Scheduling/IScheduleManagement")]
    [BRIVOVEX.Core.Utility.WCF("Core/ScheduleManagement.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSetAttribute()]
    public interface IScheduleManagement
    {
        [OperationContract]
        String TestService();

        [OperationContract]
        ExecutionStartReturnData NotifyExecutionStart(string Token, Int64 ScheduleID);


        [OperationContract]
        ScheduleData LoadSchedule(string Token, bool ReadOnly, Int64 ScheduleID);

        [OperationContract]
        void UnlockSchedule(string Token, ScheduleData scheduleData);

        [OperationContract]
        ScheduleData SaveSchedule(string Token, ScheduleData scheduleData, bool UnlockAfterSave);

        [OperationContract]
        ScheduleData DeleteSchedule(string Token, ScheduleData scheduleData);

        [OperationContract]
        dsdScheduleReference ListScheduleReference(string Token);

        [OperationContract]
        ExecutionEndReturnData NotifyExecutionEnd(string Token, Int64 ScheduleID, SchedulingTypes.ScheduleExecutionCompletionCodes resultCode, String ResultDesc);

        [OperationContract]
        String IsAlreadyRunning(string Token, Int64 ScheduleID);

        /// <summary>
        /// The caller passes the last run time explicitly, so the next run is calculated from that
        /// value.
        /// </summary>
        [OperationContract]
        DateTime CalculateNextRunTime(string Token, Int64 ScheduleID, DateTime lastRun);
    }
}
