using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Queue
{
    /// <summary>
    /// The fault detail of IProcessor's operations; no caller reads its content.
    /// </summary>
    [DataContract]
    public class ProcessorFault
    {
    }
}
