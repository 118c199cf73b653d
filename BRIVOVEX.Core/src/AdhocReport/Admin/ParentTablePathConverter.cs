/*
 * Maps between a parent table name and a full '/'-separated relation path taken from
 * RelatedTables, with SelectedTable as the last segment. The owner sets both properties before
 * binding converts.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
    [ValueConversion(typeof(String), typeof(String))]
    public class ParentTablePathConverter : IValueConverter
    {
        public String[] RelatedTables { get; set; }
        public string SelectedTable { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || RelatedTables == null) { return null; }

            string parentTable = System.Convert.ToString(value);

            // Takes the first path that ends in "parent/selected". For example, parent "Order"
            // with selected "Line" matches "Customer/Order/Line". If no path matches, the result
            // is null.
            var toReturn = RelatedTables
                .Where(x => x.EndsWith(parentTable+"/"+SelectedTable))
                .FirstOrDefault();

            return toReturn;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || RelatedTables == null) { return null; }

            string selectedPath = System.Convert.ToString(value);
            var splitChar = new char[]{'/'};
            var pathParts = selectedPath.Split(splitChar);

            if(pathParts.Length <= 1) { return ""; }

            // Returns the segment before the last one, so "Customer/Order/Line" gives "Order". A
            // path with no '/' gives an empty string.
            return pathParts[pathParts.Length - 2];
        }
    }
}
