/*
 * Pairs a filter string with a dictionary of named string parameters.
 */
using System;
using System.Collections.Generic;

namespace BRIVOVEX.Core.Utility
{
    public struct SQLDATA
    {
        public string Filters;
        public Dictionary<String, String> Parameters;
    }
}
