/*
 * Marks a type that deletes using a variable list of untyped arguments.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportDelete
    {
        void Delete(params object[] Args);
    }
}
