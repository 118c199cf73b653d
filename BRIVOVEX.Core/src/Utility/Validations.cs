using System.Text.RegularExpressions;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Format checks of entered values.
    /// </summary>
    public static class Validations
    {
        /// <summary>
        /// US ZIP codes: 12345 or 12345-6789. Canadian postal codes: A1A 1A1 (the space optional,
        /// letters in either case). Codes of other countries are not checked here.
        /// </summary>
        public static bool Validate_ZIPcode_Format(string country, string zip)
        {
            if (country == "US")
                return Regex.IsMatch(zip, @"^\d{5}(-\d{4})?$");
            if (country == "CA")
                return Regex.IsMatch(zip, @"^[A-Za-z]\d[A-Za-z] ?\d[A-Za-z]\d$");
            return true;
        }
    }
}
