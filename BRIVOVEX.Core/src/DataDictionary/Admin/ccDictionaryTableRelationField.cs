/*
 * Edits one DictionaryTableRelationField row, a pair of fields inside a relation, in a WPF part
 * driven through IPart. Once Manager is set, the one-time Loaded handler binds the main view,
 * hooks RowChanged on the pair table and starts a CancelTracker on the current row. It also fills
 * the two field combo boxes from the tables at each end of the owning relation. CancelPart deletes
 * a new pair or rolls an existing one back, and ClosePart unhooks the event and releases the
 * tracker, manager and table.
 */
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using System;
using System.Windows.Controls;

namespace BRIVOVEX.Core.DataDictionary.Admin
{
    public partial class ccDictionaryTableRelationField : UserControl, IPart
    {
        
        private DictionaryManager _manager;
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;
        private dsdDictionary.DictionaryTableRelationFieldDataTable _data;
        private string _title = "Dictionary Table Relationship Fields";
        /// <summary>
        /// Loaded can fire again when the control is reattached, and this flag keeps the combo box
        /// sources from being rebuilt.
        /// </summary>
        private bool _isLoaded = false;

        public ccDictionaryTableRelationField()
        {
            InitializeComponent();

            this.Loaded += new System.Windows.RoutedEventHandler(ccDictionaryTableRelationField_Loaded);
        }

        public bool ClosePart()
        {
            // _data is set only in the Loaded handler, and a new delegate for the same method and
            // target removes the one added there.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(DictionaryTableRelationField_RowChanged);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
            _data = null;

            return true;
        }

        private void ccDictionaryTableRelationField_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            // Set main dictionaryTableRelationField view
            DataSetHelper.SetPartView(this, this.FindResource("cvsDictionaryTableRelationField") as System.Windows.Data.CollectionViewSource);

            // Get DataTable and register event handlers
            _data = _manager.Data.DictionaryTableRelationField;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(DictionaryTableRelationField_RowChanged);

            // Setup undo
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // Any previous tracker is disposed first so that one tracker stays on the row, and
            // Rollback restores the state captured at StartTracking.
            _cancelTracker = new BRIVOVEX.Core.Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            // Set view for parent table fields combobox
            DataSetHelper.SetDataSource(this.FindResource("cvsParentTableFields"), GetCurrentRow().DictionaryTableRelationRow.DictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable.GetDictionaryTableFieldRows());

            // Set view for child table fields combobox
            DataSetHelper.SetDataSource(this.FindResource("cvsChildTableFields"), GetCurrentRow().DictionaryTableRelationRow.DictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable1.GetDictionaryTableFieldRows());
        }

        private void DictionaryTableRelationField_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            // The main view is reset only when the pair on display is committed.
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsDictionaryTableRelationField") as System.Windows.Data.CollectionViewSource);
        }

        public dsdDictionary.DictionaryTableRelationFieldRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDictionary.DictionaryTableRelationFieldRow>(this.FindResource("cvsDictionaryTableRelationField") as System.Windows.Data.CollectionViewSource);
        }

        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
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
            set { _manager = (DictionaryManager)value; }
        }

        public bool IsNewRow { get; set; }

        public void CancelPart()
        {
            // A pair created for this part is deleted rather than rolled back.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
    }
}
