/*
 * Edits one DictionaryTableRole row in a WPF part driven through IPart. With Manager set first,
 * the one-time Loaded handler binds the main view, hooks RowChanged on the role table and starts a
 * CancelTracker on the current row. CancelPart deletes a new role row or rolls an existing one
 * back to its tracked values. ClosePart unhooks the event and releases the tracker, manager and
 * table before returning true.
 */
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.DataDictionary.Admin
{
    public partial class ccDictionaryTableRole : UserControl, IPart
    {
        
        /// <summary>
        /// The Manager setter casts to DictionaryManager, so any other ManagerBase type throws
        /// InvalidCastException.
        /// </summary>
        private DictionaryManager _manager;
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;
        private dsdDictionary.DictionaryTableRoleDataTable _data;
        private string _title = "Dictionary Table Roles";
        private bool _isLoaded = false;

        public ccDictionaryTableRole()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ccDictionaryTableRole_Loaded);
        }

        public bool ClosePart()
        {
            // _data is assigned only in the Loaded handler, and an equal delegate built here
            // removes the one added there.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(DictionaryTableRole_RowChanged);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
            _data = null;

            return true;
        }

        private void ccDictionaryTableRole_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            // Set main dictionaryTableRole view
            DataSetHelper.SetPartView(this, this.FindResource("cvsDictionaryTableRole") as System.Windows.Data.CollectionViewSource);

            // Get DataTable and register event handlers
            _data = _manager.Data.DictionaryTableRole;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(DictionaryTableRole_RowChanged);

            // Setup undo
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // Only one tracker watches the row, so any earlier one is disposed before a new one
            // starts.
            _cancelTracker = new BRIVOVEX.Core.Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();                        
        }

        private void DictionaryTableRole_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            // A commit of the role on display resets the main view, and commits of other roles are
            // ignored.
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsDictionaryTableRole") as System.Windows.Data.CollectionViewSource);
        }

        public dsdDictionary.DictionaryTableRoleRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDictionary.DictionaryTableRoleRow>(this.FindResource("cvsDictionaryTableRole") as System.Windows.Data.CollectionViewSource);
        }

        public event System.EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                // The event is raised on every set, even when the title is unchanged.
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new System.EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get { return _manager; }
            set { _manager = (DictionaryManager)value; }
        }

        public bool IsNewRow { get; set; }

        public void CancelPart()
        {
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
    }
}
