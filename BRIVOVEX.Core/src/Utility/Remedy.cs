/*
 * Declares the Remedy enum, whose two values are Truncate and Clear.
 */
namespace BRIVOVEX.Core.Utility
{
    public enum Remedy
    {
        Truncate,
        Clear
    }
}
