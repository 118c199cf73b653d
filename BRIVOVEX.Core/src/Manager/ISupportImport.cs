/*
 * Marks a type that offers a parameterless ImportData action.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportImport
    {
        void ImportData();
    }
}
