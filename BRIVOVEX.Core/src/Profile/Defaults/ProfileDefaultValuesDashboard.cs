using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using BRIVOVEX.Core;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.DataDictionary;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Viewer;

namespace BRIVOVEX.Core.Profile.Defaults
{
    ///<summary>
    /// Interaction logic for ProfileDefaultValuesDashboard.xaml
    ///</summary>
    public partial class ProfileDefaultValuesDashboard : UserControl, IDashboard
    {
        private bool _hasAccess = false;
        private FrameworkElement _header = null;
        private HotkeyCommands _hotkey = new HotkeyCommands();
        private int _numSelRows = 0;

        // Constructors
        public ProfileDefaultValuesDashboard()
        {
          InitializeComponent();

		  // Establish Write permissions for ProfileDefaultValuesDashboard
		  this._hasAccess = Roles.HasAccess(new[] { "BRIVOVEX_CanEditProfileDefaultValues" }) && Roles.HasAccess(new[] { "ProfileRead" }) && Roles.HasAccess(new[] { "ProfileWrite" });
        }

        // Methods

        public HotkeyCommands HotKeys
        {
            get
            {
                return _hotkey;
            }
        }

        private void grid_SelectedRowsChanged(object sender, EventArgs e)
        {
            BRIVOVEX.Core.AdhocReport.DynamicGrid.Grid _grid = (BRIVOVEX.Core.AdhocReport.DynamicGrid.Grid)sender;
            _numSelRows = _grid.GetSelectedRowCount();

            // Open needs at least one selected row and all three roles.
            this.cmdOpen.IsEnabled = (_numSelRows > 0) && this._hasAccess;
            
        }

        /// <summary>
        /// Refreshes the grid cells whenever the grid's visibility changes.
        /// </summary>
        private void grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reload grid cell values in entire grid when viewer is brought back into focus.
            // This approach and anything like it is POSSIBLY the best way to do what we want.
            // Attempting to change source data just does not register with automatic
            // TwoWay binding in grid system.  So this is a reasonable way to ensure that 
            // the build data consistently matches in the grid.
            grid.RefreshCells(sender);
        }

        /// <summary>
        /// Responds to a double-click mouse event to open a profile default values viewer
        /// for the selected table.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DispatchLauncher.Launch(OpenItem, true);
        }

        /// <summary>
        /// Responds to a button click event to open a profile default values viewer
        /// for the selected table.
        /// </summary>
        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenItem, true);
        }

        #region IPortal Implementation

        public FrameworkElement GetHeaderContent()
        {
            if (this._header == null)
            {
                // The ribbon is cached and detached from the grid only once. An element can have
                // just one parent, and later calls return the same instance.
                this._header = this.ribbonView;

                // Remove from this form as we are now rendering it separately
                grd.Children.Remove(this.ribbonView);
            }

            return this._header;
        }

        public FrameworkElement GetContent()
        {
            // Detaches the ribbon before the control itself is handed out as content.
            this.GetHeaderContent();
            return this;
        }

        public int DisplayOrder
        {
            get { return 1; }
        }

        #endregion IPortal Implementation

        #region Keyboard Hotkey Helpers

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }

        #endregion Keyboard Hotkey Helpers

        #region Private Methods

        private void OpenItem()
        {
            try
            {
                // This is a long running function, and the normal cursor doesn't reflect the fact that we're waiting.
                // No other clever way to do this using binding either.  Restore cursor at bottom of this function.
                Mouse.OverrideCursor = Cursors.Wait;

                // Only open unqiue viewers.  If this aret has been cmdOpened, reactivate.
                var selectedRows = grid.GetSelectedRows();

                // Each selected row opens a viewer for its table ID, unless one is already open.
                foreach (DataRow dr in selectedRows)
                {
                    bool alreadyOpen = false;
                    foreach (var viewer in ViewerBase.RegisteredViewers)
                    {
                        if (viewer.Manager is ProfileDefaultValuesManager)
                        {
                            // The dashboard rows must carry a DictionaryTable_DictionaryTableID
                            // column convertible to long.
                            if (((ProfileDefaultValuesManager)viewer.Manager).CurrentOpenedID == Convert.ToInt64(dr["DictionaryTable_DictionaryTableID"]))
                            {
                                // A registered manager may have no viewer. It still counts as
                                // open, and nothing is brought forward.
                                if (viewer.Manager.Viewer != null)
                                    viewer.Manager.Viewer.BringIntoView();

                                // Stop searching viewers; this row's table is already open.
                                alreadyOpen = true;
                                break;
                            }
                        }
                    }

                    if (alreadyOpen)
                        continue;

                    // Otherwise create a new view and open existing data
                    new ProfileDefaultValuesManager().Open(false, Convert.ToInt64(dr["DictionaryTable_DictionaryTableID"]));
                }
            }
            finally
            {
                // Restore the cursor back to an arrow since long-running event has now completed
                Mouse.OverrideCursor = null;
            }
        }

        #endregion
    }
}
