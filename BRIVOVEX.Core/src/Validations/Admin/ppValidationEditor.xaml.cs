using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility.Undo;

namespace BRIVOVEX.Core.Validations.Admin
{
  public partial class ppValidationEditor : UserControl, IPart, ISupportHeader, ISupportKeyboardShortcuts
  {
    private string _title = "Validation";
    private ValidationManager _manager;
    private CancelTracker _cancelTracker;
    private CollectionViewSource _cvsValidation;
    /// <summary>
    /// The role is checked once, when the control is constructed, so a role change during the
    /// session does not affect an editor that is already open.
    /// </summary>
    private bool _adminAccess = Roles.HasAccess("BRIVOVEX_ValidationEditor_Admin");
    private dsdValidationReference _refData;
    private HotkeyCommands _hotkey = new HotkeyCommands();

    #region User Control Methods

    public ppValidationEditor()
    {
      InitializeComponent();
      // This keeps the same CollectionViewSource instance that the grid binds to, so that
      // SetPartView and ResetViewSource act on the view the fields display.
      _cvsValidation = (CollectionViewSource) this.FindResource("cvsValidation");
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      DataSetHelper.SetPartView(this, _cvsValidation);

      // Load reference data and bind
      LoadReferenceData();

      // Capture a 'snapshot' of the current record (prior to updates)
      if (_cancelTracker != null)
        _cancelTracker.Dispose();
      // The snapshot is taken after the part view is set, so a rollback restores the row as it was
      // loaded. Any earlier tracker is disposed first because Loaded can fire again when the
      // control is re-added to the visual tree.
      _cancelTracker = new CancelTracker(GetCurrentRow());
      _cancelTracker.StartTracking();

      // Set access
      SetUserControlAccess();
    }

    #endregion

    #region IPart Implementation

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
      set { _manager = (ValidationManager) value; }
    }

    public bool IsNewRow { get; set; }

    // Discard the changes made in this part
    public void CancelPart()
    {
      // A new row has no earlier state to roll back to, so it is deleted instead.
      if (IsNewRow)
        GetCurrentRow().Delete();
      else
        _cancelTracker.Rollback();
    }

    // Ok to unload
    public bool ClosePart()
    {
      // After close, the manager is null, so no handler or hotkey on this part may run again.
      if (_cancelTracker != null)
        _cancelTracker.Dispose();
      _cancelTracker = null;
      _manager = null;

      return true;
    }

    #endregion

    #region ISupportHeader Implementation

    public FrameworkElement GetHeaderContent()
    {
      // A WPF element can have only one parent, so the ribbon must leave the grid before the host
      // can place it in its header.
      grd.Children.Remove(ribbonView);
      return ribbonView;
    }

    #endregion

    #region ISupportHotKeys Implementation

    public HotkeyCommands HotKeys
    {
      get { return _hotkey; }
    }

    public void BindHotkeys(FrameworkElement parent)
    {
      // Help accelerator
      HotKeys.HelpHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyHelp_Execute);
      // Read-only parts get only the Help hotkey. Save and Validate are never bound for them.
      if (!_manager.ReadOnly)
      {
        // Save or Cancel/Delete
        HotKeys.SaveHotkeyCommand = new ExecutedRoutedEventHandler(HotkeySave_Execute);
        // Validate
        HotKeys.ValidateHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyValidate_Execute);
      }
      HotKeys.BindCommands(parent);
    }

    public void UnbindHotkeys()
    {
      HotKeys.UnbindCommands();
    }

    private void HotkeyHelp_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      HotkeyHelpWindow.ShowHelp();
    }

    private void HotkeySave_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      SaveItem();
    }

    private void HotkeyValidate_Execute(object sender, ExecutedRoutedEventArgs e)
    {
      ValidateItem();
    }

    #endregion

    #region Ribbon Click Event Handlers

    private void cmdSave_Click(object sender, RoutedEventArgs e)
    {
      SaveItem();
    }

    private void cmdCopy_Click(object sender, RoutedEventArgs e)
    {
      CopyItem();
    }

    private void cmdValidate_Click(object sender, RoutedEventArgs e)
    {
      ValidateItem();
    }

    private void cmdAddModule_Click(object sender, RoutedEventArgs e)
    {
      // Create a new reference record
      dsdValidationReference ds = new dsdValidationReference();
      // The record goes into a fresh dataset, not into _refData, so these dropdowns show it only
      // after LoadReferenceData runs again.
      dsdValidationReference.ValidationApplicationRow newRow = _manager.AddValidationModuleRecord(ds.ValidationApplication);

      // Hand back to Manager to show
      _manager.ShowPartByDataRow(newRow, true);
    }

    private void cmdAddEditor_Click(object sender, RoutedEventArgs e)
    {
      // Create a new reference record
      dsdValidationReference ds = new dsdValidationReference();
      dsdValidationReference.ValidationEditorRow newRow = _manager.AddValidationEditorRecord(ds.ValidationEditor);

      // Hand back to Manager to show
      _manager.ShowPartByDataRow(newRow, true);
    }

    #endregion

    #region Validation Editor Logic

    public dsdValidationData.ValidationRow GetCurrentRow()
    {
      return DataSetHelper.GetDataRowFromViewSource<dsdValidationData.ValidationRow>(this.FindResource("cvsValidation"));
    }

    private void SaveItem()
    {
      // Save any changes currently in text box
      CurrentTextBoxHelper.UpdateCurrentTextBoxSource();

      // Save changes back to DB
      bool saved = _manager.Save(false);

      // Check to see if the record got a database-assigned key
      IsNewRow = _manager._payload.ValidationDataSet.Validation[0].RowState == DataRowState.Added;

      // Reset the viewsource to refresh it's rules and settings
      DataSetHelper.ResetViewSource(_cvsValidation);

      // Capture a fresh 'snapshot' so a later cancel returns to the saved values. A save refused
      // for errors keeps the old one, so cancel still drops the unsaved edits.
      if (saved)
      {
        if (_cancelTracker != null)
          _cancelTracker.Dispose();
        _cancelTracker = new CancelTracker(GetCurrentRow());
        _cancelTracker.StartTracking();
      }

      // Restore selection in current text box
      CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
    }

    private void CopyItem()
    {
      // Copying is allowed only from saved data, so unsaved edits are never carried into the
      // clone.
      if (_manager.HasChanges())
        Utility.MsgBox.MsgBox.Show("Please save your changes first.", "Save Changes", MessageBoxButton.OK, MessageBoxImage.Asterisk);
      else
      {
        // Copy
        dsdValidationData ds = (dsdValidationData) _manager._payload.ValidationDataSet.Copy();

        // Blank out key fields
        ds.ValidationHelp.Clear(); // Doesn't copy children
        // The key, text and server flag are reset, so the copy needs a new key before it is saved.
        DataSetHelper.DefaultColumns(ds.Validation,
          ds.Validation.ValidationKeyColumn,
          ds.Validation.ValidationTextColumn,
          ds.Validation.IsServerValidationColumn);

        // Change state to 'added'
        DataSetHelper.SetAdded(ds);

        // Open up a new manager using the data
        ValidationManager cloneValidationManager = new ValidationManager();
        cloneValidationManager.OpenFromDataSet(ds, false);
      }
    }

    /// <summary>
    /// The focused text box is pushed first, for the same reason as in SaveItem.
    /// </summary>
    private void ValidateItem()
    {
      // Save any changes currently in text box
      CurrentTextBoxHelper.UpdateCurrentTextBoxSource();

      // Run validation and show messages if any
      _manager.ValidateServer();
    }

    #endregion

    #region Reference Data Methods

    /// <summary>
    /// The flags let a caller rebind only the application list or only the editor list.
    /// </summary>
    public void LoadReferenceData(bool LoadAppData = true, bool LoadEditorData = true)
    {
      // Load up reference data (ie, visible data for dropdown display)
      _refData = _manager.LoadReferenceData();

      if (LoadAppData)
      {
        cboApplication.ItemsSource = ((dsdValidationReference.ValidationApplicationDataTable)_refData.ValidationApplication).DefaultView;
      }
      if (LoadEditorData)
      {
        cboEditor.ItemsSource = ((dsdValidationReference.ValidationEditorDataTable)_refData.ValidationEditor).DefaultView;
      }

    }

    #endregion

    #region Part Access Methods

    private void SetUserControlAccess()
    {
      SetRibbonBarControlAccess();
      SetValidationInfoSectionAccess();
    }

    private void SetRibbonBarControlAccess()
    {
      SetRibbonBarFileGroupAccess();
    }

    private void SetRibbonBarFileGroupAccess()
    {
      grpFile.IsEnabled = !_manager.ReadOnly;
      // IsEnabled is inherited in WPF, so a disabled grpFile also disables Copy, even for admins.
      cmdCopy.IsEnabled = _adminAccess;
    }

    /// <summary>
    /// Non-admins can edit only the validation text. Every control is disabled first and then these
    /// two are re-enabled; reversing the order would leave the text disabled.
    /// </summary>
    private void SetValidationInfoSectionAccess()
    {
      if (!_adminAccess)
      {
        IEnumerable<Control> flds = UIHelper.FindVisualChildren<Control>(grpTemplate);
        foreach (Control ctrl in flds)
          ctrl.IsEnabled = false;
        // Able to save edits to these
        lblValidationText.IsEnabled = true;
        txtValidationText.IsEnabled = true;
      }
    }

    #endregion

  }
}
