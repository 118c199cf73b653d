/*
 * A read-only preview part: it shows the table given as DataContext, keeps a title that raises
 * PartTitleChanged when set, and has nothing to save or undo, so closing always succeeds and
 * cancelling does nothing.
 */
using System;
using System.Windows.Controls;
using BRIVOVEX.Core.Part;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// Shows the rows a template run returned (the flattened table given as DataContext), read
    /// only.
    /// </summary>
    public partial class ccReportPreview : UserControl, IPart
    {
        private string _title = "Report Preview";

        public ccReportPreview()
        {
            InitializeComponent();
        }

        public event EventHandler PartTitleChanged;

        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                // Handlers are told of every assignment, even one that repeats the same title.
                if (PartTitleChanged != null) { PartTitleChanged(this, new EventArgs()); }
            }
        }

        public Manager.ManagerBase Manager { get; set; }

        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            return true;
        }

        public void CancelPart()
        {
        }
    }
}
