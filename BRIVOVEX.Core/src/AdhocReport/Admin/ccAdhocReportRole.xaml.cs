/*
 * Edits one report role row, a permission entry picked from the cached permission list. On first
 * load it binds that list, ties the part to the cvsAdhocReportRole view source, hooks RowChanged
 * on the manager's role table and starts a CancelTracker on the current row. ClosePart removes the
 * hook and releases the tracker and the references.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using BRIVOVEX.Core.Manager;
using System.Data;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
	public partial class ccAdhocReportRole : UserControl, BRIVOVEX.Core.Part.IPart
	{
		#region Class Declarations
		private AdhocManager _manager;
		private CancelTracker _cancelTracker;
		private string _title = "Adhoc Report Roles";

		private dsdAdhocReport.AdhocReportRoleDataTable _data;
		#endregion
        /// <summary>
        /// Set at the start of the first Loaded call, so later Loaded events do nothing, even a
        /// retry after a load that threw.
        /// </summary>
        private bool _isLoaded = false;
        public ccAdhocReportRole()
		{
			InitializeComponent();
            this.Loaded += new RoutedEventHandler(ccAdhocReportRole_Loaded);
		}

		#region Part Functions
		public bool ClosePart()
		{
			_data.RowChanged -= new DataRowChangeEventHandler(AdhocReportRole_RowChanged);
			if (_cancelTracker != null)
				_cancelTracker.Dispose();
			_cancelTracker = null;

			_manager = null;
			_data = null;
			return true;
		}
        private void ccAdhocReportRole_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            ((CollectionViewSource)this.FindResource("cvsPermissionList")).Source = Cache.GetPermissionList(false).Permission;

            DataSetHelper.SetPartView(this, this.FindResource("cvsAdhocReportRole"));

            _data = _manager.Data.AdhocReportRole;
            _data.RowChanged += new DataRowChangeEventHandler(AdhocReportRole_RowChanged);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(this.GetCurrentRow());
            _cancelTracker.StartTracking();
            // The title is set only after loading, so the default title shows until then. The
            // setter raises PartTitleChanged.
            PartTitle = "Report Permission";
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
		/// role rows are ignored.
		/// </summary>
		private void AdhocReportRole_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			if ((e.Action == DataRowAction.Commit) && (e.Row == this.GetCurrentRow()))
				DataSetHelper.ResetViewSource(this.FindResource("cvsAdhocReportRole"));
		}
		public dsdAdhocReport.AdhocReportRoleRow GetCurrentRow()
		{
			return DataSetHelper.GetDataRowFromViewSource<dsdAdhocReport.AdhocReportRoleRow>(this.FindResource("cvsAdhocReportRole"));
		}

		#region Handlers

		#endregion
	}
}
