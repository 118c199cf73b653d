/*
 * Three-way choice for a window size change: none, grow or shrink.
 */
namespace BRIVOVEX.Core.Viewer
{
    public enum WindowValidationAdjustment
    {
        None,
        Grow,
        Shrink
    }
}
