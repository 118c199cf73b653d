/*
 * Carries a service's svc path and streaming flag on an interface or class; WCF.GetServiceFile and
 * WCF.GetSupportsStreaming read the first instance they find.
 */
using System;

namespace BRIVOVEX.Core.Utility
{
    public class WCFAttribute : Attribute
    {
        public readonly string SVCLocation;
        public readonly bool SupportsStreaming;
        /// <summary>
        /// Default constructor for the WCFAttribute
        /// </summary>
        /// <param name="BaseSVCLocation">svc location</param>
        public WCFAttribute(string BaseSVCLocation)
        {
            SVCLocation = BaseSVCLocation;
        }
        /// <summary>
        /// The one-argument constructor leaves SupportsStreaming false.
        /// </summary>
        public WCFAttribute(string BaseSVCLocation, bool supportsStreaming)
        {
            SVCLocation = BaseSVCLocation;
            SupportsStreaming = supportsStreaming;
        }
    }
}
