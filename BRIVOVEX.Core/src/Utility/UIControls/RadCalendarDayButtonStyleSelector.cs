/*
 * Style selector for Telerik calendar buttons that applies TodayStyle to date buttons and leaves
 * every other item to the base StyleSelector.
 */
using Telerik.Windows.Controls.Calendar;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Utility.UIControls
{
    public class RadCalendarDayButtonStyleSelector : StyleSelector
    {
        public Style TodayStyle { get; set; }
        public override Style SelectStyle(object item, DependencyObject container)
        {
            CalendarButtonContent context = item as CalendarButtonContent;

            if (context != null)
            {
                // The choice rests on ButtonType alone, so every date cell gets TodayStyle. Other
                // button types, and items that are not CalendarButtonContent, get the base result.
                if (context.ButtonType == CalendarButtonType.Date)
                {
                    return TodayStyle;
                }
            }

            return base.SelectStyle(item, container);
        }
    }
}
