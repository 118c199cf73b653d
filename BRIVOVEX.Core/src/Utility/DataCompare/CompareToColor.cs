/*
 * Picks a row background brush from two strings: an original value and a proposed value. A first
 * value of "-----", which DataCompareDialog writes for added rows, gives green. Values that differ
 * give red. Equal values give a fully transparent brush. The shades depend on whether the
 * application resource "SelectedSkin" equals "Expression_Dark".
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace BRIVOVEX.Core.Utility.DataCompare
{
    internal class CompareToColor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Unset or missing inputs give an alpha-0 brush, so the row shows no highlight.
            if (values == null || values.Length != 2 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                return new SolidColorBrush(Color.FromArgb(0, 110, 10, 10));
            else
            {
                string value0 = (string)values[0];
                string value1 = (string)values[1];

                string skin = (string)Application.Current.TryFindResource("SelectedSkin");
                if (skin != null && skin == "Expression_Dark")
                {
                    // This check must come before the inequality test. An added row's "-----"
                    // usually differs from its proposed value and would otherwise be painted as
                    // changed.
                    if (value0 == "-----")
                    {
                        return (new SolidColorBrush(Color.FromRgb(90, 117, 90)));
                    }
                    else if (value0 != value1)
                    {
                        return (new SolidColorBrush(Color.FromRgb(110, 10, 10)));
                    }
                    else
                    {
                        return (new SolidColorBrush(Color.FromArgb(0, 110, 10, 10)));
                    }
                }
                else
                {
                    // Skins other than "Expression_Dark", or no skin resource at all, use these
                    // lighter named colors.
                    if (value0 == "-----")
                    {
                        return (new SolidColorBrush(Colors.DarkSeaGreen));
                    }
                    else if (value0 != value1)
                    {
                        return (new SolidColorBrush(Colors.LightCoral));
                    }
                    else
                    {
                        return (new SolidColorBrush(Color.FromArgb(0, 110, 10, 10)));
                    }
                }
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
