/*
 * Saves with a flag to ignore warnings, and exposes a settable ReadOnly state and a HasChanges
 * check.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportSave
    {
        bool Save(bool IgnoreWarnings);
        bool ReadOnly { get;     set;     }
        bool HasChanges();
    }
}
