using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static BRIVOVEX.Core.DataManager.dsdValidation;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Linq;

namespace BRIVOVEX.Core.Queue.Admin
{
	/// <summary>
	/// Interaction logic for ccQueueProcessor.xaml
	/// </summary>
	public partial class ccQueueProcessor : IPart, ISupportValidationFocus
	{
		private QueueAdminManager _manager;
		private string _title = "Queue Processor";
		private bool _isLoaded = false;

		private CollectionViewSource _cvsQueueProcessor;
		private CollectionViewSource _cvsQueueProcessorProps;

		private QueueAdminPayload _payload;
		private Utility.Undo.CancelTracker _cancelTracker;
		private ValidationRefRow _lastValRefRow = null;

		public ccQueueProcessor()
		{
			// In the designer the constructor stops before InitializeComponent, so the view
			// sources stay null and no resources are looked up.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;

			InitializeComponent();

			_cvsQueueProcessor = (CollectionViewSource)FindResource("cvsQueueProcessor");
			_cvsQueueProcessorProps = (CollectionViewSource)FindResource("cvsQueueProcessorProps");
		}

		private void ccQueueProcessor_Loaded(object sender, RoutedEventArgs e)
		{
			// WPF can raise Loaded again when the part is re-added to a visual tree. The flag
			// keeps that from replacing the tracker and its snapshot of the row.
			if (_isLoaded) return;

			DataSetHelper.SetPartView(this, _cvsQueueProcessor);
			_payload = _manager._payload;

			// The tracker snapshots the current row as it is now. CancelPart rolls back to this
			// state, so the view source must already point at the row.
			if (_cancelTracker != null) _cancelTracker.Dispose();
			_cancelTracker = new Utility.Undo.CancelTracker(GetCurrentRow());
			_cancelTracker.StartTracking();

			_manager.Viewer.ResizePart(this);

			_isLoaded = true;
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

			// Handlers that can still fire after close, such as dpProcessors_LostFocus, check for
			// a null manager and return.
			_manager = null;

			return true;
		}

		public void CancelPart()
		{
			// A row added in this session is deleted on cancel. In ADO.NET that drops an Added row
			// from the table outright. An existing row is restored from the snapshot instead.
			if (IsNewRow)
				GetCurrentRow().Delete();
			else
				_cancelTracker.Rollback();
		}

		private void cmdAddRequiredProps_Click(object sender, RoutedEventArgs e)
		{
			// Property definitions are found through the service file, so without one there is
			// nothing to match.
			if (txtServiceFile.Text == "")
			{
				MsgBox.Show("There is no service file specified for this processor.", "No Service File", MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			var qdef = QueueDefinition.GetQueueDefByServiceFile(txtServiceFile.Text);
			var lstProps = qdef == null ? new Property[0] : qdef.PropertyDefinitions;

			if (lstProps.Length == 0)
			{
				MsgBox.Show("There are no properties for the specified processor.", "No Processor Properties", MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			// This query is lazy, so Count() and the foreach each run the filter over the
			// definitions again.
			var reqProps = lstProps.Where(x => x.IsRequired);

			if (reqProps.Count() == 0)
			{
				MsgBox.Show("There are no required properties for the specified processor.", "No Required Properties", MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			// RowState is tested first, and && short-circuits, so Name is never read from a
			// deleted row; that read would throw. Only this processor's rows are checked for the
			// name. New rows get an empty value.
			foreach (var def in reqProps)
			{
				// If the row doesn't exist, then add it to the set.
				if (_payload.QueueDataSet.Q_QueueProcessorProperty
					.Where(x => x.RowState != DataRowState.Deleted && x.Name == def.Name && x.Q_QueueProcessorRow == GetCurrentRow()).Count() == 0)
					_payload.QueueDataSet.Q_QueueProcessorProperty
						.AddQ_QueueProcessorPropertyRow(GetCurrentRow(), def.Name, "");
			}
		}

		private void cmdAddPropertyLine_Click(object sender, RoutedEventArgs e)
		{
			AddQueueProcessorProperty();
		}

		private void cmdEditPropertyLine_Click(object sender, RoutedEventArgs e)
		{
			EditProcessorProp();
		}

		private void cmdDeletePropertyLine_Click(object sender, RoutedEventArgs e)
		{
			var row = DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueProcessorPropertyRow>(_cvsQueueProcessorProps);

			// With nothing selected this does nothing. An Added row is removed; any other row is
			// only marked Deleted.
			if (row == null) return;
			row.Delete();
		}

		private void grdQueueProcessorProps_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			var row = (FrameworkElement)e.OriginalSource;
			// Only double-clicks inside a grid row open the editor. Clicks on headers or empty
			// space are ignored.
			if (row.ParentOfType<GridViewRow>() != null)
			{
				var queueprocessorprop = (DataRowView)grdQueueProcessorProps.SelectedItem;
				if (queueprocessorprop == null) return;
				EditProcessorProp();
			}
		}

		private void dpProcessors_LostFocus(object sender, RoutedEventArgs e)
		{
			// -- Defect #419 - WARNING:Null object maniplulated.System.NullReferenceException
			// This is when called on drag/drop the part onto a main part.
			if (_manager == null) return;

			// The visibility is captured before any change. ResizePart is called only when the
			// plugin area actually switches between shown and collapsed.
			var isCollapsed = QueueProcessorPlugin.Visibility == Visibility.Collapsed;

			// -- Defect #421 - Blank out the container if the selection is blank or there is no def
			if (dpProcessors.Text == "")
			{
				QueueProcessorPlugin.Visibility = Visibility.Collapsed;
				QueueProcessorPlugin.Content = null;

				// Only resize if has is not already collapsed (if has is not already collapsed, then we are going from a
				//  processor with not select a processor
				// Do not collapse if is not already visible.
				if (!isCollapsed) _manager.Viewer.ResizePart(this);

				return;
			}

			// We cannot move on until we have a def_id from the dynamic picker
			var def = (QueueDefinition)dpProcessors.ObjectData;
			if (def == null) return;

			// The manager's processor events are unbound while ServiceFile is written and the
			// plugin is swapped, then rebound below. Every path that gets here reaches the rebind,
			// because plugin failures are caught.
			_manager.UnBind_QueueProcessorEvents();

			GetCurrentRow().ServiceFile = def.WCFServiceFile;

			// Default to the local plugin for no def or blank def.
			if (def.PluginTypeName != null &&
				def.PluginTypeName != String.Empty)
			{
				try
				{
					QueueProcessorPluginHeader.Text = def.PluginHeader;
					// For a name it cannot resolve, Type.GetType returns null. CreateInstance then
					// throws and the catch below collapses the area. A type outside this assembly
					// and mscorlib needs an assembly-qualified name.
					QueueProcessorPlugin.Content = Activator.CreateInstance(Type.GetType(def.PluginTypeName));
					QueueProcessorPlugin.Visibility = Visibility.Visible;

					// Only Resize if now collapsed and was not (this indicates that we are moving from a blank processor)
					if (isCollapsed) _manager.Viewer.ResizePart(this);
				}
				catch
				{
					// Catch if either the type could be found or if activating throws an exception.
					QueueProcessorPlugin.Visibility = Visibility.Collapsed;
					QueueProcessorPlugin.Content = null;

					// If was not already collapsed, then we are moving from a processor with a view to 
					// one with out, in this case, resize to colapse the altotted space.
					if (!isCollapsed) _manager.Viewer.ResizePart(this);
				}
			}
			else
			{
				QueueProcessorPlugin.Visibility = Visibility.Collapsed;
				QueueProcessorPlugin.Content = null;

				// If was not already collapsed, then we are moving from a processor with a view to 
				// one with out, in this case, resize to colapse the altotted space.
				if (!isCollapsed) _manager.Viewer.ResizePart(this);
			}

			_manager.Bind_QueueProcessorEvents();

		}

		#region Helpers

		public dsdQueueAdmin.Q_QueueProcessorRow GetCurrentRow()
		{
			return DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueProcessorRow>(_cvsQueueProcessor);
		}

		private void EditProcessorProp()
		{
			var qrow = DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueProcessorPropertyRow>(_cvsQueueProcessorProps);
            if (qrow == null) return;

            ShowProcessorPropertyPart(qrow, false);
		}

		private void AddQueueProcessorProperty()
		{
			// The row exists in the data set before the editor opens. Because it is shown with
			// isNewRow true, cancelling that editor deletes it again.
			var QueueProcessorPropertyRow = _payload.QueueDataSet.Q_QueueProcessorProperty.AddQ_QueueProcessorPropertyRow(GetCurrentRow(), "", "");
            ShowProcessorPropertyPart(QueueProcessorPropertyRow, true);
		}

		private ccQueueProcessorProperty ShowProcessorPropertyPart(dsdQueueAdmin.Q_QueueProcessorPropertyRow ProcessorPropRow, bool isNewRow)
		{
            var newPart = new ccQueueProcessorProperty();
            newPart.Manager = this.Manager;
            newPart.IsNewRow = isNewRow;
			newPart.DataContext = ProcessorPropRow;

			if (isNewRow)
				newPart.PartTitle = "New Queue Processor Property";
			else
				newPart.PartTitle = String.Format("Queue Processor Property  -  ID: {0}", ProcessorPropRow.QueueProcessorPropertyID);
			
			_manager.Viewer.ShowPart(newPart, MessageBoxButton.OKCancel);
            return newPart;
		}

        #endregion

        #region Set Validation Focus

        public void SetFocusToValidation(ValidationRefRow valRefRow)
        {
            _lastValRefRow = valRefRow;
            RefreshValidationFocus();
        }

        public void RefreshValidationFocus()
        {
            var row = GetCurrentRow();

            dsdQueueAdmin.Q_QueueProcessorPropertyRow propRow = null;

            if (_lastValRefRow == null || row == null) return;

            // A property-table reference locates its row by ordinal in that table. Any other table
            // name is applied as a field on the processor row.
            switch (_lastValRefRow.TableName)
            {
                case "Q_QueueProcessorProperty":
                    propRow = DataSetHelper.GetRowByIndex<dsdQueueAdmin.Q_QueueProcessorPropertyRow>(
                        _payload.QueueDataSet.Q_QueueProcessorProperty, _lastValRefRow.RowOrdinal);
                    propRow.FocusFields[_lastValRefRow.ColumnName] = true;
                    break;
                default:
                    row.FocusFields[_lastValRefRow.ColumnName] = true;
                    break;
            }

            if (propRow != null)
            {
                // Get open part, see if it is the part with the row
                // If not, closed all child parts and show the correct part
                var part = Manager.Viewer.GetOpenPartOfType<ccQueueProcessorProperty>();

                // The open property editor is reused only if it shows the same row. Otherwise
                // child parts are closed first, and if a part refuses to close, focus handling
                // stops here.
                if (part == null || part.GetCurrentRow() != propRow)
                {
                    if (!Manager.Viewer.CloseChildParts(this, false)) return;
                    part = ShowProcessorPropertyPart(propRow, false);
                }

                part.SetFocusToValidation(_lastValRefRow);
            }

        }
		#endregion
    }
}
