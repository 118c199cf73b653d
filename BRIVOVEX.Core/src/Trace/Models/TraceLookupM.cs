/*
 * Holds one key/value pair attached to a trace. Trace.CreateTable turns its Column fields into the
 * local TraceLookup table, with TraceLookupID as the identity primary key, and TraceID links the
 * pair to its parent TraceM.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BRIVOVEX.Core.Trace.Models
{
   [Serializable]
   [DataContract(IsReference = true)]
   public class TraceLookupM
   {
      [DataMember]
      [Column]
      [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
      public long TraceLookupID;

      [DataMember]
      [Column]
      public long TraceID;

      [DataMember]
      [Column]
      [StringLength(250)]
      public string LookupKey;

      [DataMember]
      [Column]
      public string LookupValue;


      [DataMember]
      public TraceM Trace;
   }
}
