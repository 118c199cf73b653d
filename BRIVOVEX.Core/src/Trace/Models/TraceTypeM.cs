/*
 * Describes a trace type as returned by the server's LoadTypes. The client keys its enable map on
 * TraceTypeKey and reads IsEnabled, so events of a disabled type are dropped.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Trace.Models
{
  [Serializable]
  [DataContract(IsReference = true)]
  public class TraceTypeM
  {
    [DataMember]
    [Column]
    [StringLength(150)]
    public string TraceTypeKey;

    [DataMember]
    [Column]
    [StringLength(250)]
    public string Name;

    [DataMember]
    [Column]
    public string Description;

    [DataMember]
    [Column]
    public bool IsEnabled;

    [DataMember]
    [Column]
    public int ExpireDays;

    [DataMember]
    public TraceM Trace;
  }
}
