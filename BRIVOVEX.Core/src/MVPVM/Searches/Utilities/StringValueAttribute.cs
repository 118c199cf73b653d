/*
 * Attribute that attaches a fixed display string to a field, read by GridEnumerations to map enum
 * members to and from text.
 */
using System;

namespace BRIVOVEX.Core.MVPVM.Searches.Utilities
{
    // Just a helper
    public class StringValueAttribute : System.Attribute
    {

        private string _value;

        public StringValueAttribute(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
