/*
 * Edits one automated report row that belongs to the data set of an AutoReportManager. On its
 * first Loaded event it binds the schedule list and the report view source, and starts a
 * CancelTracker on the current row. It also hooks row events on the email and FTP delivery tables
 * so their record-count labels stay current, and fills the SQL editor. The button and grid
 * handlers add child rows or open them through the manager. The Manager property must be set
 * before Loaded fires. ClosePart removes the hooks and drops the manager, and CancelPart either
 * deletes a new row or rolls back the tracked changes.
 */
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility.Undo;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace BRIVOVEX.Core.AutoReport
{
  public partial class ppAutoReport : UserControl, IPart
  {
    private dsdAutoReport.Rpt_ReportDataTable _data;
    /// <summary>
    /// Makes the load work run at most once, even if Loaded is raised again.
    /// </summary>
    private bool _isLoaded = false;

    /// <summary>
    /// Records the current row's values at load time, so CancelPart can restore them.
    /// </summary>
    private CancelTracker _cancelTracker;
    private AutoReportValidationClient _val;

    public event EventHandler PartTitleChanged;

    private string _title = "Automated Report Editor";

    public string PartTitle
    {
      get { return _title; }
      // Raises PartTitleChanged on every assignment, even when the value is unchanged.
      set
      {
        _title = value;
        if (PartTitleChanged != null)
          PartTitleChanged(this, new EventArgs());
      }
    }

    private AutoReportManager _manager = null;

    public ManagerBase Manager
    {
      get { return _manager; }
      // The cast throws InvalidCastException if the manager is not an AutoReportManager.
      set { _manager = (AutoReportManager)value; }
    }

    /// <summary>
    /// Decides whether CancelPart deletes the current row or rolls back its changes.
    /// </summary>
    public bool IsNewRow { get; set; }

    public AutoReportValidationClient Val
    {
      // Created on first use and reused after that.
      get
      {
        if (_val == null)
          _val = new AutoReportValidationClient();
        return _val;
      }
    }

    public ppAutoReport()
    {
      InitializeComponent();
      // The designer gets no Loaded handler, so no manager data is touched at design time.
      if (!DesignerProperties.GetIsInDesignMode(this))
        Loaded += ppAutoReport_Loaded;
    }

    private void ppAutoReport_Loaded(object sender, RoutedEventArgs e)
    {
      if (_isLoaded)
        return;

      Loaded -= ppAutoReport_Loaded;
      _isLoaded = true;
      // The manager is dereferenced here, so it must already be assigned.
      DataSetHelper.SetDataSource(FindResource("cvsSchedule"), _manager.ReferenceData.Nfy_Schedule);
      DataSetHelper.SetPartView(this, FindResource("cvsAutoReport"));
      _data = _manager.Data.Rpt_Report;

      // Disposes any earlier tracker before a new one starts on the current row.
      if (_cancelTracker != null)
        _cancelTracker.Dispose();
      _cancelTracker = new CancelTracker(GetCurrentRow());
      _cancelTracker.StartTracking();

      // Both events are needed because deleting a row raises RowDeleted, not RowChanged.
      _manager.Data.Rpt_ReportDeliveryFTP.RowChanged += ReportChildRowChanged;
      _manager.Data.Rpt_ReportDeliveryFTP.RowDeleted += ReportChildRowChanged;
      _manager.Data.Rpt_ReportDeliveryEmail.RowChanged += ReportChildRowChanged;
      _manager.Data.Rpt_ReportDeliveryEmail.RowDeleted += ReportChildRowChanged;

      // A delivery expander opens when its table holds rows. Count also includes rows marked
      // Deleted.
      FTPDeliveryExpander.IsExpanded = _manager.Data.Rpt_ReportDeliveryFTP.Count > 0;
      EmailDeliveryExpander.IsExpanded = _manager.Data.Rpt_ReportDeliveryEmail.Count > 0;

      // Comes after the view source is set, because both calls read the current row.
      InitSqlEditors();
      UpdateRecordCounts();

      PartTitle = "Automated Report Editor";
    }

    void ReportChildRowChanged(object sender, DataRowChangeEventArgs e)
    {
      UpdateRecordCounts();
    }

    public bool ClosePart()
    {
      // Unhooks the same four handlers that were added at load, then clears the references. Always
      // returns true.
      if (_cancelTracker != null)
        _cancelTracker.Dispose();

      if (_manager != null)
      {
        _manager.Data.Rpt_ReportDeliveryFTP.RowChanged -= ReportChildRowChanged;
        _manager.Data.Rpt_ReportDeliveryFTP.RowDeleted -= ReportChildRowChanged;
        _manager.Data.Rpt_ReportDeliveryEmail.RowChanged -= ReportChildRowChanged;
        _manager.Data.Rpt_ReportDeliveryEmail.RowDeleted -= ReportChildRowChanged;
        _manager = null;
      }

      _cancelTracker = null;
      _data = null;

      return true;
    }

    public void CancelPart()
    {
      // A new row is removed outright, while an existing row gets back the values recorded at
      // load.
      if (IsNewRow)
        GetCurrentRow().Delete();
      else
        _cancelTracker.Rollback();
    }

    public void InitSqlEditors()
    {
      // Loads the SQL highlighting definition from an embedded resource and applies it to the
      // editor.
      using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("BRIVOVEX.Core.AvalonResources.sql.xshd"))
      {
        using (XmlTextReader reader = new XmlTextReader(s))
        {
          txtSqlQuery.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
        }
      }

      // Setting Text raises TextChanged, which writes the same value back to the row.
      if (!GetCurrentRow().IsZipfileNameQueryNull())
        txtSqlQuery.Text = GetCurrentRow().ZipfileNameQuery;
    }

    public void UpdateRecordCounts()
    {
      // Deleted rows stay in the table until changes are accepted, so they are filtered out. For
      // example, 2 rows with 1 deleted shows "1 Record", and an empty table shows "0 Records".
      int countedRecords = _manager.Data.Rpt_ReportDeliveryEmail.Where(x => x.RowState != System.Data.DataRowState.Deleted).Count();
      if (countedRecords == 1) txtEmailDeliveryRecCount.Text = "1 Record"; else txtEmailDeliveryRecCount.Text = countedRecords + " Records";

      countedRecords = _manager.Data.Rpt_ReportDeliveryFTP.Where(x => x.RowState != System.Data.DataRowState.Deleted).Count();
      if (countedRecords == 1) txtFTPDeliveryRecCount.Text = "1 Record"; else txtFTPDeliveryRecCount.Text = countedRecords + " Records";
    }

    #region Event Handlers

    public dsdAutoReport.Rpt_ReportRow GetCurrentRow()
    {
      // Returns the typed row behind the current item of the cvsAutoReport view source.
      return DataSetHelper.GetDataRowFromViewSource<dsdAutoReport.Rpt_ReportRow>(FindResource("cvsAutoReport"));
    }

    private void btnSelectProfile_Click(object sender, RoutedEventArgs e)
    {
      Core.Profile.ProfilePickerDialog picker = new Core.Profile.ProfilePickerDialog();
      picker.AllowMultiSelect = false;

      var result = picker.ShowDialog();
      if (result == true)
      {
        // The profile is assigned only when the dialog returns true.
        GetCurrentRow().ProfileID = picker.ProfileID.Value;
      }
    }

    private void btnSchedule_Click(object sender, RoutedEventArgs e)
    {
      Scheduling.Admin.SchedulingManager sMgr = new Scheduling.Admin.SchedulingManager();

      var scheduleID = GetCurrentRow().ScheduleID;
      sMgr.ShowViewerModal = true;

      // A ScheduleID of zero or less means no schedule is set. A new one is created, reference
      // data is refreshed, and the combo box selects its last item.
      if (scheduleID <= 0)
      {
        sMgr.Create();
        _manager.RefreshReferenceData();
        cboSchedule.SelectedIndex = cboSchedule.Items.Count - 1;
      }
      else
      {
        // Opens the existing schedule, then refreshes reference data so edits show in the combo
        // box.
        sMgr.Open(false, scheduleID);
        _manager.RefreshReferenceData();
      }
    }

    private void btnAddParameter_Click(object sender, RoutedEventArgs e)
    {
      // Adds a parameter row linked to the current report and opens its part. The flag is true
      // here for a new row and false in EditParameter for an existing row.
      _manager.ShowPartByDataRow(_manager.Data.Rpt_ReportParameter.AddRpt_ReportParameterRow(GetCurrentRow(), "", "", false), true);
    }

    private void btnEditParameter_Click(object sender, RoutedEventArgs e)
    {
      EditParameter();
    }

    private void grdParameters_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      EditParameter();
    }

    private void EditParameter()
    {
      // SelectedItem is null when nothing is selected, so nothing opens.
      DataRowView row = (DataRowView)grdParameters.SelectedItem;
      if (row == null)
        return;
      _manager.ShowPartByDataRow(row.Row, false);
    }

    private void btnDeleteParameter_Click(object sender, RoutedEventArgs e)
    {
      DataRowView row = (DataRowView)grdParameters.SelectedItem;
      if (row == null)
        return;

      if (MsgBox.Show("Are you sure you wish to delete the selected parameter?", "Delete Parameter", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        row.Row.Delete();
        // The data set is validated again after each confirmed delete.
        Val.Validate(_manager.Data, false);
      }
    }

    private void btnAddQuery_Click(object sender, RoutedEventArgs e)
    {
      // A new query starts with "Excel", an empty byte array and blank or zero fields.
      _manager.ShowPartByDataRow(_manager.Data.Rpt_ReportQuery.AddRpt_ReportQueryRow(GetCurrentRow(), "Excel", new byte[0], "", "", "", "", 0, "", "", false), true);
    }

    private void btnEditQuery_Click(object sender, RoutedEventArgs e)
    {
      EditQuery();
    }

    private void grdReportQuery_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      EditQuery();
    }

    private void EditQuery()
    {
      DataRowView row = (DataRowView)grdReportQuery.SelectedItem;
      if (row == null)
        return;
      _manager.ShowPartByDataRow(row.Row, false);
    }

    private void btnDeleteQuery_Click(object sender, RoutedEventArgs e)
    {
      DataRowView row = (DataRowView)grdReportQuery.SelectedItem;
      if (row == null)
        return;

      if (MsgBox.Show("Are you sure you wish to delete the selected Report Query?", "Delete Report Query", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        row.Row.Delete();
        Val.Validate(_manager.Data, false);
      }
    }

    private void btnAddEmailDelivery_Click(object sender, RoutedEventArgs e)
    {
      // Delivery rows are edited inline, not in a separate part. The RowChanged hook updates the
      // count, and the expander opens so the new row is visible.
      _manager.Data.Rpt_ReportDeliveryEmail.AddRpt_ReportDeliveryEmailRow(GetCurrentRow(), "", "", "", "", "", "", false, false);
      if (!EmailDeliveryExpander.IsExpanded)
        EmailDeliveryExpander.IsExpanded = true;
    }

    private void btnAddFTPDelivery_Click(object sender, RoutedEventArgs e)
    {
      _manager.Data.Rpt_ReportDeliveryFTP.AddRpt_ReportDeliveryFTPRow(GetCurrentRow(), "", 0, "", "", "", false, false, "", false);
      if (!FTPDeliveryExpander.IsExpanded)
        FTPDeliveryExpander.IsExpanded = true;
    }

    private void txtSqlQuery_TextChanged(object sender, EventArgs e)
    {
      // Every edit is written straight to the row, so the tracker or the data set sees it at once.
      GetCurrentRow().ZipfileNameQuery = txtSqlQuery.Text;
    }

    private void txtSqlQuery_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Focuses the editor and moves the caret to the end of the text.
      txtSqlQuery.Focus();
      //activate caret
      txtSqlQuery.SelectionStart = txtSqlQuery.Text.Length;
    }

    #endregion
  }
}
