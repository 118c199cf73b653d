using System;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// The stack trace of an exception as text, with file names and line numbers when asked for.
    /// </summary>
    public static class StackTraceHelper
    {
        public static string GetStackTrace(Exception ex, bool needFileInfo = false)
        {
            return new System.Diagnostics.StackTrace(ex, needFileInfo).ToString();
        }
    }
}
