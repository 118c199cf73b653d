/*
 * Editor part for a BIEFlowchart row from the BIEManager payload. On its first Loaded event it
 * binds the collection view to the payload's flowchart table and starts a CancelTracker on the
 * current row. Cancel deletes a new row or rolls back the tracked changes, while a successful Save
 * takes a fresh snapshot. The diagram editor opens only when the manager reports no unsaved
 * changes.
 */
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;

using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.BIE
{
  /// <summary>
  /// Interaction logic for ppBIE.xaml
  /// </summary>
  public partial class ppBIE : IPart
  {
    private BIEManager _manager;
    private BIE_PAYLOAD _payload;
    private CancelTracker _cancelTracker;

    private string _title = "BIE Editor";
    private CollectionViewSource _cvsBIEFlowchart;

    private bool _isLoaded = false;

    public ppBIE()
    {
      InitializeComponent();
      _cvsBIEFlowchart = FindResource("cvsBIEFlowchart") as CollectionViewSource;
    }

    #region IPart Members

    public string PartTitle
    {
      get { return _title; }
      set { _title = value; }
    }

    public ManagerBase Manager
    {
      get { return _manager; }
      set
      {
        // Any manager that isn't a BIEManager makes this cast throw.
        _manager = (BIEManager)value;
      }
    }

    /// <summary>
    /// The title never changes, so the event is never raised: subscribing and unsubscribing do
    /// nothing.
    /// </summary>
    public event System.EventHandler PartTitleChanged
    {
      add
      {
      }
      remove
      {
      }
    }

    public bool ClosePart()
    {
      // Releases the tracker and the manager; closing is never refused.
      if (_cancelTracker != null) _cancelTracker.Dispose();
      _cancelTracker = null;
      _manager = null;

      return true;
    }

    public void CancelPart()
    {
      // For an existing row, the rollback depends on the tracker created in the Loaded handler.
      if (IsNewRow)
        GetCurrentRow().Delete();
      else
        _cancelTracker.Rollback();
    }

    public bool IsNewRow { get; set; }

    #endregion IPart Members

    public dsdSteps.BIEFlowchartRow GetCurrentRow()
    {
      return DataSetHelper.GetDataRowFromViewSource<dsdSteps.BIEFlowchartRow>(_cvsBIEFlowchart);
    }

    #region Events

    private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
    {
      // The flag and the unsubscribe together make this setup run once, even if the control is
      // loaded again.
      if (_isLoaded)
        return;

      _isLoaded = true;
      Loaded -= UserControl_Loaded_1;

      // Manager must be assigned before Loaded, as the payload is read from it here.
      DataSetHelper.SetPartView(this, _cvsBIEFlowchart);
      _payload = _manager.Payload;
      DataSetHelper.SetDataSource(_cvsBIEFlowchart, _payload.Data.BIEFlowchart);

      if (_cancelTracker != null) _cancelTracker.Dispose();
      _cancelTracker = new CancelTracker(GetCurrentRow());
      _cancelTracker.StartTracking();
    }

    private void cmdDiagram_Click_1(object sender, RoutedEventArgs e)
    {
      // Unsaved changes block the diagram editor until they are saved.
      if (_manager.HasChanges())
      {
	MsgBox.Show("You MUST Save your Changes before Editing the Diagram!");
	return;
      }

      DiagramEditor de = new DiagramEditor();
      de.SetManager(_manager);
      de.ShowDialog();
    }

    #endregion Events

    private void cmdSave_Click(object sender, RoutedEventArgs e)
    {
      // Pushes the focused text box's text into its binding before saving, and its selection is
      // restored afterwards.
      CurrentTextBoxHelper.UpdateCurrentTextBoxSource();
      // A saved record gets a fresh snapshot, so a later cancel returns to the saved values.
      if (_manager.Save(false))
      {
        if (_cancelTracker != null) _cancelTracker.Dispose();
        _cancelTracker = new CancelTracker(GetCurrentRow());
        _cancelTracker.StartTracking();
      }
      CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
    }
  }
}
