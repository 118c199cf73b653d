using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// Validates presenter view models against the data annotations on their properties. One
    /// controller can serve several view models: each call is given the view model to check.
    /// </summary>
    public class ValidationController
    {
        /// <summary>
        /// The error messages of one property, or of the whole view model when propertyName is
        /// null or empty.
        /// </summary>
        public IEnumerable GetErrors(object viewModel, string propertyName)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            ValidationContext context = new ValidationContext(viewModel, null, null);

            if (string.IsNullOrEmpty(propertyName))
                Validator.TryValidateObject(viewModel, context, results, true);
            else
            {
                context.MemberName = propertyName;
                Validator.TryValidateProperty(viewModel.GetType().GetProperty(propertyName).GetValue(viewModel, null), context, results);
            }

            return results.Select(x => x.ErrorMessage).ToList();
        }

        public bool HasErrors(object viewModel)
        {
            return !Validator.TryValidateObject(viewModel, new ValidationContext(viewModel, null, null), null, true);
        }
    }
}
