// Stand-in for DevExpress.Printing (DevExpress.XtraPrinting), written from this program's calls:
// PreviewReport.PrintItem does `using (var t = new PrintTool(report.PrintingSystem)) t.PrintDialog();`.
// It renders no report layout: the document is the report's data source rows as plain text lines
// (set by the report's CreateDocument), and printing prints those lines, 60 to a page, through the
// system's print dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

// The report and the preview model of the sibling stand-ins set and read the lines and the page count.
[assembly: InternalsVisibleTo("DevExpress.XtraReports.v12.1")]
[assembly: InternalsVisibleTo("DevExpress.Xpf.Printing.v12.1")]

namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// The document a report builds. In this stand-in: the report's rows as text lines, and the
    /// pages they fill.
    /// </summary>
    public class PrintingSystemBase : Component
    {
        internal const int LinesPerPage = 60;

        private IList<string> _lines = new string[0];

        /// <summary>The document's lines; none before the report's CreateDocument.</summary>
        internal IList<string> Lines
        {
            get { return _lines; }
            set { _lines = value ?? new string[0]; }
        }

        internal int PageCountValue
        {
            get { return (_lines.Count + LinesPerPage - 1) / LinesPerPage; }
        }

        internal string DocumentName { get; set; }
    }

    public class PrintTool : IDisposable
    {
        private PrintingSystemBase _printingSystem;

        public PrintTool(PrintingSystemBase printingSystem)
        {
            if (printingSystem == null)
                throw new ArgumentNullException("printingSystem");
            _printingSystem = printingSystem;
        }

        /// <summary>
        /// Shows the print dialog and prints the document's lines on the printer chosen. False when
        /// the dialog is cancelled.
        /// </summary>
        public bool? PrintDialog()
        {
            if (_printingSystem == null)
                throw new ObjectDisposedException("PrintTool");
            IList<string> lines = _printingSystem.Lines;
            using (PrintDocument document = new PrintDocument())
            using (PrintDialog dialog = new PrintDialog())
            using (Font font = new Font(FontFamily.GenericMonospace, 8f))
            {
                int next = 0;
                document.DocumentName = _printingSystem.DocumentName ?? "";
                document.BeginPrint += delegate { next = 0; };
                document.PrintPage += delegate (object sender, PrintPageEventArgs e)
                {
                    float lineHeight = e.MarginBounds.Height / (float)PrintingSystemBase.LinesPerPage;
                    for (int i = 0; i < PrintingSystemBase.LinesPerPage && next < lines.Count; i++, next++)
                        e.Graphics.DrawString(lines[next], font, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top + i * lineHeight);
                    e.HasMorePages = next < lines.Count;
                };
                dialog.Document = document;
                dialog.UseEXDialog = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                document.Print();
                return true;
            }
        }

        public void Dispose()
        {
            _printingSystem = null;
        }
    }
}
