/*
 * Defines two byte-backed enums for queue messages: the processing states a message can be in, and
 * the kinds of trace entry from processor, listener and system sources.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue
{
    /// <summary>
    /// Values start at 1 and are serialized by name through EnumMember, so a default zero value has
    /// no member and fails serialization.
    /// </summary>
    [DataContract]
    public enum MessageStates : byte
   {

       [EnumMember]
       NotProcessed = 1,

       [EnumMember]
       Processing = 2,

       [EnumMember]
       Retry = 3,

       [EnumMember]
       Fail = 4,

       [EnumMember]
       Processed = 5,

       [EnumMember]
       Forward = 6,

       [EnumMember]
       Restart = 7,

       [EnumMember]
       Queued = 8
   }

    [DataContractAttribute(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/Message/MessageTraceTypes")]
    public enum MessageTraceTypes : byte
    {
        [EnumMember]
        ProcessorInfo = 1,

        [EnumMember]
        ProcessorWarning = 2,

        [EnumMember]
        ProcessorError = 3,

        [EnumMember]
        ProcessorAudit = 4,

        [EnumMember]
        ListenerInfo = 5,

        [EnumMember]
        ListenerWarning = 6,

        [EnumMember]
        ListenerError = 7,

        [EnumMember]
        ListenerAudit = 8,

        [EnumMember]
        SystemError = 9,

        [EnumMember]
        ProcessorDataAudit = 10
    }
}
