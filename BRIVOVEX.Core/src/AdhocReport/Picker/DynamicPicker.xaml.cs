/*
 * A WPF picker control that shows picklist data in a Telerik RadGridView and lets callers search,
 * select and read back rows. It works in one of two modes. If no PickerDataView is supplied,
 * Loaded builds the grid columns and sort order from the picklist template and report details
 * named by PickerName, then loads rows through the cache mode or RefreshPicklist. If a caller
 * supplies PickerDataView, the control binds that view and RefreshPicklist only sets its RowFilter
 * from the search terms. All data reaches the grid through the "cvsData" CollectionViewSource, and
 * the LastSearch cache keeps that source between loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace BRIVOVEX.Core.AdhocReport.Picker
{
    /// <summary>
    /// Interaction logic for DynamicPicker.xaml
    /// </summary>
    public partial class DynamicPicker : UserControl
    {
        /// <summary>
        /// Bubbling routed event raised after SetGridColumns has built the grid's columns, so only
        /// in template mode.
        /// </summary>
        public static readonly RoutedEvent ColumnsInitializedEvent = EventManager.RegisterRoutedEvent("ColumnsInitialized", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DynamicPicker));

        public static readonly DependencyProperty AllowMultiSelectProperty = DependencyProperty.Register("AllowMultiSelect", typeof(bool), typeof(DynamicPicker), new PropertyMetadata(false));
        public static readonly DependencyProperty PickerDataViewProperty = DependencyProperty.Register("PickerDataView", typeof(DataView), typeof(DynamicPicker), new PropertyMetadata(null));
        public static readonly DependencyProperty PickerNameProperty = DependencyProperty.Register("PickerName", typeof(string), typeof(DynamicPicker), new PropertyMetadata(""));
        public static readonly DependencyProperty PickerCacheModeProperty = DependencyProperty.Register("PickerCacheMode", typeof(PickerCacheModeType), typeof(DynamicPicker), new PropertyMetadata(PickerCacheModeType.None));

        /// <summary>
        /// Template and report details loaded in UserControl_Loaded, keyed by PickerName;
        /// SetGridColumns reads both, so it must run after they are loaded.
        /// </summary>
        private dsdAdhocReportTemplate _picklistTemplate;
        private dsdAdhocReportDetails _picklistDetails;

        /// <summary>
        /// Row cap used only for the record-count warning; the default of 500 is replaced by the
        /// template option with type ID 1 when one exists.
        /// </summary>
        private int _topcount = 500;
        private bool _showRecordCount = false;
        

        /// <summary>
        /// The resource that carries the grid's data; RefreshPicklist sets its Source on the first
        /// query and refills the same table on later ones.
        /// </summary>
        private CollectionViewSource _cvsData;

        private DependencyPropertyDescriptor _allowMultiSelectDescriptor;
        /// <summary>
        /// Guards against adding the value-changed handler twice, since HookAllowMultiSelect runs
        /// both in the constructor and on every Loaded.
        /// </summary>
        private bool _allowMultiSelectHooked = false;

        public RadGridView RadGrid;

        public event EventHandler PickerDoubleClick;

        public event RoutedEventHandler ColumnsInitialized
        {
            add { AddHandler(ColumnsInitializedEvent, value); }
            remove { RemoveHandler(ColumnsInitializedEvent, value); }
        }

        void RaiseColumnsInitializedEvent()
        {
            // The public RadGrid field is assigned here so that ColumnsInitialized handlers can
            // reach the grid through it.
            this.RadGrid = this.grid;
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DynamicPicker.ColumnsInitializedEvent);

            this.RaiseEvent(newEventArgs);
        }

        public DynamicPicker()
        {
            // The query dictionaries are created up front because RefreshPicklist iterates and
            // clears PickerQueryColumns without a null check.
            PickerQueryColumns = new Dictionary<string, string>();
            PickerAdvancedFilterParams = new Dictionary<string, string>();
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserControl_Unloaded);
            this._cvsData = (CollectionViewSource)this.FindResource("cvsData");
            // Every add or remove in the grid's selection is passed on as SelectedRowsChanged.
            this.grid.SelectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(DynamicPicker.AllowMultiSelectProperty, typeof(DynamicPicker));

            this._allowMultiSelectDescriptor = descriptor;
            // Hooks now and again on each Loaded, because Unloaded removes the hook and a control
            // that is reloaded must get it back.
            HookAllowMultiSelect(this, null);
            this.Loaded += new RoutedEventHandler(HookAllowMultiSelect);
        }

        private void HookAllowMultiSelect(object sender, RoutedEventArgs e)
        {
            if (this._allowMultiSelectDescriptor != null && !this._allowMultiSelectHooked)
            {
                // The descriptor reports changes that skip the CLR setter, such as bindings or
                // XAML, which call SetValue directly, so SelectionMode still follows
                // AllowMultiSelect.
                this._allowMultiSelectDescriptor.AddValueChanged(this, new EventHandler(OnAllowMultiSelectChanged));
                this._allowMultiSelectHooked = true;
            }
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnSelectedRowsChanged(this, new EventArgs());
        }

        /// <summary>
        /// UserControl_Loaded event handler.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself so that template loading and column setup run once per instance,
            // even if the control is unloaded and loaded again.
            Loaded -= UserControl_Loaded;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // A caller-supplied PickerDataView skips all template, column and cache setup;
                // SetDataView has already bound it in that case.
                if (this.PickerDataView == null)
                {
                    this._picklistDetails =
                        AdhocReport.Helpers.GetReportDetails(PickerName, false);

                    this._picklistTemplate =
                        AdhocReport.Helpers.LoadPicklistTemplate(PickerName);

                    dsdAdhocReportTemplate.AdhocReportTemplateOptionRow option = _picklistTemplate.AdhocReportTemplateOption.Where(x => x.AdhocReportOptionTypeID == 1).FirstOrDefault();

                    // The option value must parse as an integer; Convert.ToInt32 throws on text
                    // that does not.
                    if (option != null)
                        this._topcount = Convert.ToInt32(option.OptionValue);

                    SetGridColumns();
                    LoadCacheData();
                }

                ((GridViewDataControl)this.grid).KeyboardCommandProvider = new RadGridViewHelper.DiregardEnterCustomKeyboardCommandProvider(this.grid);
            }
        }

        /// <summary>
        /// Setup the grid column definition
        /// </summary>
        private void SetDataView()
        {
            // With no display columns given, the grid generates one column for each column in the
            // view; otherwise the given list replaces any existing columns.
            if (this.PickerDisplayColumns == null)
                this.grid.AutoGenerateColumns = true;
            else
            {
                this.grid.Columns.Clear();

                this.grid.Columns.AddRange(this.PickerDisplayColumns);
            }

            // Setup the data
            DataSetHelper.SetDataSource(this.FindResource("cvsData"), this.PickerDataView);
        }
        
        /// <summary>
        /// Setup the grid column definition
        /// </summary>
        private void SetGridColumns()
        {
            this.grid.Columns.Clear();

            // Pairs each report column with its dictionary field by FieldName, kept only when the
            // field's dictionary table has the same logical table name, so a field name shared by
            // two tables does not match across them.
            var join =
                from reportCol in this._picklistDetails.AdhocReportColumn
                join dicTblField in this._picklistDetails.DictionaryTableField on reportCol.FieldName equals dicTblField.FieldName
                where dicTblField.DictionaryTableRow.LogicalTableName == reportCol.LogicalTableName
                select new
                {
                    DicTableField = dicTblField,
                    ReportCol = reportCol
                };

            // The checkbox column goes first and only if multi-select is on when the columns are
            // built; turning it on later does not add it.
            if (this.AllowMultiSelect)
                this.grid.Columns.Add(new GridViewSelectColumn() { });

            // Visible columns follow the template's FieldOrder; a template column with no matching
            // report or dictionary field is skipped.
            foreach (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow adhocCol in
                this._picklistTemplate.AdhocReportTemplateColumn.OrderBy(x => x.FieldOrder))
            {
                var gridCol = join.Where(x => x.ReportCol.FieldName == adhocCol.FieldName && x.ReportCol.LogicalTableName == adhocCol.LogicalTableName);

                if (gridCol.Count() == 0)
                    continue;

                GridViewDataColumn dataCol = new GridViewDataColumn();
                // The binding path joins table and field, e.g. logical table "Customer" and field
                // "Name" bind to the data column "Customer_Name".
                dataCol.DataMemberBinding = new System.Windows.Data.Binding(gridCol.First().ReportCol.LogicalTableName + "_" + gridCol.First().ReportCol.FieldName);

                if (gridCol.First().ReportCol.UseAlternateTitle)
                    dataCol.Header = gridCol.First().ReportCol.AlternateTitle;
                else
                    dataCol.Header = gridCol.First().DicTableField.Title;

                if (gridCol.First().ReportCol.IsDisplayable)
                    dataCol.Width = GridViewLength.Auto;
                else
                    dataCol.IsVisible = false;

                this.grid.Columns.Add(dataCol);
            }

            // Required report columns missing from the template are still added, hidden, so their
            // values are bound in each row even though the user cannot see them.
            foreach (var reportCol in join)
            {
                if (!reportCol.ReportCol.IsRequired)
                    continue;

                var adhocCols = _picklistTemplate.AdhocReportTemplateColumn.Where(x => x.FieldName == reportCol.ReportCol.FieldName && x.LogicalTableName == reportCol.ReportCol.LogicalTableName);

                if (adhocCols.Count() == 0)
                {
                    GridViewDataColumn dataCol = new GridViewDataColumn();
                    dataCol.DataMemberBinding = new System.Windows.Data.Binding(reportCol.ReportCol.LogicalTableName + "_" + reportCol.ReportCol.FieldName);

                    if (reportCol.ReportCol.UseAlternateTitle)
                        dataCol.Header = reportCol.ReportCol.AlternateTitle;
                    else
                        dataCol.Header = reportCol.DicTableField.Title;

                    dataCol.IsVisible = false;
                    this.grid.Columns.Add(dataCol);
                }
            }

            // Template option type 6 holds the sort list as comma-separated entries of "ColumnName
            // [DESC]".
            dsdAdhocReportTemplate.AdhocReportTemplateRow templRow = _picklistTemplate.AdhocReportTemplate[0];

            this.grid.SortDescriptors.Clear();

            string sortOption = GetGridPickerOption(templRow, 6);

            if (sortOption.Length > 0)
            {
                string[] sortList = sortOption.Split(',');

                foreach (string sortCol in sortList)
                {
                    // Example: "Name DESC,Code" gives Name descending and Code with one token; the
                    // direction is set only when there are exactly two words, and any second word
                    // other than DESC means ascending.
                    string[] sortCols = sortCol.Split(' ');

                    ColumnSortDescriptor desc = new ColumnSortDescriptor();
                    // The first word is looked up by name in the grid's columns just built, so it
                    // has to match a column name there.
                    desc.Column = this.grid.Columns[sortCols[0]];

                    if (sortCols.Length == 2)
                        if (sortCols[1] == "DESC")
                            desc.SortDirection = System.ComponentModel.ListSortDirection.Descending;
                        else
                            desc.SortDirection = System.ComponentModel.ListSortDirection.Ascending;

                    this.grid.SortDescriptors.Add(desc);
                }
            }

            RaiseColumnsInitializedEvent();
        }

        private void LoadCacheData()
        {
            // LastSearch restores the rows that were shown when the control was last unloaded;
            // nothing is loaded if no earlier search was saved.
            if (PickerCacheMode == PickerCacheModeType.LastSearch)
            {
                var cacheResult = Cache.GetObject(string.Format("{0}_LastPicklistSearch", this.PickerName));

                if (cacheResult != null)
                    DataSetHelper.SetDataSource(this.FindResource("cvsData"), cacheResult);
            }
            else if (PickerCacheMode == PickerCacheModeType.FullCache)
            {
                // FullCache shares one full result per PickerName: the first control queries and
                // stores the rows, and later ones bind the cached source without a query.
                var cacheResult = Cache.GetObject(string.Format("{0}_PicklistFullCache", this.PickerName));

                if (cacheResult != null)
                    DataSetHelper.SetDataSource(this.FindResource("cvsData"), cacheResult);
                else
                {
                    RefreshPicklist();
                    Cache.SetObject(string.Format("{0}_PicklistFullCache", this.PickerName), ((CollectionViewSource)this.FindResource("cvsData")).Source);
                }
            }

        }

        /// <summary>
        /// Runs on every unload, so the LastSearch cache always holds the rows bound at the time
        /// the control was removed.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (PickerCacheMode == PickerCacheModeType.LastSearch)
                Cache.SetObject(string.Format("{0}_LastPicklistSearch", this.PickerName), ((CollectionViewSource)this.FindResource("cvsData")).Source);

            if (this._allowMultiSelectDescriptor != null && this._allowMultiSelectHooked)
            {
                // A new delegate over the same instance method compares equal to the one added, so
                // this removes the hook that was added.
                this._allowMultiSelectDescriptor.RemoveValueChanged(this, new EventHandler(OnAllowMultiSelectChanged));
                this._allowMultiSelectHooked = false;
            }
        }

        public static string GetGridPickerOption(dsdAdhocReportTemplate.AdhocReportTemplateRow TemplateRow, long OptionTypeID)
        {
            // Returns the value of the first option row of the given type, or "" when there is
            // none, so callers can test Length instead of null.
            dsdAdhocReportTemplate.AdhocReportTemplateOptionRow optRow
                    = TemplateRow.GetAdhocReportTemplateOptionRows().Where(x => x.AdhocReportOptionTypeID == OptionTypeID).FirstOrDefault();

            if (optRow == null)
                return "";

            return optRow.OptionValue;
        }

        public event EventHandler AllowMultiSelectChanged;

        /// <summary>
        /// Keeps the grid's selection mode in step with AllowMultiSelect, then tells subscribers.
        /// </summary>
        public virtual void OnAllowMultiSelectChanged(object sender, EventArgs args)
        {
            if (this.AllowMultiSelect)
                this.grid.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
            else
                this.grid.SelectionMode = System.Windows.Controls.SelectionMode.Single;

            if (AllowMultiSelectChanged != null)
                AllowMultiSelectChanged(this, new EventArgs());
        }

        public bool AllowMultiSelect
        {
            get { return (bool)GetValue(AllowMultiSelectProperty); }
            // Sets the value and applies it directly, so the grid's selection mode follows even
            // before the descriptor hook is in place.
            set
            {
                SetValue(AllowMultiSelectProperty, value);
                OnAllowMultiSelectChanged(this, new EventArgs());
            }
        }

        public bool ShowRecordCountWarning
        {
            get { return _showRecordCount; }
            set
            {
                _showRecordCount = value;
            }
        }

        public List<GridViewDataColumn> PickerDisplayColumns { get; set; }

        public DataView PickerDataView
        {
            get { return (DataView)GetValue(PickerDataViewProperty); }
            // Binding a view here also rebuilds the columns and binds the data source right away
            // through SetDataView.
            set 
            { 
                SetValue(PickerDataViewProperty, value);
                SetDataView();
            }
        }

        public string PickerName
        {
            get { return (string)GetValue(PickerNameProperty); }
            set
            {
                SetValue(PickerNameProperty, value);
            }
        }

        public PickerCacheModeType PickerCacheMode
        {
            get { return (PickerCacheModeType)GetValue(PickerCacheModeProperty); }
            set
            {
                SetValue(PickerCacheModeProperty, value);
            }
        }

        /// <summary>
        /// Reads and writes the RowFilter of the grid's ItemsSource and expects that source to be a
        /// DataView.
        /// </summary>
        public string PickerGridFilter
        {
            get { return ((DataView)this.grid.ItemsSource).RowFilter; }
            set
            {
                ((DataView)this.grid.ItemsSource).RowFilter = value;
            }
        }

        public Dictionary<string, string> PickerQueryColumns { get; set; }
        public string PickerSearchString { get; set; }
        public string PickerQueryTable { get; set; }

        public RadGridView Grid { get { return this.grid; } }
        public Dictionary<string, string> PickerAdvancedFilterParams { get; set; }
        public string PickerAdvancedFilter { get; set; }
        /// <summary>
        /// Set the focus at the grid
        /// </summary>
        /// 
        public void SetGridFocus()
        {
            this.grid.Focus();
        }

        /// <summary>
        /// An index outside 0 to Count - 1 is ignored; e.g. with 3 items only 0, 1 and 2 select a
        /// row. An item that is not a DataRowView is skipped as well.
        /// </summary>
        public void SetSelectedItemByIndex(int index)
        {
            if (index < 0 || index > this.grid.Items.Count - 1)
                return;

            DataRowView RowView = this.grid.Items[index] as DataRowView;

            if (RowView != null)
                AddSelectedItem(RowView);
        }

        /// <summary>
        /// Items that are not DataRowView are skipped, so the array holds only data rows.
        /// </summary>
        public DataRow[] GetSelectedRows()
        {
            List<DataRow> ret = new List<DataRow>();
            foreach (object rowSelected in grid.SelectedItems)
            {
                if (rowSelected is DataRowView)
                    ret.Add((rowSelected as DataRowView).Row);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Returns the rows behind the selected items, like GetSelectedRows, but casts each item
        /// directly, so an item that is not a DataRowView throws InvalidCastException.
        /// </summary>
        public DataRow[] GetRows()
        {
            List<DataRow> ret = new List<DataRow>();
            foreach (object rowSelected in grid.SelectedItems)
                ret.Add(((DataRowView)rowSelected).Row);

            return ret.ToArray();
        }

        public DataRowView[] GetSelectedItems()
        {
            List<DataRowView> ret = new List<DataRowView>();
            foreach (object rowSelected in grid.SelectedItems)
                ret.Add((DataRowView)rowSelected);

            return ret.ToArray();
        }

        /// <summary>
        /// Returns every item in the grid's Items collection, not only the selected ones; each item
        /// is cast directly to DataRowView.
        /// </summary>
        public DataRowView[] GetItems()
        {
            List<DataRowView> ret = new List<DataRowView>();
            foreach (object rowSelected in grid.Items)
                ret.Add((DataRowView)rowSelected);

            return ret.ToArray();
        }

        public long GetItemCount()
        {
            return grid.Items.Count;
        }

        public void DeselectAll()
        {
            // Clears the grid's SelectedItem.
            this.grid.SelectedItem = null;
        }

        public void AddSelectedItem(DataRowView RowView)
        {
            // In multi-select mode the row is added to the current selection; in single mode it
            // replaces it.
            if (AllowMultiSelect)
                this.grid.SelectedItems.Add(RowView);
            else
                this.grid.SelectedItem = RowView;

            this.grid.CurrentItem = RowView;

            // Scrolling is asynchronous, so callers that need the row on screen and focused should
            // wait for PickerAsyncScrollFinished, which is raised at the end of this callback.
            grid.ScrollIntoViewAsync(grid.CurrentItem, (r) => 
            {
                GridViewRow row = r as GridViewRow;
                // The row container can be null if it was not realized; the current cell is still
                // set to the first visible column.
                if (row != null)
                {
                    row.IsCurrent = true;
                    row.Focus();
                }
               
                var visibleColumns = grid.Columns.Cast<Telerik.Windows.Controls.GridViewColumn>().Where(x => x.IsVisible);
                if (visibleColumns.FirstOrDefault() != null)
                    grid.CurrentCellInfo = new GridViewCellInfo(this.grid.CurrentItem, visibleColumns.FirstOrDefault());

                OnPickerAsyncScrollFinished(this.grid, null);
            });
        }

        /// <summary>
        /// In query mode this loads rows from the data source and returns the table. With a
        /// supplied PickerDataView it only filters that view, and returns null.
        /// </summary>
        public DataTable RefreshPicklist()
        {
            DataTable _returnTable = null;

            int count = 0;
            string sFilterCriteria = " (Filter:";

            if (this.PickerDataView == null)
            {
                // A non-empty advanced filter takes priority; the search string, query table and
                // query columns are then not passed.
                if (this.PickerAdvancedFilter != null && this.PickerAdvancedFilter != "")
                    _returnTable = AdhocReport.Helpers.LoadPicklistData(this.PickerName, true, this.PickerAdvancedFilter, PickerAdvancedFilterParams).Tables[0];
                else
                    _returnTable = AdhocReport.Helpers.LoadPicklistData(this.PickerName, true, this.PickerSearchString, this.PickerQueryTable, this.PickerQueryColumns).Tables[0];

                if (this._cvsData.Source == null)
                {
                    // The first query binds the returned table's DefaultView. Later queries clear
                    // that same table and import the new rows, so the grid stays bound to the same
                    // view object.
                    this._cvsData.Source = _returnTable.DefaultView;
                }
                else
                {
                    DataTable dt = (this._cvsData.Source as DataView).Table;

                    dt.Clear();
                    foreach (DataRow row in _returnTable.Rows)
                    {
                        dt.ImportRow(row);
                    }
                }
                count = _returnTable.Rows.Count;

                foreach (KeyValuePair<string, string> cond in this.PickerQueryColumns)
                {
                    // Query-column entries that contain ProfileID or IsDeleted are left out of the
                    // filter text.
                    if (cond.Value.Contains("=") && (!cond.Value.Contains("ProfileID") && !cond.Value.Contains("IsDeleted")))
                    {
                        sFilterCriteria += " " + cond.Value.Split('=')[0] + " \"" + cond.Value.Split('=')[1] + "\",";
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.PickerSearchString))
                {
                    // Commas become spaces, so commas separate terms like spaces do. Quoted
                    // phrases are taken first and removed, then the rest splits on spaces; e.g.
                    // "new york",smith yields the terms new york and smith.
                    string newFilterString = PickerSearchString.Replace(',', ' ');

                    List<string> filterTerms = new List<string>();
                    MatchCollection sFilterMatch = Regex.Matches(newFilterString, "\"(.*?)\"");

                    //get the text in-between the quotes and add to filter terms
                    foreach (Match g in sFilterMatch)
                    {
                        var sFilterTerm = g.Value.Trim('"');

                        if (sFilterTerm.Trim() != "")
                            filterTerms.Add(sFilterTerm);

                        newFilterString = newFilterString.Replace(g.Value, "");
                    }

                    //now, get whatever filter terms are left (terms that don't have quotes around them)
                    foreach (var sFilterTerm in newFilterString.Split(' '))
                    {
                        if (sFilterTerm.Trim() != "")
                            filterTerms.Add(sFilterTerm.Trim());
                    }

                    string sFilter = "";

                    // Each query-column value is used as the column expression in the filter. For
                    // column Name and the terms above, the filter becomes (Name LIKE '%new york%')
                    // OR (Name LIKE '%smith%').
                    foreach (KeyValuePair<string, string> cond in this.PickerQueryColumns)
                    {
                        if (cond.Value.Contains("=") && (!cond.Value.Contains("ProfileID") && !cond.Value.Contains("IsDeleted")))
                            sFilterCriteria += " " + cond.Value.Split('=')[0] + " \"" + cond.Value.Split('=')[1] + "\",";

                        //setup the filters
                        foreach (var sFilterTerm in filterTerms)
                            sFilter += String.Format("({0} LIKE '%{1}%') OR ", cond.Value, EscapeLikeValue(sFilterTerm));
                    }

                    if (sFilter != "")
                    {
                        // Removes the trailing " OR " (4 characters). If there are no query
                        // columns or no terms, the filter stays empty and the view's earlier
                        // RowFilter is left unchanged.
                        sFilter = sFilter.Substring(0, sFilter.Length - 4);
                        this.PickerDataView.RowFilter = sFilter;
                    }

                }
                else
                {
                    this.PickerDataView.RowFilter = "";
                }
                count = this.PickerDataView.Count;
            }

            if (_showRecordCount)
            {
                this.tbRecordCount.Visibility = System.Windows.Visibility.Visible;

                // The warning shows only in query mode, when the rows returned reach the cap; e.g.
                // with a cap of 500, 500 rows show "First 500 Results Shown...".
                if (count >= this._topcount && this.PickerDataView == null)
                {
                    this.tbRecordCount.FontWeight = System.Windows.FontWeights.Bold;
                    this.tbRecordCount.Foreground = System.Windows.Media.Brushes.Red;
                    this.tbRecordCount.Text = "First " + this._topcount + " Results Shown. Please specify some filter criteria to narrow the results.";
                }
                else
                {
                    this.tbRecordCount.FontWeight = System.Windows.FontWeights.Normal;
                    // Uses the skin's label brush when the application defines one, otherwise
                    // black.
                    Brush foregroundBrush = (Brush)Application.Current.TryFindResource("Skin_LabelForegroundBrush");

                    if (foregroundBrush != null)
                        this.tbRecordCount.Foreground = foregroundBrush;
                    else
                        this.tbRecordCount.Foreground = System.Windows.Media.Brushes.Black;

                    this.tbRecordCount.Text = count.ToString() + " Records Returned";
                }
            }
            else
                this.tbRecordCount.Visibility = System.Windows.Visibility.Collapsed;

            // The query columns are cleared after every refresh, so callers must fill them again
            // before the next call.
            this.PickerQueryColumns.Clear();
      
            return _returnTable;
        }

        /// <summary>
        /// Escapes a term for a DataView LIKE pattern: [, ], * and % are wrapped in brackets, so
        /// they match as literal characters. A single quote is doubled so the quoted literal does
        /// not end early; e.g. 50%'s becomes 50[%]''s.
        /// </summary>
        internal static string EscapeLikeValue(string value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char ch in value)
            {
                if (ch == '[' || ch == ']' || ch == '*' || ch == '%')
                    escaped.Append('[').Append(ch).Append(']');
                else if (ch == '\'')
                    escaped.Append("''");
                else
                    escaped.Append(ch);
            }

            return escaped.ToString();
        }
        
        private void gridItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // In multi-select mode any double-click fires while rows are selected. In single mode
            // it fires only when the click came from inside a grid row, so double-clicks on the
            // header or empty space are ignored.
            if (AllowMultiSelect)
            {
                if (grid.SelectedItems.Count > 0)
                    if (PickerDoubleClick != null)
                        PickerDoubleClick(this, new EventArgs());
            }
            else
            {
                if (((FrameworkElement)e.OriginalSource).ParentOfType<GridViewRow>() != null)
                    if (PickerDoubleClick != null)
                        PickerDoubleClick(this, new EventArgs());
            }
        }

        public event EventHandler<CellEventArgs> PickerCellLoaded;

        public virtual void OnPickerCellLoaded(object sender, CellEventArgs e)
        {
            if (PickerCellLoaded != null)
                PickerCellLoaded(sender, e);
        }

        public event EventHandler<RowLoadedEventArgs> PickerRowLoaded;

        public virtual void OnPickerRowLoaded(object sender, RowLoadedEventArgs e)
        {
            if (PickerRowLoaded != null)
                PickerRowLoaded(sender, e);
        }

        public event EventHandler<EventArgs> PickerDataLoaded;

        private void OnPickerDataLoaded(object sender, EventArgs e)
        {
            if (PickerDataLoaded != null)
                PickerDataLoaded(sender, e);
        }

        public event EventHandler<EventArgs> PickerAsyncScrollFinished;

        private void OnPickerAsyncScrollFinished(object sender, EventArgs e)
        {
            if (PickerAsyncScrollFinished != null)
                PickerAsyncScrollFinished(sender, e);
        }

        /// <summary>
        /// Get excel data from grid
        /// </summary>
        public string GetExcelGridData()
        {
            return this.grid.ToExcelML(); 
        }

        public string GetCSVGridData()
        {
            return this.grid.ToCsv();
        }

        public event EventHandler SelectedRowsChanged;

        public virtual void OnSelectedRowsChanged(object sender, EventArgs e)
        {
            if (SelectedRowsChanged != null)
                SelectedRowsChanged(sender, e);
        }

        private void grid_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
        }

        private CustomFilterDescriptor customFilterDescriptor;
        /// <summary>
        /// Created on first access from the grid's data columns and added to the grid's filter
        /// descriptors once; later reads return the same instance.
        /// </summary>
        public CustomFilterDescriptor CustomFilterDescriptor
        {
            get
            {
                if (this.customFilterDescriptor == null)
                {
                    this.customFilterDescriptor = new CustomFilterDescriptor(this.grid.Columns.OfType<GridViewDataColumn>());
                    this.grid.FilterDescriptors.Add(this.customFilterDescriptor);
                }

                return this.customFilterDescriptor;
            }
        }
    }
}
