/*
 * Edits one queue processor property row, which the processor part opens with OK/Cancel. On load
 * it takes its row from the property view source, points the processor view source at that row's
 * parent processor so processor fields can bind, then starts a cancel tracker on the property row.
 * Cancel deletes a new row outright and otherwise rolls back the tracked edits. Validation focus
 * marks the named column in the current row's FocusFields.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static BRIVOVEX.Core.DataManager.dsdValidation;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Queue.Admin
{
	/// <summary>
	/// Interaction logic for ccQueueProcessorProperty.xaml
	/// </summary>
	public partial class ccQueueProcessorProperty : IPart, ISupportValidationFocus
	{
        private QueueAdminManager _manager;
        private string _title = "Queue Processor Property";
		private bool _isLoaded = false;

        private CollectionViewSource _cvsQueueProcessorProps;
        private CollectionViewSource _cvsQueueProcessor;

        private QueueAdminPayload _payload;
        private Utility.Undo.CancelTracker _cancelTracker;
        private ValidationRefRow _lastValRefRow = null;


        public ccQueueProcessorProperty()
		{
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;

			InitializeComponent();

            _cvsQueueProcessorProps = (CollectionViewSource)FindResource("cvsQueueProcessorProps");
            _cvsQueueProcessor = (CollectionViewSource)FindResource("cvsQueueProcessor");
        }

		private void ccQueueProcessorProperty_Loaded(object sender, RoutedEventArgs e)
		{
			if (_isLoaded) return;
			// The flag is set before any setup, so a repeated Loaded event returns at once.
			_isLoaded = true;

            DataSetHelper.SetPartView(this, _cvsQueueProcessorProps);
            // Manager must already be assigned by the opener, since the payload is read from it
            // here.
            _payload = _manager._payload;

            // Get the row and set the queue row as the current row for the
            // queue processor data source.  This will allow the relative bindings
            // on the binding controls.
            var _row = GetCurrentRow();
            // The processor view covers the whole processor table, and its current row is then
            // moved to this property's parent, found through the foreign key relation.
            var _view = _row.Q_QueueProcessorRow.Table.AsDataView();
            var _pRow = (dsdQueueAdmin.Q_QueueProcessorRow)_row.GetParentRow("FK_QueueProcessorProperty_QueueProcessor");
            DataSetHelper.SetDataSource(_cvsQueueProcessor, _view);
            DataSetHelper.SetCurrentRowOnViewSource(_cvsQueueProcessor, _pRow);

			if (_cancelTracker != null) _cancelTracker.Dispose();
			// Created after SetPartView so that GetCurrentRow returns the row bound to this part.
			_cancelTracker = new Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        public dsdQueueAdmin.Q_QueueProcessorPropertyRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueProcessorPropertyRow>(_cvsQueueProcessorProps);
        }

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

		public bool IsNewRow { get; set; }

		public bool ClosePart()
		{
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
			return true;
		}

		public void CancelPart()
		{
			// A row added for this part is removed. An existing row is restored to its state when
			// tracking began.
			if (IsNewRow)
				GetCurrentRow().Delete();
			else
				_cancelTracker.Rollback();
		}


        #region Set Validation Focus

        public void SetFocusToValidation(ValidationRefRow valRefRow)
        {
            _lastValRefRow = valRefRow;
            RefreshValidationFocus();
        }

        public void RefreshValidationFocus()
        {
            var row = GetCurrentRow();

            // Does nothing until a validation reference has been stored and a row is bound. A
            // later call reapplies the last stored reference.
            if (_lastValRefRow == null || row == null) return;
            row.FocusFields[_lastValRefRow.ColumnName] = true;
        }
        #endregion

    }
}
