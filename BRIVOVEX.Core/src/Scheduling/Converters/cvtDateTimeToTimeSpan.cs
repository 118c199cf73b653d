/*
 * Converts between a DateTime and its time of day as a TimeSpan for WPF bindings, returning false
 * for null or wrongly typed input in both directions.
 */
using System;
using System.Windows.Data;

namespace BRIVOVEX.Core.Scheduling.Converters
{
    [ValueConversion(typeof(DateTime), typeof(TimeSpan))]
    public class cvtDateTimeToTimeSpan : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return false;
            else if (!(value is DateTime))
            {
                return false;
            }
            else
            {
                var dt = (DateTime)value;
                // Drops the date and any fraction of a second, so 3:45:10.5 PM on any day becomes
                // 15:45:10.
                var t = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
                return t;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return false;
            else if (!(value is TimeSpan))
            {
                return false;
            }
            else
            {
                var t = (TimeSpan)value;
                // Anchors the time on the same 1900-01-01 placeholder date that the processors'
                // GetTimeFromDateTime uses. Only the Hours component is read, so a span of one day
                // and two hours gives 02:00.
                var d = new DateTime(1900, 1, 1, t.Hours, t.Minutes, t.Seconds);
                return d;
            }
        }
    }
}
