/*
 * Edits one report security path row. On first load it ties the part to the
 * cvsAdhocReportSecurityPath view source, hooks RowChanged on the manager's security path table,
 * starts a CancelTracker on the current row and sets the title. ClosePart removes the hook and
 * releases the tracker and the references.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using BRIVOVEX.Core.Manager;
using System.Data;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
	public partial class ccAdhocReportSecurityPath : UserControl, BRIVOVEX.Core.Part.IPart
	{
		#region Class Declarations
		private AdhocManager _manager;
		private CancelTracker _cancelTracker;
		private string _title = "Adhoc Report Security Paths";

		/// <summary>
		/// Kept so that ClosePart can detach the RowChanged handler that the Loaded handler
		/// attached to this table.
		/// </summary>
		private dsdAdhocReport.AdhocReportSecurityPathDataTable _data;
		#endregion
        private bool _isLoaded = false;
        public ccAdhocReportSecurityPath()
		{
			InitializeComponent();
            this.Loaded += new RoutedEventHandler(ccAdhocReportSecurityPath_Loaded);
		}

		#region Part Functions
		public bool ClosePart()
		{
			_data.RowChanged -= new DataRowChangeEventHandler(AdhocReportSecurityPath_RowChanged);
			if (_cancelTracker != null)
				_cancelTracker.Dispose();
			_cancelTracker = null;

			_manager = null;
			_data = null;
			return true;
		}
        private void ccAdhocReportSecurityPath_Loaded(object sender, RoutedEventArgs e)
        {
            // _isLoaded is set before any work, so a later Loaded event does nothing, even one
            // after a load that threw.
            if (_isLoaded) return;
            _isLoaded = true;

            DataSetHelper.SetPartView(this, this.FindResource("cvsAdhocReportSecurityPath"));

            _data = _manager.Data.AdhocReportSecurityPath;
            _data.RowChanged += new DataRowChangeEventHandler(AdhocReportSecurityPath_RowChanged);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(this.GetCurrentRow());
            _cancelTracker.StartTracking();
            PartTitle = "Report Security Path";
        }
		#region Events
		private event EventHandler _partTitleChanged;
		public event EventHandler PartTitleChanged
		{
			add { _partTitleChanged += value; }
			remove { _partTitleChanged -= value; }
		}
		public string PartTitle
		{
			get { return _title; }
			set
			{
				_title = value;
				if (_partTitleChanged != null)
					_partTitleChanged(this, new EventArgs());
			}
		}
		public BRIVOVEX.Core.Manager.ManagerBase Manager
		{
			get { return _manager; }
			set { _manager = (AdhocManager)value; }
		}
		public bool IsNewRow { get; set; }
		/// <summary>
		/// Deletes a new row or rolls an existing one back. It must run before ClosePart, which
		/// disposes and clears the tracker.
		/// </summary>
		public void CancelPart()
		{
			if (IsNewRow)
				this.GetCurrentRow().Delete();
			else
				_cancelTracker.Rollback();
		}
		#endregion
		#endregion

		/// <summary>
		/// Only a commit of the row this part shows refreshes its view source; changes to other
		/// security path rows are ignored.
		/// </summary>
		private void AdhocReportSecurityPath_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			if ((e.Action == DataRowAction.Commit) && (e.Row == this.GetCurrentRow()))
				DataSetHelper.ResetViewSource(this.FindResource("cvsAdhocReportSecurityPath"));
		}
		public dsdAdhocReport.AdhocReportSecurityPathRow GetCurrentRow()
		{
			return DataSetHelper.GetDataRowFromViewSource<dsdAdhocReport.AdhocReportSecurityPathRow>(this.FindResource("cvsAdhocReportSecurityPath"));
		}

		#region Handlers

		#endregion
	}
}
