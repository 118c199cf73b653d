/*
 * Serializable payloads for the scheduling service. ScheduleData carries a schedule dataset, its
 * validation results, a lock token and the schedule ID. ExecutionStartReturnData and
 * ExecutionEndReturnData are replies holding a result code and description, and the end reply adds
 * the next run time. A newly built reply reads as success until its fields are set.
 */
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.Scheduling
{
    [DataContract]
    public class ScheduleData
    {
        [DataMember]
        public dsdSchedule Data;
        /// <summary>
        /// This field has no DataMember attribute, so DataContractSerializer leaves it out and it
        /// does not travel with the other members.
        /// </summary>
        public dsdScheduleHistory HistoryData;
        [DataMember]
        public dsdValidation dsValidation;
        [DataMember]
        public string LockToken;
        [DataMember]
        public long ScheduleID;
    }
    
    [DataContract]
    public class ExecutionStartReturnData
    {
        /// <summary>
        /// A new reply starts as Success, paired with the "OK" description below.
        /// </summary>
        protected SchedulingTypes.SchedulingServiceReturnCodes _resultCode = SchedulingTypes.SchedulingServiceReturnCodes.Success;
        [DataMember]
        public SchedulingTypes.SchedulingServiceReturnCodes ResultCode
        {
            get
            {
                return _resultCode;
            }
            set
            {
                _resultCode = value;
            }
        }

        protected string _resultDesc = "OK";
        [DataMember]
        public string ResultDesc
        {
            get
            {
                return _resultDesc;
            }
            set
            {
                _resultDesc = value;
            }
        }
    }
    
    [DataContract]
    public class ExecutionEndReturnData : ExecutionStartReturnData
    {
        /// <summary>
        /// The default is the far-future date 2999-01-01, which is the same value both schedule
        /// processors return when a computed run falls on or after the lifetime end.
        /// </summary>
        protected System.DateTime _nextRun = new System.DateTime(2999, 1, 1);
        [DataMember]
        public System.DateTime NextRun
        {
            get
            {
                return _nextRun;
            }
            set
            {
                _nextRun = value;
            }
        }
    }

    public class SchedulingTypes
    {
        /// <summary>
        /// Zero means success and every failure code is negative, so a sign test is enough to tell
        /// the two apart.
        /// </summary>
        public enum SchedulingServiceReturnCodes : long
        {
            Success = 0,
            UnexpectedError = -1,

            ScheduledJobAlreadyRunning = -100,
            SpecifiedJobNotRunning = -200,

            InvalidParameter = -300
        }

        /// <summary>
        /// Unlike the service return codes, these start at 1, so zero is not a valid completion
        /// code.
        /// </summary>
        public enum ScheduleExecutionCompletionCodes : long
        {
            Success = 1,

            UnexpectedFailure = 2
        }
    }
}
