/*
 * Lists the contexts a dynamic picklist serves. The members take implicit values 0 to 3, so
 * reordering them changes their numeric values.
 */
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.RefPicklist
{
    [DataContract]
    public enum DynamicRefPicklistContexts
    {
        [EnumMember]
        Listener,
        
        [EnumMember]
        Processor,

        [EnumMember]
        ListenerProperties,

        [EnumMember]
        ProcessorProperties
    }
}
