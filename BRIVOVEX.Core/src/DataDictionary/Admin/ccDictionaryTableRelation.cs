/*
 * Edits one DictionaryTableRelation row in a WPF part driven through IPart, and lists, adds, opens
 * and deletes the field pairs that belong to it. After Manager is set, the one-time Loaded handler
 * binds all dictionary tables, the main relation view and a parent-field lookup, hooks RowChanged
 * on the relation table and starts a CancelTracker on the current row. Adding or editing a pair
 * hands that row to the manager's ShowPartByDataRow. CancelPart and ClosePart follow the same
 * delete-or-rollback and unhook-and-release steps as the other dictionary parts.
 */
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIVOVEX.Core.DataDictionary.Admin
{
    public partial class ccDictionaryTableRelation : UserControl, IPart
    {
        
        private DictionaryManager _manager;
        private BRIVOVEX.Core.Utility.Undo.CancelTracker _cancelTracker;
        private dsdDictionary.DictionaryTableRelationDataTable _data;
        private string _title = "Dictionary Table Relationships";
        /// <summary>
        /// This flag guards the Loaded handler, which WPF may raise more than once, so the lookups,
        /// event hook and tracker are set up only once.
        /// </summary>
        private bool _isLoaded = false;

        public ccDictionaryTableRelation()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ccDictionaryTableRelation_Loaded);
        }

        public bool ClosePart()
        {
            // _data is set only in the Loaded handler, and the delegate built here matches the one
            // added there by target and method.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(DictionaryTableRelation_RowChanged);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
            _data = null;

            return true;
        }

        private void ccDictionaryTableRelation_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            // Populate DictionaryTables
            DataSetHelper.SetDataSource(this.FindResource("cvsDictionaryTables"), _manager.Data.DictionaryTable);

            // Set main dictionaryTableRelation view
            DataSetHelper.SetPartView(this, this.FindResource("cvsDictionaryTableRelation") as System.Windows.Data.CollectionViewSource);

            // Set view for parent field lookup
            DataSetHelper.SetDataSource(this.FindResource("cvsDictionaryTableFieldsParent"), _manager.Data.DictionaryTableField.Where(x => x.DictionaryTableID == GetCurrentRow().ParentDictionaryTableID));

            // Get DataTable and register event handlers
            _data = _manager.Data.DictionaryTableRelation;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(DictionaryTableRelation_RowChanged);

            // Setup undo
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // One tracker is kept per control: any earlier one is disposed first, and the state
            // captured when tracking starts is what Rollback restores.
            _cancelTracker = new BRIVOVEX.Core.Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();                        
        }

        private void DictionaryTableRelation_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            // Only a commit of the relation on display resets the main view, and changes to other
            // relations pass through.
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsDictionaryTableRelation") as System.Windows.Data.CollectionViewSource);
        }

        public dsdDictionary.DictionaryTableRelationRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDictionary.DictionaryTableRelationRow>(this.FindResource("cvsDictionaryTableRelation") as System.Windows.Data.CollectionViewSource);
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
            // A relation added for this part is deleted, and an existing one is rolled back to its
            // tracked values.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        private void btnAddDictionaryTableRelationField_Click(object sender, RoutedEventArgs e)
        {
            // The new pair defaults to the first field of the table reached by
            // FK_DictionaryTableRelation_DictionaryTable and the second field of the table reached
            // by FK_DictionaryTableRelation_DictionaryTable1, or its first when it has only one.
            // Each table needs at least one field, or the index throws.
            dsdDictionary.DictionaryTableFieldRow[] childFields = GetCurrentRow().DictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable1.GetDictionaryTableFieldRows();
            // Each GetCurrentRow call reads the view again, so the relation, its tables' fields
            // and the new pair all come from the row shown at click time.
            dsdDictionary.DictionaryTableRelationFieldRow row = _manager.Data.DictionaryTableRelationField.AddDictionaryTableRelationFieldRow(GetCurrentRow(), GetCurrentRow().DictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable.GetDictionaryTableFieldRows()[0], childFields[childFields.Length > 1 ? 1 : 0], "", "");

            // The new pair is shown with true, while the edit path passes false for an existing
            // row.
            _manager.ShowPartByDataRow(row, true);
        }

        private void grdDictionaryTableRelationField_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void btnEditDictionaryTableRelationField_Click(object sender, RoutedEventArgs e)
        {
            EditDictionaryTableRelationField();
        }

        private void EditDictionaryTableRelationField()
        {
            // SelectedItem is null when nothing is selected, and the handler then does nothing.
            System.Data.DataRowView drv = (System.Data.DataRowView) lstDictionaryTableRelationField.SelectedItem;
            if (drv == null)
                return;

            _manager.ShowPartByDataRow(drv.Row, false);
        }

        private void btnDeleteDictionaryTableRelationField_Click(object sender, RoutedEventArgs e)
        {
            System.Data.DataRowView drv = (System.Data.DataRowView) lstDictionaryTableRelationField.SelectedItem;
            if (drv == null)
                return;

            // Deleting through the DataRowView removes a pair that was never accepted and marks an
            // accepted one Deleted.
            drv.Delete();
        }
    }
}
