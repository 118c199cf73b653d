/*
 * Editor manager for one queue definition: a dsdQueueAdmin held in _payload together with its lock
 * token and the server's findings. Create, Open or Copy fills _payload, hooks the ColumnChanged
 * handler onto the listener and processor tables, then launches the viewer; each refuses to start
 * while _payload is already set. Save sends the payload through IQueueAdmin and merges the
 * server's rows back while the handler is unhooked. Close releases the server-side queue and
 * unhooks the handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Validations;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// Holds one queue definition per instance (new, opened or copied from another queue) and shows
    /// it in a viewer: the first listener as the main part, the other listeners and the processors
    /// above it. Saves it through IQueueAdmin and releases its lock on close.
    /// </summary>
    public class QueueAdminManager : ManagerBase, ISupportCreate, ISupportOpen, ISupportClose, ISupportSave
    {
        /// <summary>
        /// Null until Create, Open or Copy succeeds. Close leaves it set, so the entry methods
        /// refuse a second queue on the same instance.
        /// </summary>
        internal QueueAdminPayload _payload;
        private ValidationHelper _valHelper = new ValidationHelper();

        public QueueAdminManager()
        {
        }

        /// <summary>
        /// Set by each entry method. When true, Save refuses, HasChanges reports false, and Close
        /// skips CloseQueue unless a lock token is held.
        /// </summary>
        public bool ReadOnly { get; set; }

        #region Viewer

        public override void LaunchViewer()
        {
            // The viewer is created first because ConvertAndSetViewerValidations does nothing
            // while Viewer is null.
            Viewer = new PopupViewerLight(this);
            ConvertAndSetViewerValidations();

            List<IPart> parts = new List<IPart>();
            // Listeners are collected before processors, so the first listener becomes the main
            // part, or the first processor if there is no listener. A new queue from Create shows
            // its listener as main and its processor above it.
            foreach (dsdQueueAdmin.Q_QueueListenerRow row in _payload.QueueDataSet.Q_QueueListener)
            {
                ccQueueListener part = new ccQueueListener();
                // Copy marks every row Added, so a copied queue shows every part as new.
                part.IsNewRow = row.RowState == DataRowState.Added;
                part.DataContext = row;
                part.PartTitle = part.IsNewRow ? "New Queue Listener" : string.Format("Queue Listener  -  ID: {0}", row.QueueListenerID);
                parts.Add(part);
            }
            foreach (dsdQueueAdmin.Q_QueueProcessorRow row in _payload.QueueDataSet.Q_QueueProcessor)
            {
                ccQueueProcessor part = new ccQueueProcessor();
                part.IsNewRow = row.RowState == DataRowState.Added;
                part.DataContext = row;
                part.PartTitle = part.IsNewRow ? "New Queue Processor" : string.Format("Queue Processor  -  ID: {0}", row.QueueProcessorID);
                parts.Add(part);
            }

            // A queue without any listener or processor has nothing to edit.
            if (parts.Count == 0)
                return;

            parts[0].Manager = this;
            Viewer.Show(parts[0]);
            Viewer.DirtyMainWindow(_payload.QueueDataSet);
            Viewer.SetWatermark(ReadOnly ? "READ ONLY" : "");
            Viewer.ResizeMainWindow();
            Viewer.MinimizeValidationWindow();

            // The other parts stack above the main one; each closes with OK or Cancel.
            foreach (IPart part in parts.Skip(1))
                ShowPart(part);
        }

        #endregion

        #region Create, Open, Copy

        public void Create()
        {
            // Unlike Open, which shows a message, a second Create throws.
            if (_payload != null)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            _payload = new QueueAdminPayload();
            _payload.LockToken = "";
            _payload.QueueDataSet = new dsdQueueAdmin();
            _payload.ValidationList = new ValidationCollection();

            // A new queue starts disabled, with one listener and one processor.
            DataRow queue = DataSetHelper.AddRow(_payload.QueueDataSet.Q_Queue);
            DataSetHelper.AddRow(_payload.QueueDataSet.Q_QueueListener, queue);
            DataSetHelper.AddRow(_payload.QueueDataSet.Q_QueueProcessor, queue);

            ReadOnly = false;

            // The handlers go on only after _payload holds the dataset they attach to, and before
            // the viewer shows parts bound to its rows.
            Bind_QueueListenerEvents();
            Bind_QueueProcessorEvents();
            LaunchViewer();
        }

        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            if (_payload != null)
            {
                MsgBox.Show("Cannot open the queue since another queue has not been closed.", "Open Queue Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (Args.Length == 0)
            {
                MsgBox.Show("No Queue ID supplied - cannot open a queue.", "Open Queue Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Convert.ToInt64 accepts a number or a numeric string such as "42"; other text throws
            // a FormatException.
            long queueID = Convert.ToInt64(Args[0]);
            ReadOnly = OpenForReadOnly;

            IQueueAdmin proxy = WCF.Create<IQueueAdmin>();
            QueueAdminPayload payload = proxy.LoadQueue(Cache.SessionToken, queueID, OpenForReadOnly);

            // A queue being edited elsewhere can only be opened as a read-only copy.
            ValidationPayload locked = payload.ValidationList.ValidationItems.FirstOrDefault(x => x.ValidationKey == "Locked");
            if (locked != null)
            {
                // Clears any wait cursor so the question is answered with a normal pointer.
                Mouse.OverrideCursor = null;
                if (MsgBox.Show(locked.ValidationText + "\r\n\r\nDo you wish to open a read-only copy of the queue?", "Open as Read-Only",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                ReadOnly = true;
                // Reloads as read-only; the first payload, with its lock finding, is dropped.
                payload = proxy.LoadQueue(Cache.SessionToken, queueID, true);
            }

            _payload = payload;

            Bind_QueueListenerEvents();
            Bind_QueueProcessorEvents();
            LaunchViewer();
        }

        /// <summary>
        /// Opens a new queue made from the given one: its rows get new IDs (the child rows follow
        /// through the relations) and are all marked Added, so that saving inserts a copy.
        /// </summary>
        public void Copy(long queueID)
        {
            if (_payload != null)
                throw new ApplicationException("You must close the current document prior to creating a new one.");

            // The source is loaded with the same third argument that Open passes for a read-only
            // copy.
            QueueAdminPayload payload = WCF.Create<IQueueAdmin>().LoadQueue(Cache.SessionToken, queueID, true);
            dsdQueueAdmin data = payload.QueueDataSet;

            DataSetHelper.DefaultColumns(data.Q_Queue, data.Q_Queue.Columns["QueueID"]);
            DataSetHelper.DefaultColumns(data.Q_QueueListener, data.Q_QueueListener.Columns["QueueListenerID"]);
            DataSetHelper.DefaultColumns(data.Q_QueueProcessor, data.Q_QueueProcessor.Columns["QueueProcessorID"]);
            DataSetHelper.DefaultColumns(data.Q_QueueListenerProperty, data.Q_QueueListenerProperty.Columns["QueueListenerPropertyID"]);
            DataSetHelper.DefaultColumns(data.Q_QueueProcessorProperty, data.Q_QueueProcessorProperty.Columns["QueueProcessorPropertyID"]);
            DataSetHelper.SetAdded(data);

            _payload = new QueueAdminPayload();
            // The copy starts with no lock token. Close still calls CloseQueue for it because
            // ReadOnly is false.
            _payload.LockToken = "";
            _payload.QueueDataSet = data;
            _payload.ValidationList = new ValidationCollection();

            ReadOnly = false;

            Bind_QueueListenerEvents();
            Bind_QueueProcessorEvents();
            LaunchViewer();
        }

        #endregion

        #region Save, Close

        public bool HasChanges()
        {
            // There is nothing to save for a read-only view or before a queue is open.
            if (ReadOnly || _payload == null)
                return false;

            return _payload.QueueDataSet.HasChanges();
        }

        /// <summary>
        /// Sends the whole queue to the server. Error findings stop the save before the merge and are
        /// shown in the viewer; otherwise the server's rows (with their new IDs) are merged back.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            if (ReadOnly)
            {
                MsgBox.Show("This queue is in \"Read Only\" mode and can NOT be saved.", "Unable to Save", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                Viewer.IsBusy = true;

                // The whole payload goes to the server, including its lock token and current
                // findings.
                QueueAdminPayload saved = WCF.Create<IQueueAdmin>().SaveQueue(Cache.SessionToken, _payload, false);
                // The findings are stored before the error check so the viewer can show them on
                // either path.
                _payload.ValidationList = saved.ValidationList;

                // Only Error findings stop the save. With warnings alone, the rows are merged,
                // true is returned, and the validation window opens with the warnings.
                if (saved.ValidationList.ValidationItems.Any(x => x.ValidationLevel == ValidationType.Error))
                {
                    ConvertAndSetViewerValidations();
                    Viewer.ShowValidationWindow();
                    // The local rows keep their pending changes, so the user can fix them and save
                    // again.
                    return false;
                }

                // The merge changes column values. With the handler still hooked, each change
                // could clear findings that were just received.
                UnBind_QueueListenerEvents();
                UnBind_QueueProcessorEvents();

                DataSetMerge.MergeDataSet(saved.QueueDataSet, _payload.QueueDataSet);
                // After this call every row is Unchanged, so HasChanges reports false until the
                // next edit.
                _payload.QueueDataSet.AcceptChanges();

                Bind_QueueListenerEvents();
                Bind_QueueProcessorEvents();

                // Close checks this token to decide whether a read-only queue must be released.
                _payload.LockToken = saved.LockToken;

                ConvertAndSetViewerValidations();
                if (_payload.ValidationList.ValidationItems.Count == 0)
                    Viewer.MinimizeValidationWindow();
                else
                    Viewer.ShowValidationWindow();

                return true;
            }
            finally
            {
                // Runs even when the service call throws, so the viewer and cursor do not stay
                // busy.
                Viewer.IsBusy = false;
                Mouse.OverrideCursor = null;
            }
        }

        public override bool Close()
        {
            // Editable queues always call CloseQueue, even with the empty token set by Create or
            // Copy. A read-only queue calls it only when it holds a token.
            if (!ReadOnly || (_payload.LockToken != null && _payload.LockToken.Length > 0))
                WCF.Create<IQueueAdmin>().CloseQueue(Cache.SessionToken, _payload);

            UnBind_QueueListenerEvents();
            UnBind_QueueProcessorEvents();
            return true;
        }

        #endregion

        #region Validation

        private void ConvertAndSetViewerValidations()
        {
            if (Viewer != null)
                Viewer.SetValidationData(_valHelper.FormatValidations(_payload.QueueDataSet, _payload.ValidationList, "BRIVOVEX", "QueueAdmin", ""), true);
        }

        public void Bind_QueueListenerEvents()
        {
            // Each call adds one more subscription, so binds and unbinds must stay paired or the
            // handler runs twice per change.
            _payload.QueueDataSet.Q_QueueListener.ColumnChanged += Queue_ColumnChanged;
        }

        public void UnBind_QueueListenerEvents()
        {
            _payload.QueueDataSet.Q_QueueListener.ColumnChanged -= Queue_ColumnChanged;
        }

        public void Bind_QueueProcessorEvents()
        {
            _payload.QueueDataSet.Q_QueueProcessor.ColumnChanged += Queue_ColumnChanged;
        }

        public void UnBind_QueueProcessorEvents()
        {
            _payload.QueueDataSet.Q_QueueProcessor.ColumnChanged -= Queue_ColumnChanged;
        }

        /// <summary>
        /// An edited field drops the server's findings on it, and the viewer's list follows.
        /// </summary>
        private void Queue_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // The check is by table and column name, not by row. A finding on Q_QueueListener
            // BatchSize lets an edit of BatchSize in any listener row through, while editing
            // EndPoint leaves the list alone. Only the listener and processor tables are hooked,
            // so edits to other tables never clear findings.
            if (!_payload.ValidationList.ValidationItems.Any(x => x.TableName == e.Row.Table.TableName && x.ColumnName == e.Column.ColumnName))
                return;

            _payload.ValidationList.ClearValidation(e.Row, e.Column.ColumnName);
            ConvertAndSetViewerValidations();
        }

        #endregion
    }
}
