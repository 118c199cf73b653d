using System.Data;
using System.Linq;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// Shows one received system message in its own viewer, and records or clears the user's
    /// "do not show again" choice for it through ISystemMessage. Opened on a message ID, it edits
    /// that message in ppSystemMessage and saves it through the same service.
    /// </summary>
    public class SystemMessageManager : ManagerBase, ISupportOpen, ISupportSave
    {
        private dsdSystemMessageSimple.SystemMessageRow _message;

        public SystemMessageManager()
        {
        }

        /// <summary>
        /// Picks the message with the given ID out of the data set and shows it.
        /// </summary>
        public void DisplayMessage(dsdSystemMessageSimple SystemMessages, long SystemMessageID)
        {
            _message = SystemMessages.SystemMessage.First(x => x.SystemMessageID == SystemMessageID);
            LaunchViewer();
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            ppSystemMessageViewer part = new ppSystemMessageViewer();
            part.Manager = this;
            part.DataContext = _message;
            Viewer.Show(part);
        }

        /// <summary>
        /// Releases the lock of a message opened for editing; a shown message holds none.
        /// </summary>
        public override bool Close()
        {
            if (!ReadOnly && _payload != null && !string.IsNullOrEmpty(_payload.LockToken))
                WCF.Create<ISystemMessage>().UnlockSystemMessage(Cache.SessionToken, _payload.LockToken);
            return true;
        }

        public void AddViewLogRecord(dsdSystemMessageViewLog ViewLog)
        {
            WCF.Create<ISystemMessage>().AddSystemMessageViewLogRecord(Cache.SessionToken, ViewLog);
        }

        /// <summary>
        /// Removes the current user's view log records of the message.
        /// </summary>
        public void DeleteViewLogRecords(long SystemMessageID)
        {
            WCF.Create<ISystemMessage>().DeleteSystemMessageLogRecords(Cache.SessionToken, SystemMessageID, Cache.GetSessionInfo().User[0].UserID);
        }

        private SystemMessagePayload _payload;
        private bool _updateModifiedOn;

        /// <summary>
        /// The message being edited, as LoadSystemMessage returned it.
        /// </summary>
        public SystemMessagePayload Payload
        {
            get { return _payload; }
        }

        /// <summary>
        /// Set by the editor before Save: whether the server stamps the message's ModifiedOn.
        /// </summary>
        public bool UpdateModifiedOn
        {
            set { _updateModifiedOn = value; }
        }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// Loads message Args[0] (a boxed long), locked for editing unless read-only, and shows it
        /// in the editor.
        /// </summary>
        public void Open(bool OpenForReadOnly, params object[] Args)
        {
            ReadOnly = OpenForReadOnly;
            _payload = WCF.Create<ISystemMessage>().LoadSystemMessage(Cache.SessionToken, ReadOnly, (long)Args[0]);
            _payload.SystemMessageDataSet.AcceptChanges();
            ShowEditor();
        }

        private void ShowEditor()
        {
            Viewer = new PopupViewerLight(this);
            ppSystemMessage part = new ppSystemMessage();
            part.Manager = this;
            part.DataContext = _payload.SystemMessageDataSet.SystemMessage[0];
            Viewer.Show(part);
        }

        public bool HasChanges()
        {
            return _payload != null && _payload.SystemMessageDataSet.HasChanges();
        }

        /// <summary>
        /// Sends the message, keeping the lock. On server errors the rows get them and false is
        /// returned with the edits kept; otherwise the saved rows and the new lock token are taken in.
        /// </summary>
        public bool Save(bool IgnoreWarnings)
        {
            Unbind_AllValidationEvents();
            try
            {
                SystemMessagePayload saved = WCF.Create<ISystemMessage>().SaveSystemMessage(Cache.SessionToken, _payload, false, _updateModifiedOn);
                _payload.ValidationDataSet = saved.ValidationDataSet;

                if (saved.ValidationDataSet.HasValidationErrors())
                {
                    saved.ValidationDataSet.SetRowErrors(_payload.SystemMessageDataSet, true);
                    Viewer.SetValidationData(saved.ValidationDataSet, true);
                    return false;
                }

                DataSetMerge.MergeDataSet(saved.SystemMessageDataSet, _payload.SystemMessageDataSet);
                _payload.SystemMessageDataSet.AcceptChanges();
                _payload.LockToken = saved.LockToken;
                return true;
            }
            finally
            {
                Bind_AllValidationEvents();
            }
        }

        /// <summary>
        /// Shows the validations the server returned for the message.
        /// </summary>
        public void ValidateServer()
        {
            Viewer.SetValidationData(_payload.ValidationDataSet, true);
        }

        public void Bind_AllValidationEvents()
        {
            _payload.SystemMessageDataSet.SystemMessage.ColumnChanged += SystemMessage_ColumnChanged;
        }

        public void Unbind_AllValidationEvents()
        {
            _payload.SystemMessageDataSet.SystemMessage.ColumnChanged -= SystemMessage_ColumnChanged;
        }

        /// <summary>
        /// An edited column no longer carries the server's finding on it.
        /// </summary>
        private void SystemMessage_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            e.Row.SetColumnError(e.Column, null);
            _payload.ValidationDataSet.ClearValidation(e.Row, e.Column.ColumnName);
        }
    }
}
