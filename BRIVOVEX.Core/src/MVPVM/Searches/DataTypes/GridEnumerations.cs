/*
 * Holds the search grid's enumerations and helpers that map enum members to and from the display
 * text in their StringValue attribute. GetStringValue reads a member's attribute by reflection and
 * caches it in a static hashtable keyed by the enum value. Parse goes the other way, scanning an
 * enum type's public fields for the first whose attribute text matches.
 */
using System;
using System.Collections;
using System.Reflection;
using BRIVOVEX.Core.MVPVM.Searches.Utilities;

namespace BRIVOVEX.Core.MVPVM.Searches.DataTypes
{
    public class GridEnumerations
    {
        /// <summary>
        /// Values are explicit and skip 4, so casting 4 to this type gives a value with no named
        /// member and no display text.
        /// </summary>
        public enum OperatorType
        {
            [StringValue("= Equal To")]
            Equals = 1,
            [StringValue("> Greater Than")]
            GreaterThan = 2,
            [StringValue(">= Greater Than Or Equal")]
            GreatThanOrEqual = 3,
            [StringValue("< Less Than")]
            LessThan = 5,
            [StringValue("<= Less Than Or Equal")]
            LessThanOrEqual = 6,
            [StringValue("Between")]
            Between = 7,
            [StringValue("Contains")]
            Contains = 8,
            [StringValue("Starts With")]
            StartsWith = 9,
            [StringValue("Ends With")]
            EndsWith = 10,
            [StringValue("!= Not Equal To")]
            NotEqual = 11,
        }

        public enum OptionType
        {
            TopCount = 1,
            OutputType = 2,
            UserReportDefinition = 3,
            AutoRefresh = 4,
            GroupByBox = 5,
            SortColumns = 6,
            GroupColumns = 7,
            AutoExpandGroups = 8,
            FlattenData = 9,
            WatchListOnly = 11,
            DataPager = 12,
            DeferredScrolling = 13
        }

        public enum TabType
        {
            Home,
            Grid
        }

        public enum WindowEditType
        {
            Create = 0,
            Copy = 1,
            Edit = 2,
            Delete = 3
        }

        /// <summary>
        /// Shared cache from boxed enum value to its attribute; an entry is added the first time
        /// each attributed member is looked up.
        /// </summary>
        private static Hashtable _stringValues = new Hashtable();

        /// <summary>
        /// Will get the string value for a given enums value, this will
        /// only work if you assign the StringValue attribute to
        /// the items in your enum.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            // Get the type
            string output = null;
            Type type = value.GetType();

            //Check first in our cached results...

            //Look for our 'StringValueAttribute' 
            //in the field's custom attributes
            if (_stringValues.ContainsKey(value))
                output = (_stringValues[value] as StringValueAttribute).Value;
            else
            {
                // ToString gives the member name, e.g. LessThan for OperatorType.LessThan, which
                // is the field carrying the attribute; a value with no named member gives digits,
                // no field is found and the next line throws.
                System.Reflection.FieldInfo fi = type.GetField(value.ToString());
                StringValueAttribute[] attrs =
                   fi.GetCustomAttributes(typeof(StringValueAttribute),
                                           false) as StringValueAttribute[];
                // Only the first attribute is used; e.g. OperatorType.Between caches its attribute
                // and returns "Between".
                if (attrs.Length > 0)
                {
                    _stringValues.Add(value, attrs[0]);
                    output = attrs[0].Value;
                }
            }
            return output;
        }

        public static object Parse(Type type, string stringValue)
        {
            // Case-sensitive form of the overload below.
            return Parse(type, stringValue, false);
        }

        /// <summary>
        /// Returns the boxed member whose attribute text matches, or null; "Starts With" gives
        /// OperatorType.StartsWith, while "starts with" matches only when ignoreCase is true.
        /// </summary>
        public static object Parse(System.Type type, string stringValue, bool ignoreCase)
        {
            object output = null;
            string enumStringValue = null;
            if (!type.IsEnum)
                throw new ArgumentException(String.Format("Supplied type must be an Enum.  Type was {0}", type.ToString()));
            //Look for our string value associated with fields in this enum
            foreach (FieldInfo fi in type.GetFields())
            {
                //Check for our custom attribute
                StringValueAttribute[] attrs = fi.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];
                if (attrs.Length > 0)
                    enumStringValue = attrs[0].Value;

                //Check for equality then select actual enum value.
                if (string.Compare(enumStringValue, stringValue, ignoreCase) == 0)
                {
                    // The matched field's name is parsed back into the enum value, and the loop
                    // stops at the first match.
                    output = Enum.Parse(type, fi.Name);
                    break;
                }
            }
            return output;
        }
    }
}
