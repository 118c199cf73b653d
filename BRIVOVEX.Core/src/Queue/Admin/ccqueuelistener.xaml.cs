/*
 * Edits one queue listener row in a WPF part. The constructor takes two collection view sources
 * from the XAML resources, and the first Loaded binds the part, takes the manager's payload and
 * starts a CancelTracker on the listener row. CancelPart uses that tracker to undo edits, or
 * deletes the row if it is new. Property rows are added, edited or deleted through a grid; adding
 * and editing open a ccQueueListenerProperty child part on the same dataset through the manager's
 * viewer. Choosing a listener definition sets the service file and can load a plugin control.
 * Manager must be set before Loaded, which reads _manager._payload.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using Telerik.Windows.Controls;
using System;
using System.ComponentModel;

namespace BRIVOVEX.Core.Queue.Admin
{
    public partial class ccQueueListener : UserControl, IPart, ISupportValidationFocus
    {
        #region "Private Members"

        /// <summary>
        /// Set through Manager and cleared by ClosePart; dpListeners_LostFocus checks for null
        /// because focus can be lost after the part has closed.
        /// </summary>
        private QueueAdminManager _manager = null;

        /// <summary>
        /// View over the listener table; its current item is the row this part edits, as
        /// GetCurrentRow returns it.
        /// </summary>
        private System.Windows.Data.CollectionViewSource _cvsQueueListener = null;
        /// <summary>
        /// View over the property rows; delete and edit act on its current item.
        /// </summary>
        private System.Windows.Data.CollectionViewSource _cvsQueueListenerProps = null;

        private QueueAdminPayload _payload = null;
        /// <summary>
        /// Records the listener row's state so CancelPart can roll it back; it is disposed in
        /// ClosePart.
        /// </summary>
        private CancelTracker _cancelTracker = null;
        #endregion


        public ccQueueListener()
        {
            // In the designer this skips InitializeComponent and the resource lookups, so the view
            // source fields stay null.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            InitializeComponent();

            _cvsQueueListener = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsQueueListener");
            _cvsQueueListenerProps = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsQueueListenerProps");
        }
        private void ccQueueListener_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; the guard keeps
            // the first tracker as the one CancelPart rolls back to.
            if (_isLoaded) return;

            DataSetHelper.SetPartView(this, _cvsQueueListener);
            _payload = _manager._payload;

            // Any earlier tracker is disposed before it is replaced.
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            _manager.Viewer.ResizePart(this);

            _isLoaded = true;
        }

        #region "Properties"
        private string _title = "Queue Listener";
        /// <summary>
        /// Returns this part's own flag, which is set at the end of the first Loaded.
        /// </summary>
        public bool IsLoaded { get { return _isLoaded; } }
        private bool _isLoaded = false;
        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                // Subscribers are told on every assignment, even when the value is unchanged.
                if (PartTitleChanged != null) PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get { return _manager; }
            // The cast throws InvalidCastException for any manager that is not a
            // QueueAdminManager.
            set { _manager = (QueueAdminManager)value; }
        }

        /// <summary>
        /// Set by whoever opens the part; CancelPart reads it to choose between deleting the row
        /// and rolling it back.
        /// </summary>
        public bool IsNewRow
        {
            get;
            set;
        }

        #endregion

        #region "Interface Overrides"

        public bool ClosePart()
        {
            // Returns true on every call, so closing is never blocked.
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        public void CancelPart()
        {
            // A new row has no earlier state to restore, so cancelling removes it instead.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Finds the queue definition by the service file text and adds a row with an empty value
        /// for each required property definition.
        /// </summary>
        private void cmdAddRequiredProps_Click(object sender, RoutedEventArgs e)
        {
            if (txtServiceFile.Text == "")
            {
                MsgBox.Show("There is no service file specified for this listener.", "No Service File", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // Starts as an empty array so the length check below holds when no definition is
                // found.
                Property[] props = new Property[0];

                QueueDefinition queueDef = QueueDefinition.GetQueueDefByServiceFile(txtServiceFile.Text);
                if (queueDef != null)
                {
                    props = queueDef.PropertyDefinitions;
                }

                // One message covers both an unknown service file and a definition with no
                // property definitions.
                if (queueDef == null || props.Length == 0)
                {
                    MsgBox.Show("There are no properties for the specified listener.", "No Listener Properties", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // The query is deferred: Count() runs it once and the foreach runs it again.
                    var reqProps = from x in props
                                   where x.IsRequired == true
                                   select x;

                    if (reqProps.Count() == 0)
                    {
                        MsgBox.Show("There are no required properties for the specified listener.", "No Required Properties", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        foreach (var def in reqProps)
                        {
                            // Deleted rows are excluded so a name that was removed can be added
                            // again. Names this listener already has are skipped, so clicking twice adds nothing
                            // more.
                            dsdQueueAdmin.Q_QueueListenerRow listenerRow = GetCurrentRow();
                            if (_payload.QueueDataSet.Q_QueueListenerProperty.Where(x => x.RowState != System.Data.DataRowState.Deleted && x.Name == def.Name && x.Q_QueueListenerRow == listenerRow).Count() == 0)
                                _payload.QueueDataSet.Q_QueueListenerProperty.AddQ_QueueListenerPropertyRow(GetCurrentRow(), def.Name, "");
                        }
                    }


                }
            }
        }
        private void cmdAddPropertyLine_Click(object sender, RoutedEventArgs e)
        {
            AddQueueListenerProperty();
        }
        private void cmdEditPropertyLine_Click(object sender, RoutedEventArgs e)
        {
            EditListenerProp();
        }
        private void cmdDeletePropertyLine_Click(object sender, RoutedEventArgs e)
        {

            // Reads the grid's current property row; nothing is selected when it is null.
            dsdQueueAdmin.Q_QueueListenerPropertyRow row = DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueListenerPropertyRow>(_cvsQueueListenerProps);

            if (row == null) return;

            // DataRow.Delete marks an existing row as Deleted for the next save, but detaches a
            // row that was added and not yet accepted.
            row.Delete();
        }
        private void grdQueueListenerProps_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click counts only when it starts inside a grid row, so clicks on headers or
            // empty space open no editor.
            if (((FrameworkElement)e.OriginalSource).ParentOfType<Telerik.Windows.Controls.GridView.GridViewRow>() == null) return;

            System.Data.DataRowView drCurrent = (System.Data.DataRowView)grdQueueListenerProps.SelectedItem;
            if (drCurrent == null) return;

            EditListenerProp();
        }

        private void dpListeners_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_manager == null) return; // dies when editor closes

            // The visibility is kept from entry so the viewer is resized only when it changes:
            // collapsed to visible, or visible to collapsed.
            bool visIsCollapsedOnEntry = (QueueListenerPlugin.Visibility == Visibility.Collapsed);

            // Clearing the picker hides the plugin but leaves the row's ServiceFile as it was.
            if (dpListeners.Text == "")
            {
                QueueListenerPlugin.Visibility = Visibility.Collapsed;
                QueueListenerPlugin.Content = null;

                if (!visIsCollapsedOnEntry)
                    _manager.Viewer.ResizePart(this);
                return;
            }

            QueueDefinition def = (QueueDefinition)dpListeners.ObjectData;

            // With no definition the handler returns before the events are unbound, so they stay
            // bound.
            if (def == null) return;

            // The ServiceFile write and the plugin swap happen between UnBind_QueueListenerEvents
            // and Bind_QueueListenerEvents.
            _manager.UnBind_QueueListenerEvents();

            GetCurrentRow().ServiceFile = def.WCFServiceFile;

            // A plugin is loaded only when the definition names a plugin type.
            if (def.PluginTypeName != null && def.PluginTypeName != string.Empty)
            {
                try
                {                    
                    QueueListenerPluginHeader.Text = def.PluginHeader;

                    // Type.GetType returns null for a type name it cannot resolve, and
                    // Activator.CreateInstance then throws; the catch below hides the plugin area.
                    QueueListenerPlugin.Content = Activator.CreateInstance(Type.GetType(def.PluginTypeName));
                    QueueListenerPlugin.Visibility = Visibility.Visible;

                    if (visIsCollapsedOnEntry)
                        _manager.Viewer.ResizePart(this);

                }
                catch
                {
                    // A failure hides and clears the plugin area, whatever the error.
                    QueueListenerPlugin.Visibility = Visibility.Collapsed;
                    QueueListenerPlugin.Content = null;

                    if (!visIsCollapsedOnEntry)
                        _manager.Viewer.ResizePart(this);
                }
            }
            else
            {
                QueueListenerPlugin.Visibility = Visibility.Collapsed;
                QueueListenerPlugin.Content = null;

                if (!visIsCollapsedOnEntry)
                    _manager.Viewer.ResizePart(this);
            }

            _manager.Bind_QueueListenerEvents();
        }
        #endregion

        #region "Generic Methods"
        /// <summary>
        /// Returns the listener view's current item; RefreshValidationFocus checks the result for
        /// null.
        /// </summary>
        public dsdQueueAdmin.Q_QueueListenerRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueListenerRow>(_cvsQueueListener);
        }

        private void EditListenerProp()
        {
            dsdQueueAdmin.Q_QueueListenerPropertyRow row = DataSetHelper.GetDataRowFromViewSource<dsdQueueAdmin.Q_QueueListenerPropertyRow>(_cvsQueueListenerProps);
            if (row == null) return;

            ShowListenerPropertyPart(row, false);
        }
        private void AddQueueListenerProperty()
        {
            // The row is added before the child part opens and is marked new there, so cancelling
            // the child deletes it.
            dsdQueueAdmin.Q_QueueListenerPropertyRow row = _payload.QueueDataSet.Q_QueueListenerProperty.AddQ_QueueListenerPropertyRow(GetCurrentRow(), "", "");

            ShowListenerPropertyPart(row, true);
        }
        /// <summary>
        /// The child shares this Manager and gets the row as DataContext; existing rows show their
        /// ID in the title.
        /// </summary>
        private ccQueueListenerProperty ShowListenerPropertyPart(dsdQueueAdmin.Q_QueueListenerPropertyRow ListenerPropRow, bool isNewRow)
        {
            ccQueueListenerProperty part = new ccQueueListenerProperty();
            part.Manager = this.Manager;
            part.IsNewRow = isNewRow;
            part.DataContext = ListenerPropRow;

            if (isNewRow)
                part.PartTitle = "New Queue Listener Property";
            else
                part.PartTitle = string.Format("Queue Listener Property  -  ID: {0}", ListenerPropRow.QueueListenerPropertyID);

            _manager.Viewer.ShowPart(part, MessageBoxButton.OKCancel, MessageBoxResult.None, false);

            // Returned so RefreshValidationFocus can pass the validation reference on to the child
            // part.
            return part;
        }
        #endregion

        #region "Validation Notification and Handling"

        /// <summary>
        /// Kept so RefreshValidationFocus can be run again with the last reference.
        /// </summary>
        private BRIVOVEX.Core.DataManager.dsdValidation.ValidationRefRow _lastValRefRow = null;

        public void SetFocusToValidation(BRIVOVEX.Core.DataManager.dsdValidation.ValidationRefRow valRefRow)
        {
            _lastValRefRow = valRefRow;

            RefreshValidationFocus();
        }

        public void RefreshValidationFocus()
        {
            dsdQueueAdmin.Q_QueueListenerRow MainRow = GetCurrentRow();
            dsdQueueAdmin.Q_QueueListenerPropertyRow PropRow = null;

            if (_lastValRefRow == null || MainRow == null) return;

            // Any table name other than Q_QueueListenerProperty flags the field on the listener
            // row.
            switch (_lastValRefRow.TableName)
            {
                case "Q_QueueListenerProperty":
                    // RowOrdinal picks the property row by its position in the whole property
                    // table.
                    PropRow = DataSetHelper.GetRowByIndex(_payload.QueueDataSet.Q_QueueListenerProperty, _lastValRefRow.RowOrdinal);
                    PropRow.FocusFields[_lastValRefRow.ColumnName] = true;
                    break;
                case "Q_QueueListener":
                default:
                    MainRow.FocusFields[_lastValRefRow.ColumnName] = true;
                    break;
            }

            if (PropRow != null)
            {
                ccQueueListenerProperty part = _manager.Viewer.GetOpenPartOfType<ccQueueListenerProperty>();
                // An open child part is reused only when it already shows this row; otherwise the
                // children are closed and a new part is opened.
                if (part == null || part.GetCurrentRow() != PropRow)
                {
                    // If the child parts refuse to close, no focus is moved.
                    if (!_manager.Viewer.CloseChildParts(this, false)) return;
                    part = ShowListenerPropertyPart(PropRow, false);
                }

                part.SetFocusToValidation(_lastValRefRow);
            }
        }

        #endregion
    }
}
