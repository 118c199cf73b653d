/*
 * Describes one recorded trace event, as stored in the local Trace table and as sent to the
 * server. Fields marked Column become table columns through Trace.CreateTable, while TraceTypes
 * and TraceLookups are unmapped navigation data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace BRIVOVEX.Core.Trace.Models
{
   [Serializable]
   [DataContract(IsReference = true)]
   public class TraceM
   {
      [DataMember]
      [Column]
      [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
      public long TraceID;

      [DataMember]
      [Column]
      [StringLength(150)]
      public string TraceTypeKey;

      [DataMember]
      [Column]
      [StringLength(150)]
      public string ModuleKey;

      [DataMember]
      [Column]
      [StringLength(250)]
      public string Title;

      [DataMember]
      [Column]
      public string Description;

      [DataMember]
      [Column]
      public DateTime LoggedOn;

      [DataMember]
      [Column]
      public DateTime CreatedOn;

      [DataMember]
      [Column]
      [StringLength(150)]
      public string CreatedBy;

      [DataMember]
      [Column]
      public long ProfileID;

      [DataMember]
      [Column]
      [StringLength(20)]
      public string DeploymentVersion;

      /// <summary>
      /// False for rows recorded locally by Trace.Save; TraceVM shows this flag as Server or
      /// Client.
      /// </summary>
      [DataMember]
      [Column]
      public bool IsServer;

      /// <summary>
      /// Optional payload stored as VARBINARY(MAX); it is null when the event carries no data.
      /// </summary>
      [DataMember]
      [Column]
      public byte[] Data;

      [DataMember]
      public TraceTypeM TraceTypes;

      /// <summary>
      /// Starts as an empty list for instances built with new.
      /// </summary>
      [DataMember]
      public List<TraceLookupM> TraceLookups = new List<TraceLookupM>();
   }
}
