/*
 * Kinds of validation message; EnumMember gives data-contract serialization the names Wrn, Err and
 * Info.
 */
namespace BRIVOVEX.Core.DataManager
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public enum ValidationType
    {
        [EnumMember(Value="Wrn")]
        Warning,
        [EnumMember(Value="Err")]
        Error,
        [EnumMember(Value="Info")]
        Information
    }
}
