/*
 * Hosts a report layout, stored as a string, in a DefaultReport for designing, previewing,
 * printing or exporting. Each path writes the layout into a MemoryStream, rewinds it and loads it
 * into the report along with the data. Designing uses instance state: the manager and the latest
 * layout are kept so the designer's Save event can write the layout into the template's type-3
 * option and save it. The static preview, print and export paths stop with a message when the
 * layout is null or empty.
 */
using BRIVOVEX.Core.AdhocReport.Report;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;

namespace BRIVOVEX.Core.AdhocReport.ReportDesigner
{
    // Provides a way to display the advanced report designer
    public class Controller
    {
        /// <summary>
        /// Set by DesignReport; design_Save uses it, so Save events only make sense after
        /// DesignReport has run.
        /// </summary>
        private ReportManager _manager;
        /// <summary>
        /// Holds the layout passed in, then each saved layout; DesignReport returns it.
        /// </summary>
        private string _lastReportData = "";

        public string DesignReport(string ReportData, DataSet DataSource, ReportManager Manager)
        {
            _manager = Manager;
            _lastReportData = ReportData;

            DefaultReport prev = new DefaultReport();
            prev.DataSource = DataSource;

            // With no layout yet, the report is bound to the first table of the data instead of
            // loading one.
            if (ReportData.Length > 0)
            {
                MemoryStream ms = new MemoryStream();
                StreamWriter writer = new StreamWriter(ms);
                writer.Write(ReportData);
                writer.Flush();
                // Rewinds after writing so LoadLayout reads the layout from its start.
                ms.Position = 0;

                prev.LoadLayout(ms);
            }
            else
                prev.DataMember = DataSource.Tables[0].TableName;

            // The first installed module that supports IDesignController is used. With none
            // installed, the user is told and null is returned.
            Type[] designTypes = Modules.GetModulesSupporting(new Type[] { typeof(IDesignController) });
            if (designTypes.Length == 0)
            {
                MsgBox.Show("No designers installed");
                return null;
            }
            IDesignController design = (IDesignController)Activator.CreateInstance(designTypes[0]);
            design.Save += new Action<string>(design_Save);
            design.DesignReport(prev);

            // Returns the layout from the last Save raised before this point, or the layout passed
            // in if none was raised.
            return _lastReportData;
        }

        private void design_Save(string ReportData)
        {
            // Updates the first type-3 option row if one exists, or else adds one to the first
            // template row, so the template keeps a single layout option.
            DataRow[] optionRows = _manager.Data.AdhocReportTemplateOption.Select("AdhocReportOptionTypeID = 3");
            if (optionRows.Length != 0)
            {
                ((dsdAdhocReportTemplate.AdhocReportTemplateOptionRow)optionRows[0]).OptionValue = ReportData;
            }
            else
                _manager.Data.AdhocReportTemplateOption.AddAdhocReportTemplateOptionRow(_manager.Data.AdhocReportTemplate[0], 3, ReportData);

            // Saves with IgnoreWarnings set to true after each designer save. The stored layout is
            // updated even if the manager's save returns false.
            _manager.Save(true);
            _lastReportData = ReportData;
        }
        
        /// <summary>
        /// Show the report in a prod-like environment.
        /// </summary>
        /// <param name="ReportData">The saved report layout.</param>
        /// <param name="DataSource"></param>
        public static void PreviewReport(string ReportData, DataSet DataSource)
        {
            // Passes an empty option set through to the preview dialog.
            PreviewReport(ReportData, DataSource, new Dictionary<string, string>());
        }

        public static void PreviewReport(string ReportData, DataSet DataSource, Dictionary<string, string> PassThroughOptions)
        {
            if (ReportData == null || ReportData == "")
            {
                MsgBox.Show("The report design data has not been set for this report.  Please save a custom design then try again.");
                return;
            }

            DefaultReport prev = new DefaultReport();
            prev.DataSource = DataSource;

            MemoryStream ms = new MemoryStream();
            StreamWriter writer = new StreamWriter(ms);
            writer.Write(ReportData);
            writer.Flush();
            ms.Position = 0;

            prev.LoadLayout(ms);
            Utility.Reports.PreviewReport prevDialog = new Utility.Reports.PreviewReport();
            prevDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The window opens on top of others; prev_Loaded then clears Topmost so it does not
            // stay pinned there.
            prevDialog.Topmost = true;
            prevDialog.Loaded += new RoutedEventHandler(prev_Loaded);
            prevDialog.ShowDialog(prev, PassThroughOptions);
        }

        static void prev_Loaded(object sender, RoutedEventArgs e)
        {
            Utility.Reports.PreviewReport win = (Utility.Reports.PreviewReport)sender;
            // Unsubscribes after the first Loaded event; a new delegate for the same static method
            // matches and removes the handler.
            win.Loaded -= new RoutedEventHandler(prev_Loaded);
            win.Topmost = false;
            win.BringIntoView();
        }

        public static void PrintReport(string ReportData, DataSet DataSource)
        {
            if (ReportData == null || ReportData == "")
            {
                MsgBox.Show("The report design data has not been set for this report.  Please save a custom design then try again.");
                return;
            }

            DefaultReport prev = new DefaultReport();
            prev.DataSource = DataSource;

            MemoryStream ms = new MemoryStream();
            StreamWriter writer = new StreamWriter(ms);
            writer.Write(ReportData);
            writer.Flush();
            ms.Position = 0;

            prev.LoadLayout(ms);
            // Loads the layout exactly as the preview does, then opens the print dialog instead of
            // a window.
            prev.PrintDialog();
        }
                
        /// <summary>
        /// Produces the report in the specified format and returns a stream containing it
        /// </summary>
        /// <param name="ReportData">The saved report layout</param>
        /// <param name="DataSource">Data to be loaded into the report</param>
        /// <param name="ReportExportType">Type of report to produce ("csv", "pdf", "html", "image", "mht", "rtf", "text", "xls", "xlsx")</param>
        /// <returns>MemoryStream containing report</returns>
        public static Stream ExportReport(string ReportData, DataSet DataSource, string ReportExportType)
        {
            if (ReportData == null || ReportData == "")
            {
                MsgBox.Show("The report design data has not been set for this report.  Please save a custom design then try again.");
                return null;
            }

            DefaultReport rpt = new DefaultReport();
            rpt.DataSource = DataSource;

            MemoryStream ms = new MemoryStream();
            StreamWriter writer = new StreamWriter(ms);
            writer.Write(ReportData);
            writer.Flush();
            ms.Position = 0;

            rpt.LoadLayout(ms);
            // A fresh stream receives the export; the stream that held the layout is no longer
            // used.
            ms = new MemoryStream();
            // Matching ignores case, so "PDF" and "pdf" both export as PDF. Any unknown type
            // throws an ApplicationException.
            switch (ReportExportType.ToLower())
            {
                case "csv":
                    rpt.ExportToCsv(ms);
                    break;
                case "pdf":
                    rpt.ExportToPdf(ms);
                    break;
                case "html":
                    rpt.ExportToHtml(ms);
                    break;
                case "image":
                    rpt.ExportToImage(ms);
                    break;
                case "mht":
                    rpt.ExportToMht(ms);
                    break;
                case "rtf":
                    rpt.ExportToRtf(ms);
                    break;
                case "text":
                    rpt.ExportToText(ms);
                    break;
                case "xls":
                    rpt.ExportToXls(ms);
                    break;
                case "xlsx":
                    rpt.ExportToXlsx(ms);
                    break;
                default:
                    throw new ApplicationException(string.Format("Tried to export report with an unknown type of {0}.", ReportExportType.ToLower()));
            }

            return ms;
        }
    }
}
