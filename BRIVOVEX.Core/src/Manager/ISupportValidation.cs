/*
 * Marks a type that validates its data through ValidateData.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportValidation
    {
        void ValidateData();
    }
}
