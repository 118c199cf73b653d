/*
 * Turns an argument array into a case-insensitive map of named parameters. A token starting with
 * "-", "--" or "+" names a parameter. The next token without such a prefix becomes its value,
 * after one optional leading and one optional trailing quote are stripped. A parameter followed by
 * another parameter, or by the end of the array, gets an empty value. Only the first value seen
 * for a name is stored. The raw array is kept for ToString, and the parsed map is read through the
 * indexer, Params and GetListUnknown.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace BRIVOVEX.Core.Utility
{
    public class CLIParser
    {
        /// <summary>
        /// StringDictionary lowercases keys internally, so lookups ignore case and enumerated keys
        /// come back in lowercase.
        /// </summary>
        private StringDictionary Parameters;
        private string[] _args;

        public override string ToString()
        {
            // Joins the original tokens rather than the parsed values, so prefixes and quotes
            // appear exactly as they were given.
            return string.Join(" ", this._args);
        }

        /// <summary>
        /// Returns the parsed names that are not in KnownParams, separated by commas, or "" when
        /// every name is known. Keys enumerate in lowercase and Array.IndexOf is case-sensitive, so
        /// entries in KnownParams must be lowercase to match.
        /// </summary>
        public string GetListUnknown(string[] KnownParams)
        {
            string r = "";

            foreach (string key in this.Parameters.Keys)
            {
                if (System.Array.IndexOf(KnownParams, key) < 0)
                    r += key + ", ";
            }
            return r.TrimEnd(',', ' ');
        }

        public CLIParser(string[] Args)
        {
            this._args = Args;
            this.Parameters = new StringDictionary();
            Regex Spliter = new Regex(@"^\+|^-{1,2}",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);

            Regex Remover = new Regex(@"^['""]?(.*?)['""]?$",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Name of a parameter still waiting for its value; null when none is pending.
            string Parameter = null;
            string[] Parts;

            // Example: -token abc --x +y 'v' gives TOKEN=abc, X="" and Y=v.
            foreach (string Txt in Args)
            {
                // The pattern is anchored at the start, so "--token" splits into "" and "token",
                // while "abc" is not split and yields a single part.
                Parts = Spliter.Split(Txt, 3);
                switch (Parts.Length)
                {
                    // Found a value (for the last parameter found (space separator))
                    case 1:
                        // A value token that arrives with no pending parameter is dropped.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                // Strips one optional quote at each end independently, so 'abc'
                                // and "abc both become abc.
                                Parts[0] =
                                    Remover.Replace(Parts[0], "$1");

                                Parameters.Add(Parameter, Parts[0]);
                            }
                            // Cleared even when the name was a duplicate, so the value of a
                            // repeated parameter is consumed and discarded rather than carried to
                            // the next token.
                            Parameter = null;
                        }
                        // else Error: no parameter waiting for a value
                        //    (skipped)
                        break;

                    // Found just a parameter
                    case 2:
                        // The last parameter is still waiting.
                        // With no value, set it to empty.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "");
                        }
                        Parameter = Parts[1].ToUpper();
                        break;

                    // Parameter with value
                    case 3:
                        // The last parameter is still waiting.
                        // With no value, set it to empty.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "");
                        }

                        Parameter = Parts[1].ToUpper();

                        // Remove possible enclosing characters (",')
                        if (!Parameters.ContainsKey(Parameter))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            Parameters.Add(Parameter, Parts[2]);
                        }

                        Parameter = null;
                        break;
                }
            }
            // In case a parameter is still waiting
            if (Parameter != null)
            {
                if (!Parameters.ContainsKey(Parameter))
                    Parameters.Add(Parameter, "");
            }
        }

        public string this[string Param]
        {
            get
            {
                // Returns null for a name that was never parsed; a null Param throws on ToUpper.
                return this.Parameters[Param.ToUpper()];
            }
        }

        public StringDictionary Params
        {
            get
            {
                return this.Parameters;
            }
        }
    }
}
