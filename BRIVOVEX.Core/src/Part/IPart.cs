/*
 * Declares a part with a title and a PartTitleChanged event, its owning ManagerBase, a new-row
 * flag, and close and cancel actions.
 */
using System;
using BRIVOVEX.Core.Manager;
namespace BRIVOVEX.Core.Part
{
    public interface IPart
    {
        event EventHandler PartTitleChanged;
        string PartTitle { get; set; }
        ManagerBase Manager { get; set; }
        bool IsNewRow { get; set;}
        bool ClosePart();
        void CancelPart();
    }
}
