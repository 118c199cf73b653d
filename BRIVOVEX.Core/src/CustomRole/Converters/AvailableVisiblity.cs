namespace BRIVOVEX.Core.CustomRole.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Handles the Available (not selected) System Roles and determines if the Permission Area should be 
    /// Visible or Collapsed.
    /// </summary>
    internal class AvailableVisiblity : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the item and values[1] its Selected flag. Only selected system roles are
        /// collapsed; module headers always stay visible in the available panel.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is ppCustomRole.SystemRole && (bool)values[1] == true)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
