/*
 * Sets focus from a dsdValidation reference row and refreshes the validation focus.
 */
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Part;

namespace BRIVOVEX.Core.Part
{
    public interface ISupportValidationFocus
    {
        void SetFocusToValidation(dsdValidation.ValidationRefRow valRefRow);
        void RefreshValidationFocus();
    }
}
