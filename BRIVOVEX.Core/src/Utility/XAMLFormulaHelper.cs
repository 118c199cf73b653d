/*
 * Evaluates a comparison named by a parameter string against a bound value and returns a Boolean,
 * so a XAML converter can use one text parameter for a condition. The parameter is split into a
 * comparison name and comma-separated arguments, and the value is converted to bool, string or
 * double for that comparison.
 */
using System;
using System.Linq;
using System.Windows;

namespace BRIVOVEX.Core.Utility {
    public static class XAMLFormulaHelper {

        /// <summary>
        /// An unset or null value gives false, and so does a comparison name that matches no case.
        /// </summary>
        public static Boolean Solve(object value, object parameter) {

            string[] args;
            string func = ComparisonType(parameter, out args);
            bool result = false;


            if (value == DependencyProperty.UnsetValue || value == null) return result;

            switch (func) {
                case "booltrue":
                    Boolean b1 = Convert.ToBoolean(value);
                    result = b1 == true;
                    break;

                case "boolfalse":
                    Boolean b2 = Convert.ToBoolean(value);
                    result = b2 == false;
                    break;

                case "textempty":
                    string s1 = Convert.ToString(value);
                    result = s1 == "";
                    break;

                case "textnotempty":
                    string s2 = Convert.ToString(value);
                    result = s2 != "";
                    break;

                case "text=":
                    string s3 = Convert.ToString(value);
                    // true when the value equals any one argument.
                    foreach (var arg in args) result |= s3 == arg;
                    break;

                case "text!=":
                    string s4 = Convert.ToString(value);
                    // true only when the value differs from every argument.
                    result = args.Count() > 0;
                    foreach (var arg in args) result &= s4 != arg;
                    break;

                // Despite the name, this is a strict greater-than against the first argument.
                case "greater=":
                    Double d1 = Convert.ToDouble(value);
                    Double d2 = Convert.ToDouble(args[0]);
                    result = d1 > d2;
                    break;

                case "lesser=":
                    Double d3 = Convert.ToDouble(value);
                    Double d4 = Convert.ToDouble(args[0]);
                    result = d3 < d4;
                    break;

                // Inclusive range: "range=1,10" accepts 1 through 10.
                case "range=":
                    Double d5 = Convert.ToDouble(value);
                    Double d6 = Convert.ToDouble(args[0]);
                    Double d7 = Convert.ToDouble(args[1]);

                    result = d5 >= d6 && d5 <= d7;
                    break;

                // true outside the inclusive range, so the boundary values 1 and 10 give false.
                case "range!=":
                    Double d10 = Convert.ToDouble(value);
                    Double d11 = Convert.ToDouble(args[0]);
                    Double d12 = Convert.ToDouble(args[1]);

                    result = d10 < d11 || d10 > d12;
                    break;
            }


            return result;
        }

        /// <summary>
        /// "Range= 1,10" is trimmed and split on '=' into "Range" and " 1,10", giving "range=" with
        /// args " 1" and "10". A parameter with no '=' keeps args null. A parameter with two '='
        /// signs stays whole and matches no case.
        /// </summary>
        private static string ComparisonType(object value, out string[] args) {
            string comparitor = Convert.ToString(value).Trim();
            args = null;
            string[] split = comparitor.Split(new char[] { '=' });
            if (split.Length == 2) {
                comparitor = split[0] + "=";
                args = split[1].Split(new char[] { ',' });
            }
            return comparitor.ToLower();
        }

    }

}
