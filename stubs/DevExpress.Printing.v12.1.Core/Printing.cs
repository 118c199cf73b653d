// Stand-in for DevExpress.Printing (DevExpress.XtraPrinting), written from this program's calls:
// PreviewReport.PrintItem does `using (var t = new PrintTool(report.PrintingSystem)) t.PrintDialog();`.
// There is no rendering engine here, so there is nothing to print: PrintDialog throws a
// NotSupportedException that says so.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

// The report and the preview model of the sibling stand-ins set and read the page count.
[assembly: InternalsVisibleTo("DevExpress.XtraReports.v12.1")]
[assembly: InternalsVisibleTo("DevExpress.Xpf.Printing.v12.1")]

namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// The document a report builds. In this stand-in it only records whether the report's
    /// document was created and how many (placeholder) pages it has.
    /// </summary>
    public class PrintingSystemBase : Component
    {
        internal int PageCountValue { get; set; }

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

        /// <summary>Always throws: printing needs the vendor's rendering engine.</summary>
        public bool? PrintDialog()
        {
            if (_printingSystem == null)
                throw new ObjectDisposedException("PrintTool");
            throw new NotSupportedException(
                "Printing is not available: this build uses a stand-in for DevExpress printing, without its rendering engine"
                + (string.IsNullOrEmpty(_printingSystem.DocumentName) ? "." : " (report: " + _printingSystem.DocumentName + ")."));
        }

        public void Dispose()
        {
            _printingSystem = null;
        }
    }
}
