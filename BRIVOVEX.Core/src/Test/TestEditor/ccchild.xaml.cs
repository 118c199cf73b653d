/*
 * Edits one child row as a part opened by TestManager, and manages that row's grandchildren. The
 * manager and DataContext are assigned only after construction. Loaded therefore binds the view,
 * subscribes to the child table's RowChanged and starts a cancel tracker on the current row, and
 * Unloaded releases all three so the control can load again. CancelPart either deletes a new row
 * or rolls back an existing one. The grandchild buttons create, open or delete rows, and the
 * manager opens a part for each row it is handed.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Test.TestEditor
{
    /// <summary>
    /// Interaction logic for ccChild.xaml
    /// </summary>
    public partial class ccChild : UserControl, Part.IPart
    {
        #region Members
        /// <summary>
        /// Set through Manager before the control loads; supplies the dataset and opens grandchild
        /// parts. ClosePart clears it.
        /// </summary>
        TestManager _manager;
        /// <summary>
        /// Snapshot of the current row taken on each Loaded, used by CancelPart to restore an
        /// existing row.
        /// </summary>
        Utility.Undo.CancelTracker _cancelTracker;
        /// <summary>
        /// Kept so Unloaded can detach the handler from the same table that Loaded attached it to.
        /// </summary>
        dsdTest.TEST_ChildDataTable _data;
        string _title = "Default Title";
        /// <summary>
        /// Stops Loaded from repeating its setup until Unloaded has reset it.
        /// </summary>
        bool _isLoaded = false;
        #endregion

        #region CTOR
        public ccChild()
        {
            this.InitializeComponent();
			
            // Setup cannot run in the constructor because Manager and DataContext are only set
            // after it returns.
            this.Loaded += new RoutedEventHandler(ccChild_Loaded);
            this.Unloaded += new RoutedEventHandler(ccChild_Unloaded);
        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// This clears the data; the manager stays until the part closes, so a later Loaded reads
        /// the data again.
        /// </summary>
        void ccChild_Unloaded(object sender, RoutedEventArgs e) {
            // A new delegate still removes the handler added in Loaded, because delegates compare
            // equal by target and method.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(TEST_Child_RowChanged);
            if(_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _data = null;
            _isLoaded = false;
        }

        private void ccChild_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // Without this guard, a second Loaded would subscribe RowChanged twice.
            if(_isLoaded) return;
            _isLoaded = true;

            //initialize things here
            DataSetHelper.SetPartView(this, this.FindResource("cvsTEST_Child"));
            // Needs Manager to be set by now; a null manager throws here.
            _data = _manager.Data.TEST_Child;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(TEST_Child_RowChanged);
            if(_cancelTracker != null) _cancelTracker.Dispose();
            // GetCurrentRow reads the same view source that SetPartView was given just above.
            _cancelTracker = new Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

        }

        private void TEST_Child_RowChanged(object sender, System.Data.DataRowChangeEventArgs e) {
            // Only a Commit of the row this part shows refreshes the view. For example,
            // AcceptChanges on the dataset raises Commit for each changed row, and only the
            // matching row resets the view.
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsTEST_Child"));
        }
        public dsdTest.TEST_ChildRow GetCurrentRow() {
            return (dsdTest.TEST_ChildRow)DataSetHelper.GetDataRowFromViewSource<dsdTest.TEST_ChildRow>(this.FindResource("cvsTEST_Child"));
        }

        #endregion

        #region IPart
        public event EventHandler PartTitleChanged;
        public string PartTitle { 
            get { return _title; } 
            set { 
                _title = value; 
                // Lets the host refresh the caption whenever the title changes.
                if(PartTitleChanged != null) PartTitleChanged.Invoke(this, new EventArgs()); 
            } 
        }
        public BRIVOVEX.Core.Manager.ManagerBase Manager { 
            get { return _manager; } 
            // Assigning any manager other than a TestManager throws InvalidCastException.
            set { _manager = (TestManager)value; } 
        }
        public bool IsNewRow { get; set; }
        /// <summary>
        /// Only drops the manager; the tracker and table are released by Unloaded.
        /// </summary>
        public bool ClosePart() { _manager = null; return true; }
        public void CancelPart() { 
            // Deleting a row that is still in the Added state removes it from the table. An
            // existing row is instead restored from the tracker's snapshot.
            if(IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion


        private void btnAddGrandChild_Click(object sender, RoutedEventArgs e) {
            // The new grandchild gets the current child as its parent and two empty strings. It is
            // opened as new, so Cancel deletes it.
            dsdTest.TEST_GrandChildRow row = _manager.Data.TEST_GrandChild.AddTEST_GrandChildRow(GetCurrentRow(), "", "");
            _manager.ShowPartByDataRow(row, true);
        }


        private void grdGrandChild_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            EditGrandChild();
        }

        private void btnEditGrandChild_Click(object sender, RoutedEventArgs e) {
            EditGrandChild();
        }

        private void EditGrandChild() {
            // The list items are DataRowViews, so the cast holds for any bound selection.
            DataRowView drv = (DataRowView)lstGrandChild.SelectedItem;
            if (drv == null) return;
            // Passing false makes Cancel in that part roll back edits instead of deleting the row.
            _manager.ShowPartByDataRow(drv.Row, false);
        }

        private void btnDeleteGrandChild_Click(object sender, RoutedEventArgs e) {
            if (lstGrandChild.SelectedItems.Count > 0) {
                // Even with several rows selected, only the first one is deleted.
                DataRowView row = (DataRowView)lstGrandChild.SelectedItems[0];
                if (row == null) return;
                row.Delete();
            }
        }
    }
}
