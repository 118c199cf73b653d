/*
 * Lets a view model be closed, with a cancel flag and a bool result.
 */
namespace BRIVOVEX.Core.MVPVM
{
    public interface ISupportClose
    {
        bool Close(bool cancel);
    }
}
