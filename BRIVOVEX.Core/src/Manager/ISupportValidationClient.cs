/*
 * Marks a type that offers ValidateDataClient, separate from ISupportValidation.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportValidationClient
    {
        void ValidateDataClient();
    }
}
