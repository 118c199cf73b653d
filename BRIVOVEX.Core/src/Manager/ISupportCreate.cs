/*
 * Marks a type that offers a parameterless Create action.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportCreate
    {
        void Create();
    }
}
