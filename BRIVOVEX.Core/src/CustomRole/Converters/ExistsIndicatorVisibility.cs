namespace BRIVOVEX.Core.CustomRole.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Evaluates the Exist Count object passed and determines if the Exist Count Indicator should be visible
    /// </summary>
    internal class ExistsIndicatorVisibility : IMultiValueConverter
    {
        /// <summary>
        /// Hidden rather than Collapsed keeps the space. Selected false with Count 2 shows the
        /// mark, and a selected permission never shows it.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)values[0] == true)
                return Visibility.Hidden;

            return (int)values[1] > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
