/*
 * Lists validation records in a grid and lets the user create, open or delete them from ribbon
 * buttons, hotkeys or a grid double-click. Role checks are read once into fields when the control
 * is built. The selected-row count from grid events is combined with those flags to enable the
 * Open and Delete buttons and their hotkeys. New and Open pass through DispatchLauncher.Launch,
 * while Delete runs at once. Each record acted on gets its own ValidationManager. As a dashboard,
 * the control hands its ribbon to the host as header content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Windows.Controls.Primitives;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Portal;

namespace BRIVOVEX.Core.Validations.Admin
{
  public partial class ValidationDashboard : UserControl, IDashboard
  {
    #region Private Members

    private FrameworkElement _header = null;
    /// <summary>
    /// Kept in step with the grid by grid_SelectedRowsChanged, and zero until the first selection
    /// event.
    /// </summary>
    private int _numSelRows = 0;
    private HotkeyCommands _hotkey = new HotkeyCommands();
    /// <summary>
    /// Read and write access both test the same role, and delete and create share another role, so
    /// each pair is always equal.
    /// </summary>
    private bool _readAccess = Roles.HasAccess("SRAdmin");
    private bool _writeAccess = Roles.HasAccess("SRAdmin");
    private bool _deleteAccess = Roles.HasAccess("BRIVOVEX_ValidationEditor_Admin");
    private bool _createAccess = Roles.HasAccess("BRIVOVEX_ValidationEditor_Admin");
    #endregion

    #region User Control Methods

    public ValidationDashboard()
    {
      InitializeComponent();

      _hotkey.HelpHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyHelp_Execute);
      _hotkey.RefreshHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyRefresh_Execute);
      _hotkey.NewHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyNew_Execute);
      _hotkey.OpenHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyOpen_Execute);
      _hotkey.DeleteHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyDelete_Execute);

      // Security
      cmdNew.IsEnabled = _hotkey.EnableNewHotkey = _createAccess;
      // The selection count is still zero here, so Open and Delete always start disabled whatever
      // the user's roles.
      cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = _numSelRows > 0 && _readAccess;
      cmdDelete.IsEnabled = _hotkey.EnableDeleteHotkey = _numSelRows == 1 && _deleteAccess;

    }

    private void HotkeyHelp_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      HotkeyHelpWindow.ShowHelp();
    }

    private void HotkeyRefresh_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      grid.RefreshGrid();
    }

    private void HotkeyNew_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      DispatchLauncher.Launch(NewItem);
    }

    private void HotkeyOpen_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      DispatchLauncher.Launch(OpenItem);
    }

    private void HotkeyDelete_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      DeleteItem();
    }

    #endregion

    #region IDashboard Implementation

    public FrameworkElement GetHeaderContent()
    {
      // The ribbon is detached from grd only on the first call and cached, so later calls return
      // the same element without removing it again.
      if (_header == null)
      {
        _header = ribbonView;
        grd.Children.Remove(ribbonView);
      }
      return _header;
    }

    public FrameworkElement GetContent()
    {
      // Called before returning the body so the ribbon is already out of grd, even if the host
      // never asked for the header.
      GetHeaderContent();
      return this;
    }

    public int DisplayOrder
    {
      get { return 1; }
    }

    #endregion

    #region ISupportHotKeys Implementation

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

    #region Ribbon Bar Event Handlers

    private void cmdNew_Click(object sender, RoutedEventArgs e)
    {
      DispatchLauncher.Launch(NewItem);
    }

    private void cmdOpen_Click(object sender, RoutedEventArgs e)
    {
      DispatchLauncher.Launch(OpenItem);
    }

    private void cmdDelete_Click(object sender, RoutedEventArgs e)
    {
      DeleteItem();
    }

    #endregion

    #region Grid Editor Access Methods

    private void grid_GridDoubleClick(object sender, EventArgs e)
    {
      DispatchLauncher.Launch(OpenItem);
    }

    private void grid_SelectedRowsChanged(object sender, EventArgs e)
    {
      BRIVOVEX.Core.AdhocReport.DynamicGrid.Grid grid = (BRIVOVEX.Core.AdhocReport.DynamicGrid.Grid)sender;
      // Example: with three rows selected, Open is enabled when the user has read access, but
      // Delete is disabled because it needs exactly one row.
      _numSelRows = grid.GetSelectedRowCount();
      cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = _numSelRows > 0 && _readAccess;
      cmdDelete.IsEnabled = _hotkey.EnableDeleteHotkey = _numSelRows == 1 && _deleteAccess;
    }

    private void NewItem()
    {
      // Besides the button state, the role is checked again here because NewItem can also be
      // reached through the hotkey path.
      if (!_createAccess)
        return;

      // Create a new manager object and telling it to open
      ValidationManager manager = new ValidationManager();
      manager.Create();
    }

    private void OpenItem()
    {
      // Without write access each record opens read-only; without read access nothing opens.
      if (!_readAccess)
        return;

      // This grid supports multiselect, to loop through each of the items user has selected
      foreach (DataRow row in grid.GetSelectedRows())
      {
        // Create a new manager object and tell it to open, passing in parameters it needs
        // to open the right record.  Keys are stored in the hidden columns
        bool readOnly = !_writeAccess;
        ValidationManager manager = new ValidationManager();
        manager.Open(readOnly, row["Validation_ValidationApplicationKey"].ToString(), row["Validation_ValidationEditorKey"].ToString(),row["Validation_ValidationKey"].ToString());
      }
    }

    private void DeleteItem()
    {
      // This checks write access rather than the delete-role flag that controls whether the button
      // is enabled.
      if (!_writeAccess)
        return;

      if (grid.GetSelectedRows().Count() > 0)
      {
        // Get the user's permission
        MessageBoxResult result = Utility.MsgBox.MsgBox.Show("WARNING!\r\n\r\nThe selected record(s) will be permanently deleted. Are you absolutely, positively, 100% sure you want to delete the selected record(s)?", "Confirm Delete", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
        // Only Yes deletes; No, Cancel or closing the box leaves the records untouched.
        if (result == MessageBoxResult.Yes)
        {
          // This grid supports multiselect, to delete user has to have selected something...and loop through each of the items user has selected
          foreach (DataRow row in grid.GetSelectedRows())
          {
            // Create a new manager object and tell it to delete, passing in the keys
            // of the right record.  Keys are stored in the hidden columns
            ValidationManager manager = new ValidationManager();
            manager.Delete(row["Validation_ValidationApplicationKey"].ToString(), row["Validation_ValidationEditorKey"].ToString(), row["Validation_ValidationKey"].ToString());
          }

          // Deleted, so refresh to work with updated data
          grid.RefreshGrid();
        }
      }
    }

    #endregion
  }
}
