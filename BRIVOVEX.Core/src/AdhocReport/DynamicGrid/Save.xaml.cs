  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Documents;
  using System.Windows.Input;
  using System.Windows.Media.Animation;
  using System.ServiceModel;
  using System.ComponentModel.DataAnnotations;
  using System.Windows.Controls.Primitives;
  using BRIVOVEX.Core;
  using BRIVOVEX.Core.Utility;
  using BRIVOVEX.Core.DataManager;
  using BRIVOVEX.Core.Permission;
  using System.Data;
  using BRIVOVEX.Core.Utility.MsgBox;




  namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
  {
    public partial class Save : Window
      {
      /// <summary>
      /// When true, OK only writes the options back into the template row and closes with
      /// DialogResult true; no service call is made and the column check is skipped.
      /// </summary>
      public bool DoNotSave { get; set; }
      public Save()
        {
        InitializeComponent();
        _cvsAvailPermission = ((System.Windows.Data.CollectionViewSource)(this.FindResource("cvsAvailPermission")));
        _cvsTemplate = ((System.Windows.Data.CollectionViewSource)(this.FindResource("cvsTemplate")));
        _cvsColumns = ((System.Windows.Data.CollectionViewSource)(this.FindResource("cvsColumns")));
        }


      CollectionViewSource _cvsAvailPermission;
      CollectionViewSource _cvsTemplate;
      CollectionViewSource _cvsColumns;
      dsdAdhocReportTemplate.AdhocReportTemplateRow _templateRow;
      dsdAdhocReportTemplate _templateDataSet;
      dsdFabricatedData _fabData;


    /// <summary>
    /// Call before the window is shown, with the window's DataContext set to templateRow.
    /// templateRow must belong to a dsdAdhocReportTemplate data set that holds only this template,
    /// because that data set is what OK sends. isWatchlist decides whether the watch-list option
    /// can be changed.
    /// </summary>
    public void SetDataBinding(dsdFabricatedData fabData, 
        dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow, 
      bool isWatchlist=false)
      {
      _fabData = fabData;
      _templateRow = templateRow;
      _templateDataSet = (dsdAdhocReportTemplate)_templateRow.Table.DataSet;

      // Add a view source for the permissions
      DataSetHelper.SetDataSource(_cvsAvailPermission, Cache.GetPermissionList(true).Permission);

      // Add a view source for the template
      DataSetHelper.SetDataSource(_cvsTemplate, _templateRow.Table);
      // Makes this row current, so the role list bound through
      // FK_AdhocReportTemplate_AdhocReportTemplateRole shows this template's roles.
      DataSetHelper.SetCurrentRowOnViewSource(_cvsTemplate, templateRow);
      DataSetHelper.SetPartView(this, _cvsTemplate);

      // Without ad-hoc report write access the System share level is hidden.
      if (!Roles.HasAccess("AdhocReportWrite"))
        rdoShareSystem.Visibility = System.Windows.Visibility.Collapsed;
      // Without template write access the Profile share level is hidden.
      if (!Roles.HasAccess("AdhocReportTemplateWrite"))
        rdoShareProfile.Visibility = System.Windows.Visibility.Collapsed;

      // When disabled, the stored watch-list value is still read into the box and written back
      // unchanged.
      chkWatchListOnly.IsEnabled = isWatchlist;

      ReadOptions();

      // Only columns with a priority of zero or more take part in sorting, and -1 marks an
      // unsorted column. The view is ordered by priority, so priorities 5, 0 and 2 list as 0, 2,
      // 5.
      _cvsColumns.Source = new DataView(_fabData.GridColumns, "OrderByPriority > -1", "OrderByPriority ASC", DataViewRowState.CurrentRows);
      }


    /// <summary>
    /// Option slots: 1 is the row limit, 4 is auto-refresh, 5 is group by, 8 is auto expand groups
    /// and 11 is watch-list only. The share choice is read from the template's UserID and
    /// ProfileID.
    /// </summary>
    private void ReadOptions()
      {
      // Default Top
      int DefaultTopRows = 0;
      // Any value that does not parse as an integer, including an empty slot, means no row limit.
      // The number box then keeps its current value.
      if (!int.TryParse(Grid.GetGridOption(_templateRow, 1), out DefaultTopRows))
        chkOverrideDefaultTop.IsChecked = false;
      else
        {
        chkOverrideDefaultTop.IsChecked = true;
        numLimitRows.Value = DefaultTopRows;
        }

      // Auto-Refresh
      var autorefreshstr = Grid.GetGridOption(_templateRow, 4);

      // This option has three states. "0" is off and "1" is on. Anything else, such as an empty
      // slot, shows as indeterminate, meaning it is not set on the template.
      if (autorefreshstr == "0")
        chkAutoRefresh.IsChecked = false;
      else if (autorefreshstr == "1")
        chkAutoRefresh.IsChecked = true;
      else
        chkAutoRefresh.IsChecked = null;

      // Group By
      var groupby = Grid.GetGridOption(_templateRow, 5);
      // Any non-empty value other than "0" counts as on, so "2" also checks the box. WriteOptions
      // only ever stores "0" or "1".
      if ((groupby != "") && (groupby != "0"))
        chkGroupBy.IsChecked = true;
      else
        chkGroupBy.IsChecked = false;


      var watchlistonly = Grid.GetGridOption(_templateRow, 11);

      if ((watchlistonly != "") && (watchlistonly != "0"))
        chkWatchListOnly.IsChecked = true;
      else
        chkWatchListOnly.IsChecked = false;

      // Auto Expand Groups
      chkAutoExpandGroups.IsChecked = (Grid.GetGridOption(_templateRow, 8) == "1");

      // Share: a user's own template, a profile's, or the system's (neither set).
      if (!_templateRow.IsUserIDNull())
        rdoShareUser.IsChecked = true;
      else if (!_templateRow.IsProfileIDNull())
        rdoShareProfile.IsChecked = true;
      else
        rdoShareSystem.IsChecked = true;
      }

    /// <summary>
    /// This reverses ReadOptions. An unchecked row limit and an indeterminate auto-refresh both
    /// store an empty string, which ReadOptions reads back as unset. The share choice sets the
    /// template's UserID and ProfileID.
    /// </summary>
    private void WriteOptions()
      {
      // Default Top
      if ((bool)chkOverrideDefaultTop.IsChecked)
        Grid.SetGridOption(_templateRow, 1, numLimitRows.Value.ToString());
      else
        Grid.SetGridOption(_templateRow, 1, "");

      // Auto-Refresh
      if (chkAutoRefresh.IsChecked == null)
        Grid.SetGridOption(_templateRow, 4, "");
      else if ((bool)chkAutoRefresh.IsChecked)
        Grid.SetGridOption(_templateRow, 4, "1");
      else if (!(bool)chkAutoRefresh.IsChecked)
        Grid.SetGridOption(_templateRow, 4, "0");

      // Group By
      if ((bool)chkGroupBy.IsChecked)
        Grid.SetGridOption(_templateRow, 5, "1");
      else
        Grid.SetGridOption(_templateRow, 5, "0");

      if ((bool)chkAutoExpandGroups.IsChecked)
        Grid.SetGridOption(_templateRow, 8, "1");
      else
        Grid.SetGridOption(_templateRow, 8, "0");

      if ((bool)chkWatchListOnly.IsChecked)
        Grid.SetGridOption(_templateRow, 11, "1");
      else
        Grid.SetGridOption(_templateRow, 11, "0");

      // Share: the user's own template keeps the user, a profile's the active profile.
      var session = Cache.GetSessionInfo();
      if (rdoShareUser.IsChecked == true)
        {
        _templateRow.UserID = session.User[0].UserID;
        _templateRow.SetProfileIDNull();
        }
      else if (rdoShareProfile.IsChecked == true)
        {
        _templateRow.SetUserIDNull();
        _templateRow.ProfileID = session.User[0].ProfileID;
        }
      else if (rdoShareSystem.IsChecked == true)
        {
        _templateRow.SetUserIDNull();
        _templateRow.SetProfileIDNull();
        }
      }


    /// <summary>
    /// Add a new role to the template, prevent duplicates.
    /// </summary>

    private void cmdAddRole_Click(object sender, RoutedEventArgs e)
      {
      // Nothing is selected in the permission combo box, so there is no role to add.
      if (_cvsAvailPermission.View.CurrentItem == null)
        return;

      dsdPermission.PermissionRow permission = (dsdPermission.PermissionRow)((DataRowView)_cvsAvailPermission.View.CurrentItem).Row;

      // The role is added only if no role with this permission key exists yet, so repeated clicks
      // never duplicate it.
      var pRoles = _templateRow.GetAdhocReportTemplateRoleRows()
        .Where(x => x.RoleName == permission.PermissionKey);

      if (pRoles.Count() == 0)
        _templateDataSet.AdhocReportTemplateRole.AddAdhocReportTemplateRoleRow(_templateRow, permission.PermissionKey);

      // Refresh the CVS as the row has probably changed.
      _cvsTemplate.View.Refresh();
      }


    /// <summary>
    /// Delete a role in the list
    /// </summary>

    private void cmdDeleteRole_Click(object sender, RoutedEventArgs e)
      {
      Button cmdDeleteRole = (Button)sender;
      DataRowView drData = (DataRowView)cmdDeleteRole.DataContext;
      // Marks the role row deleted in the template data set. It leaves the bound list, and the
      // deletion stays pending in the data set.
      drData.Delete();
      }

    /// <summary>
    /// Save the template (unless saving is disabled) and close the Save window.
    /// </summary>
    /// 
    private void cmdOK_Click(object sender, RoutedEventArgs e)
      {
      if (DoNotSave)
        {
        WriteOptions();
        DialogResult = true;
        Close();
        }
      else
        {
        try
          {
          Mouse.OverrideCursor = Cursors.Wait;
          IAdhocReport client = WCF.Create<IAdhocReport>();


          // A template with no columns is refused. The return leaves the dialog open, and the
          // finally block still resets the cursor.
          if (_templateRow.GetAdhocReportTemplateColumnRows().Length == 0)
            {
            MsgBox.Show("You cannot save the template with no columns selected.");
            return;
            }


          // Options must be written into the row before it is merged into the data set sent to the
          // service.
          WriteOptions();

          AdhocTemplateData tData;
          // If this is a new template, create it and apply.  If this is an existing one, lock it, apply changes, and save / lock it.
          // The template's own data set is sent, so its columns, sort order, filters, options and
          // roles go with the template row, each with its row state.
          if (_templateRow.RowState == DataRowState.Added)
            {
            tData = client.SaveTemplate(Cache.SessionToken, _templateDataSet, "", true);
            // Brings the values returned by the service back into the local row.
            DataSetMerge.MergeRow(tData.Data.AdhocReportTemplate[0], _templateRow);
            }


          else
            {
            // Lock the existing template, then save the changes under the lock token.
            tData = client.LoadTemplate(Cache.SessionToken, false, _templateRow.AdhocReportTemplateID);
            tData = client.SaveTemplate(Cache.SessionToken, _templateDataSet, tData.LockToken, true);
            DataSetMerge.MergeRow(tData.Data.AdhocReportTemplate[0], _templateRow);
            }
          }
        finally
          {
          Mouse.OverrideCursor = null;
          }
        // This is reached only if the service calls did not throw. An exception propagates after
        // the cursor is reset, and the dialog stays open.
        DialogResult = true;
        Close();
        }
      }

    /// <summary>
    /// This window is getting cancelled.
    /// </summary>

    private void cmdCancel_Click(object sender, RoutedEventArgs e)
      {
      DialogResult = false;
      Close();
      }



    /// <summary>
    /// Show add column dialog
    /// </summary>

    private void cmdAddColumn_Click(object sender, RoutedEventArgs e)
      {
      ChooseOrderByColumn orderByDialog = new ChooseOrderByColumn();
      // The chooser works on the same rows. Any column whose OrderByPriority becomes zero or more
      // shows up in this list, because the view filters on that field.
      orderByDialog.SetDataBindings(_fabData, _templateRow);
      orderByDialog.ShowDialog();
      }




    /// <summary>
    /// Remove the column from the sort by list
    /// </summary>
    private void btnRemoveCol_Click(object sender, RoutedEventArgs e)
      {
      // ---------------------------------------
      // Get the fab and template columns
      // ---------------------------------------

      DataRowView drv = (DataRowView)((FrameworkElement)sender).DataContext;
      dsdFabricatedData.GridColumnsRow fabCol = (dsdFabricatedData.GridColumnsRow)drv.Row;

      // Setting -1 drops the column from the filtered sort list at once. The template column gets
      // the same value so both data sets agree.
      fabCol.OrderByPriority = -1;

      // A template column with the same ID must exist, or First throws.
      dsdAdhocReportTemplate.AdhocReportTemplateColumnRow tCol =
        _templateRow.GetAdhocReportTemplateColumnRows().Where(x => x.AdhocReportTemplateColumnID == fabCol.AdhocReportTemplateColumnID).First();


      tCol.OrderByPriority = -1;
      }


    /// <summary>
    /// Deleted rows are skipped because their fields cannot be read. Nothing happens when no row
    /// matches.
    /// </summary>
    private void UpdateColumnOrderByPriority(long AdhocReportTemplateColumnID, int orderPriortiy)
      {
      var rows = _templateDataSet.AdhocReportTemplateColumn
        .Where(x => x.RowState != DataRowState.Deleted && x.AdhocReportTemplateColumnID == AdhocReportTemplateColumnID);

      if (rows.Count() > 0)
        rows.First().OrderByPriority = orderPriortiy;
      }


    /// <summary>
    /// Swaps the priorities of the selected column and the one above it, in both data sets. For
    /// example, priorities 1 and 3 at rows 0 and 1 become 3 and 1, and the view re-sorts the
    /// selected column upward.
    /// </summary>
    private void MoveColUp_MouseUp(object sender, MouseButtonEventArgs e)
      {
      DataView dvwCols = (DataView)_cvsColumns.Source;
      dsdFabricatedData.GridColumnsRow fabCol = DataSetHelper.GetDataRowFromViewSource<dsdFabricatedData.GridColumnsRow>(_cvsColumns);
      int rowIndex = DataSetHelper.GetRowIndexInDataView(fabCol, dvwCols);

      // Below index 1 there is no row above to swap with.
      if (rowIndex < 1)
        return;

      dsdFabricatedData.GridColumnsRow swapFabCol = (dsdFabricatedData.GridColumnsRow)dvwCols[rowIndex - 1].Row;

      // The neighbour's value is kept before it is overwritten. The template rows get the same
      // numbers so the saved order matches the list.
      int swap = swapFabCol.OrderByPriority;
      swapFabCol.OrderByPriority = fabCol.OrderByPriority;
      UpdateColumnOrderByPriority(swapFabCol.AdhocReportTemplateColumnID, fabCol.OrderByPriority);

      fabCol.OrderByPriority = swap;
      UpdateColumnOrderByPriority(fabCol.AdhocReportTemplateColumnID, swap);
      }

    private void MoveColDown_MouseUp(object sender, MouseButtonEventArgs e)
      {
      DataView dvwCols = (DataView)_cvsColumns.Source;
      dsdFabricatedData.GridColumnsRow fabCol = DataSetHelper.GetDataRowFromViewSource<dsdFabricatedData.GridColumnsRow>(_cvsColumns);
      int rowIndex = DataSetHelper.GetRowIndexInDataView(fabCol, dvwCols);

      // The last row has nothing below it. With 4 rows, index 3 returns here.
      if (rowIndex > dvwCols.Count - 2)
        return;

      dsdFabricatedData.GridColumnsRow swapFabCol = (dsdFabricatedData.GridColumnsRow)dvwCols[rowIndex + 1].Row;

      int swap = swapFabCol.OrderByPriority;
      swapFabCol.OrderByPriority = fabCol.OrderByPriority;
      UpdateColumnOrderByPriority(swapFabCol.AdhocReportTemplateColumnID, fabCol.OrderByPriority);

      fabCol.OrderByPriority = swap;
      UpdateColumnOrderByPriority(fabCol.AdhocReportTemplateColumnID, swap);
      }





    /// <summary>
    /// Copies the direction held in the grid column row to the template column with the same ID,
    /// which must exist.
    /// </summary>
    private void cboDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      DataRowView drv = (DataRowView)((FrameworkElement)sender).DataContext;
      dsdFabricatedData.GridColumnsRow fabCol = (dsdFabricatedData.GridColumnsRow)drv.Row;

      dsdAdhocReportTemplate.AdhocReportTemplateColumnRow tCol =
        _templateRow.GetAdhocReportTemplateColumnRows()
        .Where(x => x.AdhocReportTemplateColumnID == fabCol.AdhocReportTemplateColumnID).First();

      tCol.OrderByDirection = fabCol.OrderByDirection;
      }









#region System Functions


private void Window_Loaded(object sender, RoutedEventArgs e)
  {
    
  }





      private void rdoShareUser_Checked(object sender, RoutedEventArgs e)
        {

        }

      private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

      private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }



#endregion






    }
  }
