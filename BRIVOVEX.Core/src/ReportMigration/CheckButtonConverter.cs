using System;
using System.Linq;
using System.Windows.Data;
namespace BRIVOVEX.Core.ReportMigration
{
    /// <summary>
    /// Produces the caption of each report's toggle button from the IsDefault flags.
    /// </summary>
    public class CheckButtonConverter : IValueConverter
    {
         public object Convert(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
         {
             System.Data.DataView viewItem = (System.Data.DataView)value;

             // Counts are taken over the rows the view exposes, the templates of this report.
             var tableItem = viewItem.Cast<System.Data.DataRowView>().Select(x => (dsdReportSelection.AdhocReportTemplateRow)x.Row);


             // True when no template is unticked, including when the report has none. Only this
             // case yields "Uncheck All".
             bool countZero = tableItem.Where(x => x.IsDefault == false).Count() == 0 ? true : false;
             bool nonZero = tableItem.Where(x => x.IsDefault == true).Count() == 0 ? true : false;

             if (countZero)
                 return "Uncheck All";
             else if (nonZero)
                 return "Check All";
             else
                 return "Check All";

             
             
         }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }

}
