/*
 * Edits one grandchild row as a part opened by TestManager. Nothing is wired at construction.
 * Loaded binds the view, watches the grandchild table for commits and snapshots the current row,
 * and Unloaded undoes that. CancelPart deletes the row if it was just added, otherwise it rolls
 * the row back to the snapshot.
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
    /// Interaction logic for ccGrandChild.xaml
    /// </summary>
    public partial class ccGrandChild : UserControl, Part.IPart
    {
        #region Members
        /// <summary>
        /// Assigned by the opener before the control loads; Loaded reads the dataset from it.
        /// </summary>
        TestManager _manager;
        /// <summary>
        /// Holds the current row's values as of Loaded, for CancelPart's rollback.
        /// </summary>
        Utility.Undo.CancelTracker _cancelTracker;
        dsdTest.TEST_GrandChildDataTable _data;
        string _title = "Default Title";
        /// <summary>
        /// Reset by Unloaded, so the next Loaded rebuilds the binding and the snapshot.
        /// </summary>
        bool _isLoaded = false;
        #endregion

        #region CTOR
        public ccGrandChild()
        {
            this.InitializeComponent();
			
            // Manager and DataContext arrive after construction, so all table work waits for
            // Loaded.
            this.Loaded += new RoutedEventHandler(ccGrandChild_Loaded);
            this.Unloaded += new RoutedEventHandler(ccGrandChild_Unloaded);
        }


        #endregion

        #region Event Handlers
        /// <summary>
        /// This clears the data; the manager stays until the part closes, so a later Loaded reads
        /// the data again.
        /// </summary>
        void ccGrandChild_Unloaded(object sender, RoutedEventArgs e) {
            // Removal matches the handler added in Loaded by target and method.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(TEST_GrandChild_RowChanged);
            if(_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _data = null;
            _isLoaded = false;
        }

        private void ccGrandChild_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if(_isLoaded) return;
            _isLoaded = true;

            //initialize things here
            DataSetHelper.SetPartView(this, this.FindResource("cvsTEST_GrandChild"));
            // A null manager at this point throws.
            _data = _manager.Data.TEST_GrandChild;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(TEST_GrandChild_RowChanged);
            if(_cancelTracker != null) _cancelTracker.Dispose();
            // Replaces any earlier tracker so only one snapshot is live.
            _cancelTracker = new Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

        }

        private void TEST_GrandChild_RowChanged(object sender, System.Data.DataRowChangeEventArgs e) {
            // Ignores adds, changes and deletes, and commits of other rows.
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsTEST_GrandChild"));
        }
        public dsdTest.TEST_GrandChildRow GetCurrentRow() {
            return (dsdTest.TEST_GrandChildRow)DataSetHelper.GetDataRowFromViewSource<dsdTest.TEST_GrandChildRow>(this.FindResource("cvsTEST_GrandChild"));
        }

        #endregion

        #region IPart
        public event EventHandler PartTitleChanged;
        public string PartTitle { 
            get { return _title; } 
            set { 
                _title = value; 
                // Raised on every set, even when the value is unchanged.
                if(PartTitleChanged != null) PartTitleChanged.Invoke(this, new EventArgs()); 
            } 
        }
        public BRIVOVEX.Core.Manager.ManagerBase Manager { 
            get { return _manager; } 
            // Throws if the manager is not a TestManager.
            set { _manager = (TestManager)value; } 
        }
        public bool IsNewRow { get; set; }
        /// <summary>
        /// Clearing the manager does not detach events; Unloaded does that.
        /// </summary>
        public bool ClosePart() { _manager = null; return true; }
        public void CancelPart() { 
            // A just-added row is removed outright by Delete; an existing row is restored instead.
            if(IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion
    }
}
