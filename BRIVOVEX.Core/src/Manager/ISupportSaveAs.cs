/*
 * Marks a type that offers a parameterless SaveAs action.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportSaveAs
    {
        void SaveAs();
    }
}
