/*
 * Shows a preview of a flat-file import on a wizard page. The import runs on a background worker,
 * and a UI timer polls the import's state while it runs. When the preview grid first loads, the
 * page either starts a PreviewPopup whose worker calls ImportData, or shows the stored results at
 * once when nothing has changed. Each timer tick checks FFImport's error text, the cancel flag and
 * the completion flag. It then either aborts the worker and returns to the previous page, or fills
 * the preview and error grids. Settings is the state shared between pages and is passed on to the
 * next or previous page.
 */
using BRIVOVEX.Core.Viewer.WizardViewer;

namespace BRIVOVEX.Core.FFImport.WizardControls
{
  /// <summary>
  /// Interaction logic for Preview.xaml
  /// </summary>
  /// 
  public partial class Preview : WizControl
  {
    /// <summary>
    /// Limits grdPreview_Loaded's work to its first call, since Loaded can fire again when the grid
    /// re-enters the visual tree.
    /// </summary>
    private bool _grdLoaded = false;
    /// <summary>
    /// Set by the popup's cancel button, acted on by the next timer tick, and cleared again in
    /// PreviewComplete.
    /// </summary>
    private bool _cancelPreview = false;


    // The timer
    private System.Windows.Forms.Timer timer1 = null;

    /// <summary>
    /// Created only when grdPreview_Loaded starts a new import, which is also the only place the
    /// timer is enabled, so the tick handler can use it.
    /// </summary>
    private PreviewPopup _prg;

    public Preview()
    {
      InitializeComponent();

      timer1 = new System.Windows.Forms.Timer();
      // Its Interval is never set, so it ticks at the Forms timer default of 100 ms. Ticks run on
      // the UI thread, so the handler can touch controls while the import runs on the worker
      // thread.
      timer1.Tick += new System.EventHandler(timer1_Tick);

      txtMessage.Visibility = System.Windows.Visibility.Collapsed;
      // Hidden rather than Collapsed keeps the error grid's layout space reserved before any
      // errors are shown.
      grdErrs.Visibility = System.Windows.Visibility.Hidden;
    }

    #region Progress Handling


    /// <summary>
    /// Lives as long as the page, so errors from each completed preview are merged into the same
    /// table.
    /// </summary>
    private dsdImportErrors dsImportErrors = new dsdImportErrors();
    private void PreviewComplete()
    {
      _cancelPreview = false;
      // The imported rows of the page's table, as they will be saved.
      grdPreview.ItemsSource = _settings.FFImport.TestDataSet.Tables[_settings.TableName];
      // The error grid gets an item source only when the import reported error rows.
      if (_settings.FFImport.Errors.Rows.Count > 0)
      {
        dsImportErrors.Errors.Merge(_settings.FFImport.Errors);
        grdErrs.ItemsSource = dsImportErrors.Errors;
      }


      tabHeader2.Header = string.Format("{0} Errors, {1} Warnings",
        _settings.FFImport.TotalErrors, _settings.FFImport.TotalWarnings);

      // Both branches set ShowNext, so errors do not block moving on; only the message, its colour
      // and the error grid's visibility differ.
      if (_settings.FFImport.TotalErrors > 0)
      {
        txtMessage.Foreground = System.Windows.Media.Brushes.Red;
        txtMessage.Text = "Errors have been found in the data. Click Next to continue or Cancel to exit and fix.";
        txtMessage.Visibility = System.Windows.Visibility.Visible;
        grdErrs.Visibility = System.Windows.Visibility.Visible;
        ShowNext = true;
      }
      else
      {

        txtMessage.Foreground = System.Windows.Media.Brushes.Green;
        txtMessage.Text = "No errors found. Click Next to continue.";
        txtMessage.Visibility = System.Windows.Visibility.Visible;
        grdErrs.Visibility = System.Windows.Visibility.Hidden;
        ShowNext = true;
      }

      ShowBack = true;

    }

    #endregion

    #region WizControl implementation

    private Settings _settings;
    public Settings Settings
    {
      get { return _settings; }
      set { _settings = value; }
    }

    /// <summary>
    /// The same Settings instance moves on to the next page, and SetGUI copies this page's size and
    /// header onto it.
    /// </summary>
    public override WizControl GetNextControl()
    {
      FinishImport FI = new FinishImport();
      FI.Settings = _settings;
      FI.Settings.SetGUI(this, FI);
      return FI;
    }

    public override WizControl GetPrevControl()
    {
      MapGrid FI = new MapGrid();
      FI.Settings = _settings;
      FI.Settings.SetGUI(this, FI);
      return FI;
    }

    #endregion

    private void timer1_Tick(object sender, System.EventArgs e)
    {
      // Import errors take priority: the timer stops, the message is shown, the worker is aborted
      // and the wizard goes back as if Back had been clicked.
      if (_settings.FFImport.ErrorText.Length > 0)
      {
        timer1.Enabled = false;
        BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show(_settings.FFImport.ErrorText, "ERROR", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        _prg.AbortWork();
        WizardDialog w = Utility.UIHelper.TryFindParent<WizardDialog>(this);
        w.cmdBack_Click(null, null);
      }
      else
      {
        if (_cancelPreview)
        {
          timer1.Enabled = false;
          // Abort is attempted only while the worker thread is still running.
          if (_prg.IsAlive) _prg.AbortWork();
          WizardDialog w = Utility.UIHelper.TryFindParent<WizardDialog>(this);
          w.cmdBack_Click(null, null);
        }

        if (_settings.FFImport._isComplete == true)
        {
          timer1.Enabled = false;
          _prg.AbortWork();
          PreviewComplete();
        }
      }
    }

    private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      _cancelPreview = true;
    }

    private void grdPreview_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      if (!_grdLoaded)
      {

        // Example: if the definition has no changes, TestDataSet exists and the source has not
        // changed, the condition is false and the stored results are shown. Any change, or a
        // missing TestDataSet, starts a new import.
        if (!(_settings.FFImport.ImportDataDefinition.HasChanges() == false &&
              _settings.FFImport.TestDataSet != null) ||
            _settings.FFImport._sourceDataHasChanged)
        {
          timer1.Enabled = true;
          // Runs ImportData on its own thread, with the progress range 0 to the number of rows to
          // import.
          _prg = new PreviewPopup(
            new ProgressWorkerDelegate(ImportData), 0, _settings.FFImport.RowCountToImport, true, true);
          mainGrd.Children.Add(_prg);
          System.Windows.Controls.Grid.SetRow(_prg, 1);
          // The popup also attaches its own cancel handler, so a click both disables its button
          // and sets this page's flag.
          _prg.btnCancel.Click += new System.Windows.RoutedEventHandler(btnCancel_Click);
        }
        else
        {
          PreviewComplete();
        }
      }
      _grdLoaded = true;
    }

    /// <summary>
    /// Runs on the worker thread and hands the popup to FFImport as its progress context, so
    /// ImportDataMonitored can report through it.
    /// </summary>
    private void ImportData(IProgressContext progressControl)
    {
      _settings.FFImport.Progress = progressControl;
      _settings.FFImport.ProgressStatus = "Formatting data...";
      _settings.FFImport.ImportDataMonitored();
    }

    /// <summary>
    /// Applies only to nested child grids (those with a parent row): it hides their group panel,
    /// generates their columns and hides them once loaded if they are empty.
    /// </summary>
    private void grdPreview_DataLoading(object sender, Telerik.Windows.Controls.GridView.GridViewDataLoadingEventArgs e)
    {
      var dataControl = (Telerik.Windows.Controls.GridView.GridViewDataControl)sender;
      if (dataControl.ParentRow != null)
      {
        dataControl.ShowGroupPanel = false;
        dataControl.AutoGenerateColumns = true;

        dataControl.DataLoaded += new System.EventHandler<System.EventArgs>(dataControl_DataLoaded);
      }
    }

    private void dataControl_DataLoaded(object sender, System.EventArgs e)
    {
      var dataControl = (Telerik.Windows.Controls.GridView.GridViewDataControl)sender;
      // Collapses a child grid with no rows so empty detail areas take no space.
      if (dataControl.Items.Count == 0)
        dataControl.Visibility = System.Windows.Visibility.Collapsed;
    }

  }
}
