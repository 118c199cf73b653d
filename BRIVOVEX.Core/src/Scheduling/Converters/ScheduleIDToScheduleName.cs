/*
 * Turns a bound schedule ID into that schedule's name by loading the schedule through a service
 * proxy on each conversion; it is one-way, because ConvertBack returns null.
 */
using System;
using System.Windows.Data;

namespace BRIVOVEX.Core.Scheduling.Converters
{
    [ValueConversion(typeof(long), typeof(string))]
    public class ScheduleIDToScheduleName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return "[No Schedule]";
            else if (!(value is long))
            {
                // A value that is not a long gives the boolean false, not text.
                return false;
            }

            string scheduleName = "";
            IScheduleManagement proxyManager = Utility.WCF.Create<IScheduleManagement>();
            try
            {
                ScheduleData d = proxyManager.LoadSchedule(Utility.Cache.SessionToken, true, (long)value);
                if (d.Data == null) { return ""; }
                // Reads the first schedule row. An empty table throws here, and the catch turns
                // that, like any load failure, into an empty name.
                scheduleName = d.Data.NFY_Schedule[0].ScheduleName;
            }
            catch
            {
                return "";
            }
            return scheduleName;
            
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
