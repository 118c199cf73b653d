/*
 * Data contract carrying a validation message's text, tooltip and icon key as serialized public
 * fields.
 */
using System.Runtime.Serialization;

namespace BRIVOVEX.Core.MVPVM.Models
{
    [DataContract]
    public class ValidationM
    {
        [DataMember]
        public string Text;

        [DataMember]
        public string Tooltip;

        [DataMember]
        public string IconKey;
    }
}
