/*
 * Describes the queue listeners and processors the server offers, and keeps them for the session.
 * GetAllQueueDefs fetches the definitions over WCF once, stores them under one cache key and
 * answers later calls from the cache. The service-file lookup and both view models read through
 * it. The view models filter the list by QueuePartType into bindable collections, and stay empty
 * in the designer or when there is no session token.
 */
using System.Linq;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using BRIVOVEX.Core.Portal;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;


namespace BRIVOVEX.Core.Queue.Admin
{
    [DataContract]
    public class QueueDefinition
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string ClassName { get; set; }
        [DataMember]
        public string WCFServiceFile { get; set; }
        [DataMember]
        public Property[] PropertyDefinitions { get; set; }


        /// <summary>
        /// This is a field, not a property, but DataMember still serializes it; the view models
        /// compare it with "Listener" and "Processor".
        /// </summary>
        [DataMember]
        public string QueuePartType;

        // if this is for a listener, then this should be populated
        [DataMember]
        public string PluginHeader { get; set; }
        [DataMember]
        public string PluginTypeName { get; set; }
        [DataMember]
        public string MVPVMPluginTypeName { get; set; }


        public override string ToString()
        {
            return Name;
        }

        public static QueueDefinition GetQueueDefByServiceFile(string serviceFile)
        {
            QueueDefinition[] queueDefs = GetAllQueueDefs();
            // Upper-cases both sides, so "queue.svc" matches "QUEUE.SVC"; returns null when no
            // definition matches.
            return queueDefs.Where(x => x.WCFServiceFile.ToUpper() == serviceFile.ToUpper()).FirstOrDefault();
        }

        // retrieve the queue definitions from the cache, or from the server when not cached yet
        public static QueueDefinition[] GetAllQueueDefs()
        {
            QueueDefinition[] queueDefs;

            var defs = Cache.GetObject("QueueDefinitions");
            // On a cache miss the definitions are fetched and stored, so later calls skip the
            // service round trip.
            if (defs == null)
            {
                IQueueAdmin proxy = WCF.Create<IQueueAdmin>();
                queueDefs = proxy.GetAvailableListenersAndProcessors(Cache.SessionToken);
                Cache.SetObject("QueueDefinitions", queueDefs);
            }
            else
            {
                queueDefs = (QueueDefinition[])Cache.GetObject("QueueDefinitions");
            }
            return queueDefs;
        }


    }

    public class QueueDefinitionListenersViewModel : ObservableCollection<QueueDefinition>
    {
        public QueueDefinitionListenersViewModel()
        {
            // Returns before any server call, leaving the collection empty, in the designer or
            // when no session token is set.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime || Cache.SessionToken == "")
                return;

            QueueDefinition[] queueDefs = QueueDefinition.GetAllQueueDefs();

            // Keeps only definitions whose part type is exactly "Listener"; the match is
            // case-sensitive.
            foreach (QueueDefinition queueDef in queueDefs.Where(x => x.QueuePartType == "Listener"))
                this.Add(queueDef);
        }
    }

    public class QueueDefinitionProcessorsViewModel : ObservableCollection<QueueDefinition>
    {
        public QueueDefinitionProcessorsViewModel()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime || Cache.SessionToken == "")
                return;

            QueueDefinition[] queueDefs = QueueDefinition.GetAllQueueDefs();

            // Same filter as the listener view model, but for "Processor".
            foreach (QueueDefinition queueDef in queueDefs.Where(x => x.QueuePartType == "Processor"))
                this.Add(queueDef);
        }
    }
}
