/*
 * Edits the parent row in the part the manager first launches, and manages its child rows. Loaded
 * needs Manager and DataContext to be set already. It binds the view, subscribes to the parent
 * table's commits and snapshots the current row, and Unloaded releases these so the control can
 * reload. CancelPart deletes a new row or rolls back an existing one. Child buttons create, open
 * or delete child rows through the manager, and two buttons exercise dock focus and button
 * resizing.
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
    /// Interaction logic for ppParent.xaml
    /// </summary>
    public partial class ppParent : UserControl, Part.IPart
    {
        #region Members
        /// <summary>
        /// Set via Manager by TestManager before showing; cleared by ClosePart.
        /// </summary>
        TestManager _manager;
        /// <summary>
        /// Captures the row as it was on Loaded, so Cancel can restore it.
        /// </summary>
        Utility.Undo.CancelTracker _cancelTracker;
        /// <summary>
        /// Held so the RowChanged handler is removed from the same table it was added to.
        /// </summary>
        dsdTest.TEST_ParentDataTable _data;
        string _title = "Default Title";
        /// <summary>
        /// Prevents a repeated Loaded from subscribing and tracking twice.
        /// </summary>
        bool _isLoaded = false;
        #endregion

        #region CTOR
        public ppParent()
        {
            this.InitializeComponent();
			
            this.Loaded += new RoutedEventHandler(ppParent_Loaded);
            // Teardown pairs with Loaded; a later Loaded reads from the manager again.
            this.Unloaded += new RoutedEventHandler(ppParent_Unloaded);
        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// This clears the data; the manager stays until the part closes, so a later Loaded reads
        /// the data again.
        /// </summary>
        void ppParent_Unloaded(object sender, RoutedEventArgs e) {
            // Detaches by method and target equality, which matches the delegate added on Loaded.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(TEST_Parent_RowChanged);
            if(_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _data = null;
            _isLoaded = false;
        }

        private void ppParent_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if(_isLoaded) return;
            // Set before any work, so Loaded runs at most once per Unloaded.
            _isLoaded = true;

            //initialize things here
            DataSetHelper.SetPartView(this, this.FindResource("cvsTEST_Parent"));
            // Requires that Manager was assigned before the control loaded.
            _data = _manager.Data.TEST_Parent;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(TEST_Parent_RowChanged);
            if(_cancelTracker != null) _cancelTracker.Dispose();
            // The snapshot is taken of the row the view source reports as current.
            _cancelTracker = new Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

        }

        private void TEST_Parent_RowChanged(object sender, System.Data.DataRowChangeEventArgs e) {
            // Refreshes only when this part's own row is committed. A commit of any other parent
            // row is ignored.
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsTEST_Parent"));
        }
        public dsdTest.TEST_ParentRow GetCurrentRow() {
            return (dsdTest.TEST_ParentRow)DataSetHelper.GetDataRowFromViewSource<dsdTest.TEST_ParentRow>(this.FindResource("cvsTEST_Parent"));
        }

        #endregion

        #region IPart
        public event EventHandler PartTitleChanged;
        public string PartTitle { 
            get { return _title; } 
            set { 
                _title = value; 
                // Notifies the host on every set, so it can update the caption.
                if(PartTitleChanged != null) PartTitleChanged.Invoke(this, new EventArgs()); 
            } 
        }
        public BRIVOVEX.Core.Manager.ManagerBase Manager { 
            get { return _manager; } 
            // The cast throws for managers of any other type.
            set { _manager = (TestManager)value; } 
        }
        public bool IsNewRow { get; set; }
        /// <summary>
        /// Returning true lets the part close; the data and tracker are left for Unloaded.
        /// </summary>
        public bool ClosePart() { _manager = null; return true; }
        public void CancelPart() { 
            // New rows are discarded by Delete, while existing ones are rolled back from the
            // tracker.
            if(IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion

        private void btnAddChild_Click(object sender, RoutedEventArgs e) {
            // Links the new child to the current parent with two empty strings and opens it as
            // new, so Cancel removes it.
            dsdTest.TEST_ChildRow row = _manager.Data.TEST_Child.AddTEST_ChildRow(GetCurrentRow(), "", "");
            _manager.ShowPartByDataRow(row, true);
        }

        private void grdChild_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {

        }

        private void btnEditChild_Click(object sender, RoutedEventArgs e) {
            EditChild();
        }

        private void EditChild() {
            // Items are DataRowViews; no selection yields null.
            DataRowView drv = (DataRowView)lstChild.SelectedItem;
            if (drv == null) return;
            // Opened as an existing row, so Cancel rolls back rather than deletes.
            _manager.ShowPartByDataRow(drv.Row, false);
        }

        private void btnDeleteChild_Click(object sender, RoutedEventArgs e) {
            if (lstChild.SelectedItems.Count > 0) {
                // Deletes only the first selected row.
                DataRowView row = (DataRowView)lstChild.SelectedItems[0];
                if (row == null) return;
                row.Delete();
            }
        }

        private void cmdShowTestWindow_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Asks the manager to show its second test dock window again.
            _manager.TestDockFocus();

        }

        private void cmdExpand_Click(object sender, System.Windows.RoutedEventArgs e) {
            Button cmd = (Button)sender;
            // Each click adds 100 to the height; a button set to 30 reaches 330 after three
            // clicks.
            cmd.Height += 100.0;
        }
    }
}
