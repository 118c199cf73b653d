/*
 * Holds one build's id, keep-forever flag, drop path, finish time, requester and quality label as
 * settable properties. They are filled either through the full constructor or left at placeholder
 * values by the parameterless one.
 */
namespace BRIVOVEX.Core.Deployment.Admin {
    using System;

    /// <summary>
    /// BuildInfo
    /// </summary>
    public class BuildInfo {
                
        public BuildInfo() {
            // Without arguments every property gets a placeholder: -1 for the id, empty strings
            // for text and 1 January 1753 for the date, so no string property starts as null.
            BuildId = -1;
            RetainIndefinitely = false;
            BuildPath = "";
            BuildDate = new DateTime(1753, 1, 1);
            BuiltBy = "";
            BuildQuality = "";
        }
        
        /// <summary>
        /// Parameter names differ from the properties they fill: KeepForever sets
        /// RetainIndefinitely, DropLocation sets BuildPath, FinishTime sets BuildDate, RequestedFor
        /// sets BuiltBy and Quality sets BuildQuality.
        /// </summary>
        public BuildInfo(int ID, bool KeepForever, string DropLocation, DateTime FinishTime, string RequestedFor, string Quality) {
            BuildId = ID;
            RetainIndefinitely = KeepForever;
            BuildPath = DropLocation;
            BuildDate = FinishTime;
            BuiltBy = RequestedFor;
            BuildQuality = Quality;
        }
        
        public int BuildId { get; set; }
        
        public bool RetainIndefinitely { get; set; }
        
        public string BuildPath { get; set; }
        
        public DateTime BuildDate { get; set; }
        
        public string BuiltBy { get; set; }
        
        public string BuildQuality { get; set; }
    }
}
