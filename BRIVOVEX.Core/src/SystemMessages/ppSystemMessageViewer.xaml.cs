/*
 * Read-only display part for one system message row, which it takes from its DataContext when
 * loaded. The row's RTF body is shown in the rich text box. The "don't show" box starts from
 * DoNotShowSystemMessage, which the caller sets before load. On OK, view-log records are written
 * or deleted only if the box was changed, and then the manager's viewer closes the part.
 * CancelPart does nothing.
 */
using System;
using System.Linq;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// Interaction logic for ppSystemMessageViewer.xaml
    /// </summary>
    public partial class ppSystemMessageViewer : System.Windows.Controls.UserControl, BRIVOVEX.Core.Part.IPart
    {
        #region Constructor

        public ppSystemMessageViewer()
        {
            this.InitializeComponent();
            // The resource is looked up after InitializeComponent, which loads the XAML resources.
            // FindResource throws if the key is missing.
            this.Loaded += new System.Windows.RoutedEventHandler(UserControl_Loaded);

            // Find the designated resource used for this UserControl
            _cvsSystemMessage = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsSystemMessage");
        }

        #endregion

        #region Variables

        private string _title = "System Message";
        private bool _isLoaded = false;

        private SystemMessageManager _manager;
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;

        private System.Windows.Data.CollectionViewSource _cvsSystemMessage;

        private dsdSystemMessageSimple.SystemMessageRow _row;

        private bool _doNotShowSystemMessage = false;

        #endregion

        #region UserControl Events
        void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The guard and the unsubscribe below make this setup run once, even if the control is
            // loaded again.
            if (_isLoaded)
                return;

            _isLoaded = true;
            this.Loaded -= new System.Windows.RoutedEventHandler(UserControl_Loaded);

            // The DataContext must be a SystemMessageRow or null. Any other type throws
            // InvalidCastException.
            _row = (dsdSystemMessageSimple.SystemMessageRow)this.DataContext;

            BRIVOVEX.Core.Utility.DataSetHelper.SetPartView(this, _cvsSystemMessage);

            // A null row leaves the document empty. An empty message keeps the designer's
            // document, and invalid RTF is ignored.
            if (_row != null)
            {
                string message = _row.Message;

                // set the richtextbox document from the message of the row
                try
                {
                    if (message != null && message.Length > 0)
                        rrtbMessage.Document = new Telerik.Windows.Documents.FormatProviders.Rtf.RtfFormatProvider().Import(message);
                }
                catch
                {
                    // do nothing if the document was invalid
                }
            }

            // Applied last, so the value set through DoNotShowSystemMessage before load is what
            // the user sees.
            chkDontShow.IsChecked = this._doNotShowSystemMessage;
        }

        #endregion

        /// <summary>
        /// Also the baseline that btnOK_Click compares the checkbox against to decide whether
        /// anything changed.
        /// </summary>
        public bool DoNotShowSystemMessage
        {
            get { return _doNotShowSystemMessage; }
            set { _doNotShowSystemMessage = value; }
        }

        #region Implementation of IPart

        public event System.EventHandler PartTitleChanged;
        public string PartTitle {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get { return _manager; }
            set { _manager = (SystemMessageManager)value; }
        }
        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;

            // Always returns true, so closing is never vetoed.
            return true;
        }

        public void CancelPart()
        {
        }
        #endregion

        #region Controls events
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // update the viewer log if the chkDontShow has changed
            if (chkDontShow.IsChecked != this._doNotShowSystemMessage)
            {
                this.UpdateViewLog();
            }

            _manager.Viewer.ClosePart(this, false);
        }

        private void UpdateViewLog()
        {
            dsdSystemMessageViewLog ds = new dsdSystemMessageViewLog();

            // Ticked adds one row for the session's first user, holding this message's ID, the
            // ModifiedOn the user saw, and the current time twice. Unticked asks the manager to
            // delete this message's view-log records.
            if ((bool)chkDontShow.IsChecked)
            {
                dsdSystemMessageViewLog.SystemMessageViewLogRow row =
                    ds.SystemMessageViewLog.AddSystemMessageViewLogRow(
                        BRIVOVEX.Core.Utility.Cache.GetSessionInfo().User[0].UserID,
                        _row.SystemMessageID,
                        _row.ModifiedOn,
                        System.DateTime.Now,
                        System.DateTime.Now);

                _manager.AddViewLogRecord(ds);
            }
            else
            {
                _manager.DeleteViewLogRecords(_row.SystemMessageID);
            }
        }

#endregion
    }
}
