using System.Linq;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Part
{
    // This struct allows storage of the reference to the Part (IPart) as well as the associated
    //  UserControl which is used the visuals. Because casting back and forth from IPart to
    //  UserControl has been problematic, this struct allows for a slightly faster and safer
    //  alternative - why keep casting back and forth if you have it already?
    public struct PARTSTACKITEM
    {
        public PARTSTACKITEM(IPart Part)
        {
            this.Part = Part;
        }

        public IPart Part;
        public UserControl PartUC
        {
            // Throws InvalidCastException if Part is not a UserControl; returns null when Part is
            // null.
            get { return (UserControl)Part; }
        }
    }
}
