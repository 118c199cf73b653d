using System;
using System.Globalization;
using System.Windows.Data;
using BRIVOVEX.Core.User;

namespace BRIVOVEX.Core.Utility.Converters
{
    /// <summary>
    /// Font weight of a user row from (IsEnabled, FailedLoginCount): bold once the failed logins
    /// reach the lockout count, as UserHelper decides.
    /// </summary>
    public class UserFailedLoginForegroundBold : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return UserHelper.UserFailedLoginExceededForegroundBold(System.Convert.ToBoolean(values[0]), System.Convert.ToInt32(values[1]));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
