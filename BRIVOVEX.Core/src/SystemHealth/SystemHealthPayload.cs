using System.Runtime.Serialization;

namespace BRIVOVEX.Core.SystemHealth
{
    /// <summary>
    /// A system health definition as ISystemHealth loads and saves it; no caller reads its content.
    /// </summary>
    [DataContract]
    public class SystemHealthPayload
    {
    }
}
