/*
 * Names the two directions of an expand or collapse animation, with explicit values 0 and 1.
 */
namespace BRIVOVEX.Core.Portal
{
    public enum AnimationDirection
    {
        Expanding = 0,
        Collapsing = 1
    }
}
