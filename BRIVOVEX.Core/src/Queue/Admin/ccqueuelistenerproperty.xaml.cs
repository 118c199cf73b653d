/*
 * Edits one queue listener property row in a child part that ccQueueListener opens after setting
 * Manager, IsNewRow and DataContext. The first Loaded binds the property view, points a second
 * view at the parent listener table with the owning listener current, and starts a CancelTracker
 * on the property row. CancelPart deletes a new row or rolls back tracked edits, and ClosePart
 * releases the tracker and manager.
 */
using System.Windows.Controls;
using System.Windows;
using System.Data;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using System;
using System.ComponentModel;

namespace BRIVOVEX.Core.Queue.Admin
{
    public partial class ccQueueListenerProperty : UserControl, IPart, ISupportValidationFocus
    {
        #region "Private Members"

        private QueueAdminManager _manager = null;

        private System.Windows.Data.CollectionViewSource _cvsQueueListenerProps = null;
        /// <summary>
        /// Holds the listener table so the owning listener can be shown; it is filled in Loaded.
        /// </summary>
        private System.Windows.Data.CollectionViewSource _cvsQueueListener = null;

        private QueueAdminPayload _payload = null;
        private CancelTracker _cancelTracker = null;
        #endregion
   
        public ccQueueListenerProperty()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            InitializeComponent();

            _cvsQueueListenerProps = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsQueueListenerProps");
            _cvsQueueListener = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsQueueListener");
        }
        private void ccQueueListenerProperty_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            // The flag is set before the setup, so the setup is not run again even if it throws
            // partway through.
            _isLoaded = true;

            DataSetHelper.SetPartView(this, _cvsQueueListenerProps);
            _payload = _manager._payload;

            dsdQueueAdmin.Q_QueueListenerPropertyRow row = GetCurrentRow();

            // Both lines require the property row to have a parent listener; a row without one
            // makes this code throw.
            var parentDataView = row.Q_QueueListenerRow.Table.AsDataView();
            dsdQueueAdmin.Q_QueueListenerRow parentRow = (dsdQueueAdmin.Q_QueueListenerRow)row.GetParentRow("FK_QueueListenerProperty_QueueListener");

            DataSetHelper.SetDataSource(_cvsQueueListener, parentDataView);
            // Makes the owning listener current in the parent view.
            DataSetHelper.SetCurrentRowOnViewSource(_cvsQueueListener, parentRow);

            if (_cancelTracker != null) _cancelTracker.Dispose();
            // Tracks the property row so that CancelPart can restore its values.
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        public dsdQueueAdmin.Q_QueueListenerPropertyRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueListenerPropertyRow>(_cvsQueueListenerProps);
        }

        #region "Properties"
        private string _title = "Queue Listener Property";
        private bool _isLoaded = false;
        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null) PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get { return _manager; }
            set { _manager = (QueueAdminManager)value; }
        }

        public bool IsNewRow
        {
            get;
            set;
        }
        #endregion

        #region "Interface Overrides"

        public bool ClosePart()
        {
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        public void CancelPart()
        {
            // A new row is deleted, and an existing one is rolled back to its tracked values.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        #endregion
        
        #region "Validation Notification and Handling"

        private BRIVOVEX.Core.DataManager.dsdValidation.ValidationRefRow _lastValRefRow = null;
        public void SetFocusToValidation(BRIVOVEX.Core.DataManager.dsdValidation.ValidationRefRow valRefRow)
        {
            _lastValRefRow = valRefRow;
            RefreshValidationFocus();
        }

        public void RefreshValidationFocus()
        {
            dsdQueueAdmin.Q_QueueListenerPropertyRow MainRow = GetCurrentRow();

            if (_lastValRefRow == null || MainRow == null) return;

            // Only the property row is edited here, so the column is flagged on it whatever the
            // reference's table name.
            MainRow.FocusFields[_lastValRefRow.ColumnName] = true;
        }

        #endregion
    }
}
