/*
 * A WPF dashboard control lists adhoc report templates fetched from a WCF service and lets the
 * user create, open, copy, delete and refresh them, and the value converters below turn report
 * column rows into a selected flag, a description or a title. The constructor loads the template
 * list into the cvsAdhocReportTemplate resource. Click handlers read a report or template id from
 * the sender's Tag or its row DataContext and pass it to ReportManager or to the service. The
 * IDashboard members detach the ribbon from the control's grid so the host can show it as a
 * separate header. The converters match columns by LogicalTableName and FieldName against a join
 * of DictionaryTable and DictionaryTableField, and prefer alternate text when its flag is set.
 */
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    public partial class DashBoardGrids : UserControl, IDashboard
    {   
        #region props
        /// <summary>
        /// Holds the ribbon once it has been taken out of grd; while null, the ribbon is still
        /// inside the control.
        /// </summary>
        FrameworkElement _header = null;
        /// <summary>
        /// The host attaches and detaches these commands through BindHotkeys and UnbindHotkeys.
        /// </summary>
        HotkeyCommands _hotkey = new HotkeyCommands();
        public HotkeyCommands HotKeys { get { return _hotkey; } }
        #endregion props

        #region ctor & init
        public DashBoardGrids()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because FindResource can only find the
            // collection view once the XAML resources are loaded.
            SetData();
        }

        private void SetData()
        {
            IAdhocReport adhocReport = WCF.Create<IAdhocReport>();
            // Replaces the data source of the cvsAdhocReportTemplate resource with the AdhocReport
            // table returned for the current session token, so the bound list shows the new rows.
            DataSetHelper.SetDataSource(FindResource("cvsAdhocReportTemplate"), adhocReport.GetTemplateListAll(Cache.SessionToken, 1).AdhocReport);
        }
        #endregion ctor & init

        #region events
        private void cmdAddGrid_Click(object sender, RoutedEventArgs e)
        {
            // Tag must hold a boxed long, since unboxing a boxed int or string to long throws
            // InvalidCastException.
            long AdhocReportID = (long)((Button)sender).Tag;

            ReportManager repMgr = new ReportManager();
            repMgr.AdhocReportID = AdhocReportID;
            // AdhocReportID has to be set before Create is called, because Create is given no id
            // directly.
            repMgr.Create();
        }

        void TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // As in cmdAddGrid_Click, the Tag must be a boxed long or the unboxing cast throws.
            long AdhocReportTemplateID = (long)((TextBlock)sender).Tag;

            ReportManager repMgr = new ReportManager();

            repMgr.Open(false, AdhocReportTemplateID);
        }

        private void cmdRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Queries the service again and rebinds the whole template list.
            SetData();
        }


        private void btnDeleteReportTemplate_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msr = MsgBox.Show("Are you sure you want to delete this report?", "Confirm Delete", MessageBoxButton.YesNo);
            // Only an explicit No cancels the delete; any other result from MsgBox goes on to
            // delete the template.
            if (msr == MessageBoxResult.No) return;

            Button btn = (Button)sender;
            // The button's DataContext is the DataRowView of its template row, and Convert.ToInt64
            // accepts whichever numeric type the AdhocReportTemplateID column stores.
            DataRowView dv = (DataRowView)btn.DataContext;
            long AdhocReportTemplateID = System.Convert.ToInt64(dv["AdhocReportTemplateID"]);

            IAdhocReport adhocReport = WCF.Create<IAdhocReport>();
            // The handler does not call SetData itself, so the bound rows change only when the
            // list is loaded again.
            adhocReport.DeleteTemplate(Cache.SessionToken, AdhocReportTemplateID);
        }



        private void cmdCopyTemplate_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            DataRowView dv = (DataRowView)btn.DataContext;
            long AdhocReportTemplateID = System.Convert.ToInt64(dv["AdhocReportTemplateID"]);

            ReportManager repMgr = new ReportManager();
            // The copy is made from the id of the row that owns the clicked button.
            repMgr.CreateFromCopy(AdhocReportTemplateID);
        }
        #endregion events

        #region IDashboard
        public FrameworkElement GetHeaderContent()
        {
            // A WPF element can have only one logical parent, so ribbonView is removed from grd
            // before the host places it elsewhere. Caching it in _header means later calls skip
            // the Remove and return the same element.
            if (_header == null)
            {
                _header = ribbonView;
                grd.Children.Remove(ribbonView);
            }
            return _header;
        }

        public FrameworkElement GetContent()
        {
            // Calling this first detaches the ribbon even when the host asks for content before
            // the header, so the returned control never contains the ribbon.
            GetHeaderContent();
            return this;
        }

        public int DisplayOrder { get { return 1; } }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }
        #endregion IDashboard
    }


    /// <summary>
    /// Returns true when an available report column appears among the template columns.
    /// ConverterParameter must be a CollectionViewSource whose Source is a DataView of
    /// AdhocReportTemplateColumnRow rows; anything else makes the casts throw.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(object))]
    public class CvtAvailFieldSelected : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return false;
            else if (!(value is DataRowView) || !(((DataRowView)value).Row is dsdAdhocReportDetails.AdhocReportColumnRow))
                return false;
            else
            {
                DataView dr = (DataView)((CollectionViewSource)parameter).Source;
                dsdAdhocReportDetails.AdhocReportColumnRow Adhoc = (dsdAdhocReportDetails.AdhocReportColumnRow)((DataRowView)value).Row;

                // The scan stops at the first row with the same LogicalTableName and FieldName.
                // For example, an available column Orders.Total gives true if any template row is
                // Orders.Total. An empty view gives false.
                foreach (DataRowView drCurrent in dr)
                {
                    dsdAdhocReportTemplate.AdhocReportTemplateColumnRow TempAdhoc = (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow)drCurrent.Row;
                    if (TempAdhoc.LogicalTableName == Adhoc.LogicalTableName && TempAdhoc.FieldName == Adhoc.FieldName)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Every converter here is one-way, so ConvertBack just returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Gives an available column's AlternateDescription when UseAlternateDescription is set;
    /// otherwise it gives the Description from the data dictionary.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class CvtAvailFieldToDescription : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";
            else if (!(value is DataRowView) || !(((DataRowView)value).Row is dsdAdhocReportDetails.AdhocReportColumnRow))
                return "Unknown type " + value.GetType().ToString();
            else
            {
                dsdAdhocReportDetails.AdhocReportColumnRow dr = (dsdAdhocReportDetails.AdhocReportColumnRow)((DataRowView)value).Row;

                if (dr.UseAlternateDescription)
                    return dr.AlternateDescription;
                else
                {
                    // The dictionary tables are read from the DataSet that owns the row, so the
                    // row must belong to a dsdAdhocReportDetails.
                    dsdAdhocReportDetails ds = (dsdAdhocReportDetails)dr.Table.DataSet;

                    // Joins dictionary tables to their fields by DictionaryTableID, then keeps
                    // fields whose table and field names match the column. If several fields
                    // match, the first one is used.
                    var q = from rptDicTbl in ds.DictionaryTable
                            join rptDicTblField in ds.DictionaryTableField on rptDicTbl.DictionaryTableID equals rptDicTblField.DictionaryTableID
                            where rptDicTbl.LogicalTableName == dr.LogicalTableName && rptDicTblField.FieldName == dr.FieldName
                            select rptDicTblField;
                    // With no match the text names the column, e.g. "UNKNOWN FIELD -
                    // Orders.Total".
                    if (q.Count() == 0)
                        return "UNKNOWN FIELD - " + dr.LogicalTableName + "." + dr.FieldName;
                    else
                        return q.First().Description;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Uses the same lookup as CvtAvailFieldToDescription but returns AlternateTitle or Title.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class CvtAvailFieldToTitle : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";
            else if (!(value is DataRowView) || !(((DataRowView)value).Row is dsdAdhocReportDetails.AdhocReportColumnRow))
                return "Unknown type " + value.GetType().ToString();
            else
            {
                dsdAdhocReportDetails.AdhocReportColumnRow dr = (dsdAdhocReportDetails.AdhocReportColumnRow)((DataRowView)value).Row;

                if (dr.UseAlternateTitle)
                    return dr.AlternateTitle;
                else
                {
                    dsdAdhocReportDetails ds = (dsdAdhocReportDetails)dr.Table.DataSet;

                    var q = from rptDicTbl in ds.DictionaryTable
                            join rptDicTblField in ds.DictionaryTableField on rptDicTbl.DictionaryTableID equals rptDicTblField.DictionaryTableID
                            where rptDicTbl.LogicalTableName == dr.LogicalTableName && rptDicTblField.FieldName == dr.FieldName
                            select rptDicTblField;
                    if (q.Count() == 0)
                        return "UNKNOWN FIELD - " + dr.LogicalTableName + "." + dr.FieldName;
                    else
                        return q.First().Title;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Works on template column rows, which do not carry the dictionary, so each conversion loads
    /// the report details for the template's AdhocReportID through Helpers.GetReportDetails.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class CvtFieldToDescription : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";
            else if (!(value is DataRowView) || !(((DataRowView)value).Row is dsdAdhocReportTemplate.AdhocReportTemplateColumnRow))
                return "Unknown type " + value.GetType().ToString();
            else
            {
                dsdAdhocReportTemplate.AdhocReportTemplateColumnRow dr = (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow)((DataRowView)value).Row;
                dsdAdhocReportDetails ds = Helpers.GetReportDetails(dr.AdhocReportTemplateRow.AdhocReportID, false);

                // The first report column with the same table and field names decides whether the
                // alternate description is used.
                var dw = ds.AdhocReportColumn.Where(rptAdhocCol => rptAdhocCol.LogicalTableName == dr.LogicalTableName
                                                && rptAdhocCol.FieldName == dr.FieldName);
                if (dw.Count() == 0)
                    return "UNKNOWN FIELD";
                else if (dw.First().UseAlternateDescription)
                    return dw.First().AlternateDescription;
                else
                {
                    var q = from rptDicTbl in ds.DictionaryTable
                            join rptDicTblField in ds.DictionaryTableField on rptDicTbl.DictionaryTableID equals rptDicTblField.DictionaryTableID
                            where rptDicTbl.LogicalTableName == dr.LogicalTableName && rptDicTblField.FieldName == dr.FieldName
                            select rptDicTblField;
                    // Unlike the Avail converters, the fallback text here does not include the
                    // table and field names.
                    if (q.Count() == 0)
                        return "UNKNOWN FIELD";
                    else
                        return q.First().Description;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Uses the same lookup as CvtFieldToDescription but returns AlternateTitle or Title.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class CvtFieldToTitle : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";
            else if (!(value is DataRowView) || !(((DataRowView)value).Row is dsdAdhocReportTemplate.AdhocReportTemplateColumnRow))
                return "Unknown type " + value.GetType().ToString();
            else
            {
                dsdAdhocReportTemplate.AdhocReportTemplateColumnRow dr = (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow)((DataRowView)value).Row;
                // The report details are fetched again for every converted row.
                dsdAdhocReportDetails ds = Helpers.GetReportDetails(dr.AdhocReportTemplateRow.AdhocReportID, false);

                var dw = ds.AdhocReportColumn.Where(rptAdhocCol => rptAdhocCol.LogicalTableName == dr.LogicalTableName
                                                && rptAdhocCol.FieldName == dr.FieldName);
                // A template column with no matching report column gives "UNKNOWN FIELD" before
                // the dictionary is searched.
                if (dw.Count() == 0)
                    return "UNKNOWN FIELD";
                else if (dw.First().UseAlternateTitle)
                    return dw.First().AlternateTitle;
                else
                {
                    var q = from rptDicTbl in ds.DictionaryTable
                            join rptDicTblField in ds.DictionaryTableField on rptDicTbl.DictionaryTableID equals rptDicTblField.DictionaryTableID
                            where rptDicTbl.LogicalTableName == dr.LogicalTableName && rptDicTblField.FieldName == dr.FieldName
                            select rptDicTblField;
                    if (q.Count() == 0)
                        return "UNKNOWN FIELD";
                    else
                        return q.First().Title;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
