using System.Collections.Generic;

namespace BRIVOVEX.Core.Plugin.MultiPass
{
    /// <summary>
    /// A dashboard that the host program starts, activates with properties and closes.
    /// </summary>
    public interface IMPDashboard
    {
        void InitMPDashboard();
        void ActivateMPDashboard(Dictionary<string, string> properties);
        bool CloseMPDashboard();
    }
}
