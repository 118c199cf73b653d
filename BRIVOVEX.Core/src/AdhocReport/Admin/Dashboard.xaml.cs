/*
 * Shows a grid of ad hoc reports with ribbon buttons and hotkeys to create, open and delete them.
 * Button clicks and grid double-clicks pass the work to DispatchLauncher. Open and delete use a
 * new AdhocManager for each selected row, keyed by its AdhocReport_AdhocReportID column. Selection
 * changes set the Open and Delete buttons and hotkeys to enabled exactly when at least one row is
 * selected. GetHeaderContent takes the ribbon out of this control's layout once, so the host can
 * show it as a separate header.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
    public partial class Dashboard : UserControl, IDashboard
    {
        /// <summary>
        /// Holds the ribbon once it has been detached, so later calls return it without removing it
        /// again.
        /// </summary>
        FrameworkElement _header = null;

        private HotkeyCommands _hotkey = new HotkeyCommands();

        /// <summary>
        /// Starts at zero, so Open and Delete begin disabled until a selection is made.
        /// </summary>
        int _numSelRows = 0;

        public Dashboard()
        {
            InitializeComponent();

            this.cmdOpen.IsEnabled = this.cmdDelete.IsEnabled = _hotkey.EnableOpenHotkey = _hotkey.EnableDeleteHotkey = (_numSelRows > 0);

            this.grid.RefreshGrid(false);
        }

        public HotkeyCommands HotKeys
        {
            get
            {
                return _hotkey;
            }
        }

        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(CreateAdhocReport), true);
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(OpenAdhocReport), true);
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(new Action(DeleteAdhocReport), true);
        }

        private void grid_RowLoaded(object sender, Telerik.Windows.Controls.GridView.RowLoadedEventArgs e)
        {
            // Only GridViewRow rows are examined; any other row type is left visible.
            if (!(e.Row is Telerik.Windows.Controls.GridView.GridViewRow))
                return;

            var dataRowView = (DataRowView)e.Row.Item;

            // A missing ID hides the row; for example, a DBNull ID converts to an empty string and
            // the row collapses.
            if (string.IsNullOrEmpty(dataRowView["AdhocReport_AdhocReportID"].ToString()))
                e.Row.Visibility = Visibility.Collapsed;
        }

        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            DispatchLauncher.Launch(new Action(OpenAdhocReport), true);
        }

        private void grid_SelectedRowsChanged(object sender, EventArgs e)
        {
            // The cast requires this handler to be attached to a DynamicGrid.Grid.
            _numSelRows = ((DynamicGrid.Grid)sender).GetSelectedRowCount();
            this.cmdOpen.IsEnabled = this.cmdDelete.IsEnabled = _hotkey.EnableOpenHotkey = _hotkey.EnableDeleteHotkey = (_numSelRows > 0);
        }

        private void DeleteAdhocReport()
        {
            var rows = grid.GetSelectedRows();
            if (rows.Length == 0) return;

            // The dialog offers only Yes or No, so any answer other than No goes on to delete.
            if (MsgBox.Show("Are you sure you wish to delete the selected adhoc items?", "Confirm Delete", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            foreach (var row in rows)
            {
                var manager = new AdhocManager();
                manager.Delete(row["AdhocReport_AdhocReportID"]);
            }
        }

        private void OpenAdhocReport()
        {
            try
            {
                // The finally block restores the cursor even on the early return with no rows or
                // if Open throws.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                var rows = grid.GetSelectedRows();
                if (rows.Length == 0) return;

                foreach (var row in rows)
                {                   
                    var manager = new AdhocManager();
                    manager.Open(false, row["AdhocReport_AdhocReportID"]);
                }
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void CreateAdhocReport()
        {
            var manager = new AdhocManager();
            manager.Create();
        }

        public FrameworkElement GetHeaderContent()
        {
            if (_header == null)
            {
                // The ribbon is removed from grd so the host can place it elsewhere, since a WPF
                // element can have only one parent.
                _header = ribbonView as FrameworkElement;
                grd.Children.Remove(ribbonView);
            }

            return _header;
        }

        public System.Windows.FrameworkElement GetContent()
        {
            // Detaches the ribbon before returning the body, so the ribbon never stays inside the
            // content.
            GetHeaderContent();
            return this;
        }
        
        public int DisplayOrder
        {
            get { return 1; }
        }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }
    }
}
