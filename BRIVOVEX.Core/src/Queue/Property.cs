using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue
{
    /// <summary>
    /// A property that a queue listener or processor plug-in takes (QueueDefinition.PropertyDefinitions,
    /// IListener/IProcessor.Begin): its name and whether the editor's "Add Required" must add it.
    /// </summary>
    [DataContract]
    public class Property
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsRequired { get; set; }
    }
}
