/*
 * Turns a DataView into a Visibility. It returns Visible when at least one row has the column
 * named by the converter parameter equal to 1, and Collapsed when none does. It returns null when
 * the value is not a DataView, the parameter is null or the column is missing.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Data;
using System.Linq;

namespace BRIVOVEX.Core.CustomRole
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class VisibleCountToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataView source = value as DataView;

            if (source == null || parameter == null) return null;

            String columnName = parameter.ToString();

            if (!source.ToTable().Columns.Contains(columnName)) return null;

            // ToTable copies the view's rows into a new table, and the filter is built from the
            // parameter: a parameter X gives the filter X = 1.
            int visibleCount = source.ToTable().Select(columnName + " = 1").Count();

            if (visibleCount > 0) return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
