/*
 * Wraps trace models in read-only MVVM Light view models for display. TraceVM reads each TraceM
 * field live from the model and adds derived display values. Its lookups are copied once, at
 * construction, into TraceLookupVM wrappers, and no property raises change notifications.
 */
using BRIVOVEX.Core.Trace.Models;
using BRIVOVEX.Core.Utility;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace BRIVOVEX.Core.Trace.ViewModels
{
   public class TraceLookupVM : GalaSoft.MvvmLight.ViewModelBase
   {
      private TraceLookupM _data;

      public TraceLookupVM(TraceLookupM data)
      {
         _data = data;
      }
      public long TraceLookupID
      {
         get { return _data.TraceLookupID; }
      }
      public long TraceID
      {
         get { return _data.TraceID; }
      }
      public string LookupKey
      {
         get { return _data.LookupKey; }
      }
      public string LookupValue
      {
         get { return _data.LookupValue; }
      }
   }
   public class TraceVM : GalaSoft.MvvmLight.ViewModelBase
   {
      private TraceM _data;
      private ObservableCollection<TraceLookupVM> _lookups = new ObservableCollection<TraceLookupVM>();

      public TraceVM(TraceM data)
      {
         _data = data;

         // Takes a snapshot only: lookups added to the model later do not appear, and a null
         // lookup list throws here.
         foreach (TraceLookupM lu in data.TraceLookups)
         {
            TraceLookupVM tlvm = new TraceLookupVM(lu);
            _lookups.Add(tlvm);
         }
      }

      public ObservableCollection<TraceLookupVM> TraceLookups
      {
         get { return _lookups; }
      }

      /// <summary>
      /// Collapsed when there are no lookups, so an empty lookup section takes no layout space.
      /// </summary>
      public Visibility TraceLookupsVisibility
      {
         get { return TraceLookups.Count > 0 ? Visibility.Visible : Visibility.Collapsed; }
      }
      public long TraceID
      {
         get { return _data.TraceID; }
      }

      public string TraceTypeKey
      {
         get { return _data.TraceTypeKey; }
      }

      public string ModuleKey
      {
         get { return _data.ModuleKey; }
      }

      public string Title
      {
         get { return _data.Title; }
      }

      public string Description
      {
         get { return _data.Description; }
      }

      public DateTime LoggedOn
      {
         get { return _data.LoggedOn; }
      }

      public DateTime CreatedOn
      {
         get { return _data.CreatedOn; }
      }

      public string CreatedBy
      {
         get { return _data.CreatedBy; }
      }

      public long ProfileID
      {
         get { return _data.ProfileID; }
      }
      public string Company
      {
         // Looked up through the cache on every read, taking the name of the first profile row for
         // ProfileID; nothing is stored.
         get { return Cache.GetProfileInfo(ProfileID, false).Profile[0].Name; }
      }
      public string DeploymentVersion
      {
         get { return _data.DeploymentVersion; }
      }

      public bool IsServer
      {
         get { return _data.IsServer; }
      }
      public string Source
      {
         // Rows written by the client recorder have IsServer false, so they show as Client.
         get { return IsServer ? "Server" : "Client"; }
      }
      public byte[] Data
      {
         get { return _data.Data; }
      }
      public Visibility DataVisibility
      {
         // Collapsed when no payload was recorded.
         get { return Data == null ? Visibility.Collapsed : Visibility.Visible; }
      }
   }
}
