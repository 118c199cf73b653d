/*
 * Lists data dictionaries in an ad hoc grid and lets the user open the selected ones in
 * DictionaryManager editors or delete them, through ribbon buttons, hotkeys or a double click. The
 * selected row count from SelectedRowsChanged and the write access read at construction feed
 * SetCommandAccess, which turns each button and its hotkey on and off together. GetHeaderContent,
 * directly or through GetContent, takes the ribbon out of the layout and hands it to the portal
 * for its header.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.DataDictionary.Admin
{
    /// <summary>
    /// The dictionaries in the ad hoc grid (key column Dictionary_DictionaryID), opened in
    /// DictionaryManager or deleted. Without DictionaryWrite a dictionary opens read-only and
    /// cannot be deleted.
    /// </summary>
    public partial class Dashboard : UserControl, IDashboard
    {
        private FrameworkElement _header = null;
        private int _numSelRows = 0;
        private HotkeyCommands _hotkey = new HotkeyCommands();
        /// <summary>
        /// Read once when the dashboard is built, so this value does not follow later changes to
        /// the user's roles.
        /// </summary>
        private bool _writeAccess = Roles.HasAccess("DictionaryWrite");

        public Dashboard()
        {
            InitializeComponent();

            _hotkey.HelpHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyHelp_Execute);
            _hotkey.RefreshHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyRefresh_Execute);
            _hotkey.OpenHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyOpen_Execute);
            _hotkey.DeleteHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyDelete_Execute);

            // Nothing is selected yet.
            SetCommandAccess();
        }

        /// <summary>
        /// Open needs any selection, while Delete needs exactly one row and write access. With
        /// three rows selected, Open is enabled and Delete is not, whatever the access.
        /// </summary>
        private void SetCommandAccess()
        {
            cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = _numSelRows > 0;
            cmdDelete.IsEnabled = _hotkey.EnableDeleteHotkey = _numSelRows == 1 && _writeAccess;
        }

        private void HotkeyHelp_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            HotkeyHelpWindow.ShowHelp();
        }

        private void HotkeyRefresh_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            grid.RefreshGrid();
        }

        private void HotkeyOpen_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenItem);
        }

        private void HotkeyDelete_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteItem();
        }

        #region IDashboard Implementation

        /// <summary>
        /// Repeated calls are harmless: after the first call the ribbon is already out of grd, and
        /// every call returns the same element.
        /// </summary>
        public FrameworkElement GetHeaderContent()
        {
            // The ribbon leaves the layout once, so that the portal can place it in its header.
            if (_header == null)
            {
                _header = ribbonView;
                // A WPF element can have only one logical parent, so the ribbon must leave grd
                // before the portal can place it elsewhere.
                grd.Children.Remove(ribbonView);
            }
            return _header;
        }

        public FrameworkElement GetContent()
        {
            // Called for its side effect, so the ribbon has left this control's layout before the
            // control itself is returned.
            GetHeaderContent();
            return this;
        }

        public int DisplayOrder
        {
            get { return 1; }
        }

        public HotkeyCommands HotKeys
        {
            get { return _hotkey; }
        }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }

        #endregion

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenItem);
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteItem();
        }

        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            DispatchLauncher.Launch(OpenItem);
        }

        private void grid_SelectedRowsChanged(object sender, EventArgs e)
        {
            _numSelRows = grid.GetSelectedRowCount();
            SetCommandAccess();
        }

        /// <summary>
        /// Each selected dictionary opens in its own editor.
        /// </summary>
        private void OpenItem()
        {
            foreach (DataRow row in grid.GetSelectedRows())
            {
                DictionaryManager manager = new DictionaryManager();
                // The first argument is the read-only flag, so without DictionaryWrite every
                // dictionary opens read-only.
                manager.Open(!_writeAccess, row["Dictionary_DictionaryID"]);
            }
        }

        private void DeleteItem()
        {
            // Write access is checked again here, apart from the enabled state of the button and
            // the hotkey.
            if (!_writeAccess || grid.GetSelectedRows().Length == 0)
                return;

            if (Utility.MsgBox.MsgBox.Show("WARNING!\r\n\r\nThe selected dictionary will be permanently deleted. Are you sure you want to delete it?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;

            // Each selected row is deleted through its own DictionaryManager without opening an
            // editor. The grid then reloads so deleted dictionaries drop out of it.
            foreach (DataRow row in grid.GetSelectedRows())
                new DictionaryManager().Delete(row["Dictionary_DictionaryID"]);

            grid.RefreshGrid();
        }
    }
}
