/*
 * Data contract holding one default property value together with the profile it came from, that
 * profile's name and type, and a depth.
 */
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Prop
{
    [DataContract]
    public class DefaultProperty
    {
        /// <summary>
        /// Sets all six members in one call; this constructor is not run when
        /// DataContractSerializer rebuilds the object.
        /// </summary>
        public DefaultProperty(long ProfileID, string ProfileName, string ProfileType, int Depth, string PropertyName, string PropertyValue)
        {
            this.ProfileID = ProfileID;
            this.ProfileName = ProfileName;
            this.ProfileType = ProfileType;
            this.Depth = Depth;
            this.PropertyName = PropertyName;
            this.PropertyValue = PropertyValue;
        }
        [DataMember] 
        public long ProfileID { get; set; }
        [DataMember] 
        public string ProfileName { get; set; }
        [DataMember] 
        public string ProfileType { get; set; }
        [DataMember] 
        public int Depth { get; set; }
        [DataMember] 
        public string PropertyName { get; set; }
        [DataMember] 
        public string PropertyValue { get; set; }
    }
}
