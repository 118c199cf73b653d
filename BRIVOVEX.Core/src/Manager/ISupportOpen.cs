/*
 * Opens with a read-only flag plus a variable list of untyped arguments.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportOpen
    {
        void Open(bool OpenForReadOnly, params object[] Args);
    }
}
