// Stand-in for DevExpress.XtraReports (DevExpress.XtraReports.UI.XtraReport), written from this
// program's calls: ReportDesigner.Controller (DataSource, DataMember, LoadLayout, PrintDialog,
// ExportTo*), IDesignController.DesignReport, PreviewReport (AfterPrint, CreateDocument,
// StopPageBuilding, PrintingSystem, ExportToPdf) and NotifyEmail (ExportToPdf). The layout is kept
// as text and never interpreted; building a document gives one placeholder page; printing and
// every export need the vendor's rendering engine and throw NotSupportedException instead.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using DevExpress.XtraPrinting;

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
        /// Builds the report's document: here one placeholder page, since nothing is laid out.
        /// AfterPrint is raised before it returns, whatever the argument says.
        /// </summary>
        public void CreateDocument(bool buildPagesInBackground)
        {
            _printingSystem.DocumentName = DisplayName;
            _printingSystem.PageCountValue = 1;
            EventHandler handler = AfterPrint;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Nothing is built in the background here, so there is nothing to stop.</summary>
        public void StopPageBuilding()
        {
        }

        public bool? PrintDialog()
        {
            throw NotAvailable("Printing");
        }

        public void ExportToCsv(Stream stream) { Check(stream); throw NotAvailable("Export to CSV"); }
        public void ExportToPdf(Stream stream) { Check(stream); throw NotAvailable("Export to PDF"); }
        public void ExportToHtml(Stream stream) { Check(stream); throw NotAvailable("Export to HTML"); }
        public void ExportToImage(Stream stream) { Check(stream); throw NotAvailable("Export to an image"); }
        public void ExportToMht(Stream stream) { Check(stream); throw NotAvailable("Export to MHT"); }
        public void ExportToRtf(Stream stream) { Check(stream); throw NotAvailable("Export to RTF"); }
        public void ExportToText(Stream stream) { Check(stream); throw NotAvailable("Export to text"); }
        public void ExportToXls(Stream stream) { Check(stream); throw NotAvailable("Export to XLS"); }
        public void ExportToXlsx(Stream stream) { Check(stream); throw NotAvailable("Export to XLSX"); }

        /// <summary>Throws before any file is created.</summary>
        public void ExportToPdf(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("A file path is needed.", "path");
            throw NotAvailable("Export to PDF");
        }

        private static void Check(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
        }

        private NotSupportedException NotAvailable(string what)
        {
            return new NotSupportedException(what + " is not available: this build uses a stand-in for DevExpress XtraReports, without its rendering engine (report: " + DisplayName + ").");
        }
    }
}
