/*
 * Returns a ViewerBase for the implementing type.
 */
using BRIVOVEX.Core.Viewer;

namespace BRIVOVEX.Core.Manager
{
    public interface ISupportViewer
    {
        ViewerBase GetViewer();
    }
}
