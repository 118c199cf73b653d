using System.Data;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Row helpers for plain data tables.
    /// </summary>
    public static class Data
    {
        /// <summary>The 0-based position of row in its table; -1 when it is not in one.</summary>
        public static int GetRowIndex(DataRow row)
        {
            return row.Table.Rows.IndexOf(row);
        }
    }
}
