// Stand-in for DevExpress.XtraReports (DevExpress.XtraReports.UI.XtraReport), written from this
// program's calls: ReportDesigner.Controller (DataSource, DataMember, LoadLayout, PrintDialog,
// ExportTo*), IDesignController.DesignReport, PreviewReport (AfterPrint, CreateDocument,
// StopPageBuilding, PrintingSystem, ExportToPdf) and NotifyEmail (ExportToPdf). It does not render
// layouts: the layout is kept as text and never interpreted. The document, printing and every
// export are made plainly from the report's own data source rows (the DataMember table, else every
// table): a header row of column names, then one row per data row. PDF goes through PdfPig, XLS and
// XLSX through NPOI; CSV, text, HTML, MHT, RTF and a PNG image are written here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using DevExpress.XtraPrinting;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

[assembly: InternalsVisibleTo("DevExpress.Xpf.Printing.v12.1")]

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : Component
    {
        private readonly PrintingSystemBase _printingSystem = new PrintingSystemBase();
        private string _layout;

        public XtraReport()
        {
        }

        /// <summary>The data the report is bound to (a DataSet or a DataTable in this program).</summary>
        public object DataSource { get; set; }

        /// <summary>The table of DataSource the report reads.</summary>
        public string DataMember { get; set; }

        public PrintingSystemBase PrintingSystem
        {
            get { return _printingSystem; }
        }

        /// <summary>Raised when the report's document has been built (CreateDocument).</summary>
        public event EventHandler AfterPrint;

        /// <summary>The layout text last read by LoadLayout, or null.</summary>
        internal string LayoutText
        {
            get { return _layout; }
        }

        internal string DisplayName
        {
            get
            {
                string name = GetType().Name;
                if (!string.IsNullOrEmpty(DataMember))
                    name += " (" + DataMember + ")";
                return name;
            }
        }

        /// <summary>Reads the saved layout from the stream's current position to its end.</summary>
        public void LoadLayout(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                _layout = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Builds the report's document: the rows as text lines, 60 to a page. AfterPrint is raised
        /// before it returns, whatever the argument says.
        /// </summary>
        public void CreateDocument(bool buildPagesInBackground)
        {
            _printingSystem.DocumentName = DisplayName;
            _printingSystem.Lines = Lines();
            EventHandler handler = AfterPrint;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Nothing is built in the background here, so there is nothing to stop.</summary>
        public void StopPageBuilding()
        {
        }

        /// <summary>Builds the document and prints it through the system's print dialog.</summary>
        public bool? PrintDialog()
        {
            CreateDocument(false);
            using (PrintTool tool = new PrintTool(_printingSystem))
            {
                return tool.PrintDialog();
            }
        }

        public void ExportToCsv(Stream stream)
        {
            WriteText(stream, string.Join("\r\n", Rows().Select(r => string.Join(",", r.Select(Quote)))));
        }

        public void ExportToText(Stream stream)
        {
            WriteText(stream, string.Join("\r\n", Lines()));
        }

        public void ExportToHtml(Stream stream)
        {
            WriteText(stream, Html());
        }

        /// <summary>The HTML page as a single-part MHT message.</summary>
        public void ExportToMht(Stream stream)
        {
            WriteText(stream, "MIME-Version: 1.0\r\nContent-Type: text/html; charset=utf-8\r\n\r\n" + Html());
        }

        public void ExportToRtf(Stream stream)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fmodern Courier New;}}\f0\fs16 ");
            foreach (string line in Lines())
            {
                foreach (char c in line)
                {
                    if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                    else if (c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                    else rtf.Append(c);
                }
                rtf.Append("\\par\r\n");
            }
            WriteText(stream, rtf.Append('}').ToString());
        }

        /// <summary>The lines in Courier, 60 to an A4 page; characters outside ASCII print as '?'.</summary>
        public void ExportToPdf(Stream stream)
        {
            Check(stream);
            IList<string> lines = Lines();
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Courier);
            PdfPageBuilder page = null;
            for (int i = 0; i < lines.Count; i++)
            {
                if (i % PrintingSystemBase.LinesPerPage == 0)
                    page = builder.AddPage(PageSize.A4);
                string text = new string(lines[i].Select(c => c >= ' ' && c <= '~' ? c : '?').ToArray());
                if (text.Length > 0)
                    page.AddText(text, 8, new PdfPoint(30, 800 - (i % PrintingSystemBase.LinesPerPage) * 12.5), font);
            }
            byte[] pdf = builder.Build();
            stream.Write(pdf, 0, pdf.Length);
        }

        public void ExportToPdf(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("A file path is needed.", "path");
            using (FileStream file = File.Create(path))
            {
                ExportToPdf(file);
            }
        }

        public void ExportToXls(Stream stream) { WriteWorkbook(stream, new HSSFWorkbook()); }
        public void ExportToXlsx(Stream stream) { WriteWorkbook(stream, new XSSFWorkbook()); }

        /// <summary>The lines drawn in a monospaced font on one PNG image.</summary>
        public void ExportToImage(Stream stream)
        {
            Check(stream);
            IList<string> lines = Lines();
            using (System.Drawing.Font font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f))
            using (Bitmap image = new Bitmap(20 + 8 * Math.Max(1, lines.Max(x => x.Length)), 20 + 15 * lines.Count))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < lines.Count; i++)
                    graphics.DrawString(lines[i], font, Brushes.Black, 10, 10 + 15 * i);
                image.Save(stream, ImageFormat.Png);
            }
        }

        /// <summary>The DataMember table of a DataSet, else every table of it; a DataTable alone.</summary>
        private IEnumerable<DataTable> Tables()
        {
            DataSet set = DataSource as DataSet;
            if (DataSource is DataTable)
                return new[] { (DataTable)DataSource };
            if (set == null)
                return new DataTable[0];
            if (!string.IsNullOrEmpty(DataMember) && set.Tables.Contains(DataMember))
                return new[] { set.Tables[DataMember] };
            return set.Tables.Cast<DataTable>();
        }

        /// <summary>Per table a row of column names and one row per data row; an empty row between tables.</summary>
        private List<string[]> Rows()
        {
            List<string[]> rows = new List<string[]>();
            foreach (DataTable table in Tables())
            {
                if (rows.Count > 0)
                    rows.Add(new string[0]);
                rows.Add(table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(x => x.RowState != DataRowState.Deleted))
                    rows.Add(row.ItemArray.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)).ToArray());
            }
            return rows;
        }

        /// <summary>The report's name, then the rows with each column padded or cut to a width of at most 40.</summary>
        private IList<string> Lines()
        {
            List<string[]> rows = Rows();
            int[] widths = new int[rows.Count == 0 ? 0 : rows.Max(r => r.Length)];
            foreach (string[] row in rows)
                for (int i = 0; i < row.Length; i++)
                    widths[i] = Math.Min(40, Math.Max(widths[i], row[i].Length));
            List<string> lines = new List<string> { DisplayName, "" };
            foreach (string[] row in rows)
                lines.Add(string.Join("  ", row.Select((c, i) => c.Replace('\r', ' ').Replace('\n', ' ').PadRight(widths[i]).Substring(0, widths[i]))).TrimEnd());
            return lines;
        }

        private string Html()
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(DisplayName) + "</title></head><body><table border=\"1\">\r\n");
            foreach (string[] row in Rows())
                html.Append("<tr>").Append(string.Concat(row.Select(c => "<td>" + WebUtility.HtmlEncode(c) + "</td>"))).Append("</tr>\r\n");
            return html.Append("</table></body></html>").ToString();
        }

        private void WriteWorkbook(Stream stream, IWorkbook workbook)
        {
            Check(stream);
            ISheet sheet = workbook.CreateSheet("Report");
            List<string[]> rows = Rows();
            for (int i = 0; i < rows.Count; i++)
            {
                IRow sheetRow = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                    sheetRow.CreateCell(j).SetCellValue(rows[i][j]);
            }
            // The workbook closes the stream it writes to, so it writes to one of its own.
            using (MemoryStream file = new MemoryStream())
            {
                workbook.Write(file);
                byte[] bytes = file.ToArray();
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static string Quote(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static void WriteText(Stream stream, string text)
        {
            Check(stream);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void Check(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
        }
    }
}
