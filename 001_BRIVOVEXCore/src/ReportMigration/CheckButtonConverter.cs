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

             // Counts are taken over the view's whole Table, not only the rows the view exposes
             // for this report.
             dsdReportSelection.AdhocReportTemplateDataTable tableItem = (dsdReportSelection.AdhocReportTemplateDataTable)viewItem.Table;


             // True when no template is unticked, including when the table is empty. Only this
             // case yields "Uncheck All".
             bool countZero = ((System.Data.TypedTableBase<dsdReportSelection.AdhocReportTemplateRow>)tableItem).Where(x => x.IsDefault == false).Count() == 0 ? true : false;
             bool nonZero = ((System.Data.TypedTableBase<dsdReportSelection.AdhocReportTemplateRow>)tableItem).Where(x => x.IsDefault == true).Count() == 0 ? true : false;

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
