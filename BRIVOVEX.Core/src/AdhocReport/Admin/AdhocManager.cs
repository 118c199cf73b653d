/*
 * Manages one ad hoc report definition: it creates or loads the definition, shows it in a popup
 * viewer, saves it through the IAdhocReport WCF service and releases its lock on close. All state
 * lives in the single _adhocDefinition field, whose Data holds a dsdAdhocReport with the report in
 * AdhocReport[0]. LaunchViewer, CurrentOpenedID, Save and HasChanges all read that first row, so
 * Create or Open must run first. Create and Open both refuse to start while a report row is
 * loaded. Save sends the data with the lock token and merges the server's copy back.
 */
#region Imports

using System;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.DataManager;
using System.Windows;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Viewer;
using System.Data;

#endregion

namespace BRIVOVEX.Core.AdhocReport.Admin
  {
  public class AdhocManager :
    ManagerBase,
    ISupportClose,
    ISupportCreate,
    ISupportData<dsdAdhocReport>,
    ISupportSave,
    ISupportOpen,
    ISupportDelete
    {

    #region Constructor

    public AdhocManager()
      {
      // Passing this ties the viewer to this manager.
      Viewer = new BRIVOVEX.Core.Viewer.PopupViewerLight.PopupViewerLight(this);
      }

    #endregion

    #region Code

    // This plugin caches a self-contained instance of the AdhocReportDefinitionData.

    public override void LaunchViewer()
      {
      ppAdhocReport AdhocWindow = new ppAdhocReport();

      AdhocWindow.Manager = this;

      // A row still in the Added state has never been saved, so the window treats it as new; the
      // default row from Create is one such row.
      AdhocWindow.IsNewRow = (_adhocDefinition.Data.AdhocReport[0].RowState == System.Data.DataRowState.Added);

      // The window binds to the report row itself, so edits land directly in
      // _adhocDefinition.Data.
      AdhocWindow.DataContext = _adhocDefinition.Data.AdhocReport[0];

      Viewer.Show(AdhocWindow);
      }

    /// <summary>
    /// Returns -1 when no data set is loaded, the table is empty or the row is new and unsaved,
    /// otherwise the saved report's ID; Open compares it with a requested ID so the same report is
    /// not opened twice.
    /// </summary>
    public long CurrentOpenedID 
      {
      get
        {
        if (_adhocDefinition.Data == null)
          return -1;
        if (_adhocDefinition.Data.AdhocReport.Count == 0)
          return -1;
        if (_adhocDefinition.Data.AdhocReport[0].RowState == System.Data.DataRowState.Added)
          return -1;
        return _adhocDefinition.Data.AdhocReport[0].AdhocReportID;
        }
      }


    #endregion

    #region ISupportClose Implementation

    /// <summary>
    /// Always returns true. The unlock call is made only for a writable definition holding a
    /// non-empty token, and only then is the field replaced by a fresh definition; a read-only or
    /// unlocked definition keeps its data.
    /// </summary>
    public override bool Close()
      {
      // Unlock the definition if it is locked.
      if (!ReadOnly && _adhocDefinition.LockToken != null && _adhocDefinition.LockToken.Length > 0)
        {
        IAdhocReport client = WCF.Create<IAdhocReport>();
        client.UnlockDefinition(Cache.SessionToken, _adhocDefinition.LockToken);
        _adhocDefinition = new AdhocDefinitionData();
        }
      return true;
      }



    #endregion

    #region ISupportCreate Implementation

    /// <summary>
    /// Throws if a report row is already loaded. Otherwise it builds a new data set holding one
    /// Added row with placeholder name and description and shows it; because the row is Added,
    /// CurrentOpenedID returns -1 for it.
    /// </summary>
    public void Create()
      {
      if (_adhocDefinition.Data != null && _adhocDefinition.Data.AdhocReport.Rows.Count > 0)
        throw new ApplicationException("You must close the current ADHOC report prior to creating a new one.");

      _adhocDefinition = new AdhocDefinitionData();
      _adhocDefinition.Data = new dsdAdhocReport();
      _adhocDefinition.Data.AdhocReport.AddAdhocReportRow(1,"Default Name","Default Description","",false);
      LaunchViewer();
      }

    #endregion

    #region ISupportData<dsdAdhocReport> Implementation

    public dsdAdhocReport Data
      {
      get { return _adhocDefinition.Data; }
      }

    #endregion

    #region ISupportSave Implementation

    /// <summary>
    /// This will show a Part.
    /// </summary>

    public void ShowPartByDataRow(System.Data.DataRow Row, Boolean IsNewRow = false)
      {
      // The editor is picked by the row's typed class, and a row of any other type shows nothing.
      // Each part binds to the row itself and is shown with OK and Cancel.
      if (Row is dsdAdhocReport.AdhocReportRoleRow)
        {
        ccAdhocReportRole ucAdhocReport = new ccAdhocReportRole();
        ucAdhocReport.Manager = this;
        ucAdhocReport.IsNewRow = IsNewRow;
        ucAdhocReport.DataContext = (dsdAdhocReport.AdhocReportRoleRow)Row;
        Viewer.ShowPart(ucAdhocReport, MessageBoxButton.OKCancel);
        }

      else if (Row is dsdAdhocReport.AdhocReportColumnRow)
        {
        ccAdhocReportColumn ucAdhocReport = new ccAdhocReportColumn();
        ucAdhocReport.Manager = this;
        ucAdhocReport.IsNewRow = IsNewRow;
        ucAdhocReport.DataContext = (dsdAdhocReport.AdhocReportColumnRow)Row;
        Viewer.ShowPart(ucAdhocReport, MessageBoxButton.OKCancel);
        }

      else if (Row is dsdAdhocReport.AdhocReportSecurityPathRow)
        {
        ccAdhocReportSecurityPath ucAdhocReport = new ccAdhocReportSecurityPath();
        ucAdhocReport.Manager = this;
        ucAdhocReport.IsNewRow = IsNewRow;
        ucAdhocReport.DataContext = (dsdAdhocReport.AdhocReportSecurityPathRow)Row;
        Viewer.ShowPart(ucAdhocReport, MessageBoxButton.OKCancel);
        }
      }

    public bool Save(bool IgnoreWarnings)
      {
      #region Client

      IAdhocReport client = WCF.Create<IAdhocReport>();
      AdhocDefinitionData ClientObject = client.SaveDefinition(Cache.SessionToken, _adhocDefinition.Data, _adhocDefinition.LockToken, false);

      #endregion

      #region Validation Processing


      // If the validation dialog declines the server's results, Save returns false and the local
      // changes stay pending.
      if (ClientObject.dsValidation != null)
        {
        if(!ValidationDialog.CheckValidations(ClientObject.dsValidation))
          return false;
        }

      #endregion

      // Changes are accepted before the merge and again after it, so HasChanges reports false once
      // the server's copy is in place.
      _adhocDefinition.Data.AcceptChanges();
      DataSetMerge.MergeTables(ClientObject.Data.AdhocReport, _adhocDefinition.Data.AdhocReport, MergeType.MergeExclusive);

      _adhocDefinition.dsValidation = ClientObject.dsValidation;
      // The token returned by the server replaces the old one, so later saves and Close use it.
      _adhocDefinition.LockToken = ClientObject.LockToken;

      _adhocDefinition.Data.AcceptChanges();

      // The ID is read after the merge, so it comes from the row as merged with the server's copy.
      Helpers.GetReportDetails(_adhocDefinition.Data.AdhocReport[0].AdhocReportID, true);

      return true;
      }

    #endregion

    #region ISupportOpen Implementation

    public bool ReadOnly
      {
      get;
      set;
      }

    /// <summary>
    /// Requires Data to be loaded, since it is dereferenced directly.
    /// </summary>
    public bool HasChanges()
      {
      return _adhocDefinition.Data.HasChanges();
      }

    /// <summary>
    /// The ReadOnly parameter shadows the property: passing true sets the property, but false
    /// leaves any earlier value in place.
    /// </summary>
    public void Open(bool ReadOnly, params object[] Args)
      {
      if (_adhocDefinition.Data != null && _adhocDefinition.Data.AdhocReport.Rows.Count > 0)
        throw new ApplicationException("You must close the current ADHOC report prior to creating a new one.");

      if (ReadOnly)
        this.ReadOnly = ReadOnly;

      // Args[0] as a long is the report ID. If any registered viewer's manager already has that ID
      // open, that viewer is brought into view and nothing is loaded.
      if (Args.Length > 0 && Args[0] is long)
        {
        // Loop through the registered viewers and see if the report is already opened.

        // Don't bother opening it if it already exists.
        foreach (ViewerBase Viewer in ViewerBase.RegisteredViewers)
          {
          if (Viewer.Manager is AdhocManager)
            if (((AdhocManager)Viewer.Manager).CurrentOpenedID == (long)Args[0])
              {
              if (Viewer.Manager.Viewer != null)
                Viewer.Manager.Viewer.BringIntoView();
              return;
              }
          }

        // This part creates the full dataset, no coming back for more data after this.
        IAdhocReport client = WCF.Create<IAdhocReport>();
        try
          {
          // On a load failure the error is shown and Open returns before the assignment completes,
          // so the field keeps its previous definition and no viewer opens.
          _adhocDefinition = client.LoadDefinition(Cache.SessionToken, ReadOnly, (long)Args[0]);
          }
        catch (Exception e) { Utility.MsgBox.MsgBox.Show("Error: " + e.Message); return; }

        LaunchViewer();
        }

      else if (Args.Length == 0)
        {
        Utility.MsgBox.MsgBox.Show("Called from menu, args.length = 0, TODO: show open dialog");
        }

      }

    #endregion

    #region ISupportDelete Implementation

    /// <summary>
    /// Args[0] must be a boxed long report ID; it is sent to the service with no check against the
    /// loaded report.
    /// </summary>
    public void Delete(params object[] Args)
      {
      IAdhocReport client = WCF.Create<IAdhocReport>();
      client.DeleteDefinition(Cache.SessionToken, (long)Args[0]);
      }
    #endregion

    /// <summary>
    /// The only state the manager keeps: Create and Open replace it, Close resets it when releasing
    /// a lock, and every other member reads through it.
    /// </summary>
    private AdhocDefinitionData _adhocDefinition = new AdhocDefinitionData();
    }
  }
