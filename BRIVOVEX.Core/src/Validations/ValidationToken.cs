using System.Runtime.Serialization;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// A value to put into a validation message; the callers pass none.
    /// </summary>
    [DataContract]
    public class ValidationToken
    {
    }
}
