using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Validations.Admin
{
  /// <summary>
  /// Popup for a new validation editor. OK saves it through the manager and reloads
  /// the editor's editor list; Cancel drops the row.
  /// </summary>
  public partial class ccNewEditor : UserControl, IPart
  {
    private string _title = "New Editor";
    private ValidationManager _manager;
    private bool _cancelled = false;

    public ccNewEditor()
    {
      InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      DataSetHelper.SetPartView(this, (CollectionViewSource)this.FindResource("cvsValidationEditor"));
    }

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
      set { _manager = (ValidationManager)value; }
    }

    public bool IsNewRow { get; set; }

    public void CancelPart()
    {
      _cancelled = true;
      if (IsNewRow)
        GetCurrentRow().Delete();
    }

    /// <summary>
    /// On OK the popup stays open when the service does not save the record.
    /// </summary>
    public bool ClosePart()
    {
      if (!_cancelled)
      {
        CurrentTextBoxHelper.UpdateCurrentTextBoxSource();
        if (!_manager.SaveEditorRecord((dsdValidationReference)GetCurrentRow().Table.DataSet))
          return false;
        _manager.ValidationEditor.LoadReferenceData(false, true);
      }
      _manager = null;
      return true;
    }

    #endregion

    public dsdValidationReference.ValidationEditorRow GetCurrentRow()
    {
      return DataSetHelper.GetDataRowFromViewSource<dsdValidationReference.ValidationEditorRow>(this.FindResource("cvsValidationEditor"));
    }
  }
}
