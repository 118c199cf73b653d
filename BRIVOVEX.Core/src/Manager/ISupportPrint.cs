using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Manager
{
    /// <summary>
    /// Print takes print names directly; GetPrintInfo supplies them to a shared toolbar.
    /// </summary>
    public interface ISupportPrint
    {
        void Print(params PRINTINFO[] PrintNames);      /* Used to Print Directly */
        PRINTINFO[] GetPrintInfo();     /* Used to Print From base (Like the Toolbar) */
    }
}
