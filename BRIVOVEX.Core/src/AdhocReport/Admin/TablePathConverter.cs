/*
 * Converts a logical table name one way, to the first RelatedTables path ending in "/" plus that
 * name. ConvertBack always returns null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace BRIVOVEX.Core.AdhocReport.Admin
{
    [ValueConversion(typeof(String), typeof(String))]
    public class TablePathConverter : IValueConverter
    {
        public String[] RelatedTables { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) { return ""; }

            string logicalTableName = System.Convert.ToString(value);
            // RelatedTables must be set before a non-null value arrives, because it is not
            // null-checked here. For example, "Order" matches "Customer/Order". A name with no
            // match gives null, while a null value gives an empty string.
            return RelatedTables.Where(x => x.EndsWith("/"+logicalTableName)).FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
