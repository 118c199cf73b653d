/*
 * Edits one automated-report parameter row through a resource-defined view source, with cancel
 * support. On the first Loaded event it binds the view source and starts a CancelTracker on the
 * row selected at that moment. CancelPart then deletes the row if the caller flagged it as new, or
 * rolls back the tracked changes otherwise. For an existing row, CancelPart relies on Loaded
 * having run and on ClosePart not having been called yet, because both leave the tracker null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Utility.MsgBox;
using System.Windows.Data;
using BRIVOVEX.Core.Utility.Undo;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
//
// This module represents automated report parameter screen.
//

namespace BRIVOVEX.Core.AutoReport
{
    public partial class ccAutoReportParameter : UserControl, IPart
    {
        /// <summary>
        /// Returned by PartTitle; the setter also raises PartTitleChanged.
        /// </summary>
        private string _title = "Automented Report Parameter Editor";
        private AutoReportManager _manager=null;

        public ccAutoReportParameter()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ccAutoReportParameter_Loaded);
            
        }

        private CollectionViewSource _cvsReportParam;
        private CancelTracker _cancelTracker;
        private bool _isLoaded = false;
        /// <summary>
        /// The flag and the unsubscribe make setup run once even if the control is loaded again.
        /// Removing a new delegate instance works because delegates compare by target and method.
        /// </summary>
        private void ccAutoReportParameter_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            this.Loaded -= new RoutedEventHandler(ccAutoReportParameter_Loaded);

            // FindResource throws if the XAML defines no resource with this key.
            this._cvsReportParam = (CollectionViewSource)this.FindResource("cvsAutoReportParameter");
            DataSetHelper.SetPartView(this, _cvsReportParam);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            // The tracker is tied to the row current at load time, so a later rollback affects
            // only that row.
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The setter casts, so assigning a manager of any other type throws InvalidCastException.
        /// </summary>
        public ManagerBase Manager
        {
            get { return _manager; }
            set { _manager =(AutoReportManager)value; }
        }

        /// <summary>
        /// Set by the caller; it decides whether CancelPart deletes the row or rolls it back.
        /// </summary>
        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            _cancelTracker = null;
            _manager = null;

            return true;
        }

        public void CancelPart()
        {
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        /// <summary>
        /// Reads the current item of the view source as a typed parameter row.
        /// </summary>
        public dsdAutoReport.Rpt_ReportParameterRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdAutoReport.Rpt_ReportParameterRow>(this._cvsReportParam);
        }
    }
}
