using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BRIVOVEX.Core.Utility;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
    /// <summary>
    /// The ad hoc report grid that the dashboards show. It runs one template of an ad hoc report
    /// (GridName; when empty, the full type name of the control that hosts the grid) and lists the
    /// flattened result, whose columns are named "LogicalTableName_FieldName". The user picks the
    /// template, its columns, sort order and filters, and saves it, through the GridRibbonGroup
    /// that sits beside the grid in the dashboard's ribbon.
    /// </summary>
    public partial class Grid : UserControl
    {
        public static readonly DependencyProperty GridNameProperty = DependencyProperty.Register("GridName", typeof(string), typeof(Grid), new PropertyMetadata(""));

        private CollectionViewSource _cvsData;
        private GridRibbonGroup _ribbonGroup = null;

        private dsdAdhocReportDetails _details = null;
        /// <summary>All the templates of the report the user may use.</summary>
        private dsdAdhocReportTemplate _templates = null;
        /// <summary>A copy of _templates holding only the template shown, edited by the dialogs.</summary>
        private dsdAdhocReportTemplate _template = null;
        private dsdFabricatedData _fabData = null;
        private string _templateName = null;
        private bool _isDataLoaded = false;

        public event EventHandler GridDoubleClick;
        public event EventHandler SelectedRowsChanged;
        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        public Grid()
        {
            InitializeComponent();
            _cvsData = (CollectionViewSource)FindResource("cvsData");
            grdData.SelectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
            Loaded += new RoutedEventHandler(Grid_Loaded);
        }

        /// <summary>The name of the ad hoc report the grid runs.</summary>
        public string GridName
        {
            get { return (string)GetValue(GridNameProperty); }
            set { SetValue(GridNameProperty, value); }
        }

        /// <summary>Passed to the report run, which then lists the rows of that profile.</summary>
        public long? ProfileID { get; set; }

        /// <summary>The template shown, or null before the first load.</summary>
        public dsdAdhocReportTemplate.AdhocReportTemplateRow TemplateRow
        {
            get { return _template == null ? null : _template.AdhocReportTemplate[0]; }
        }

        /// <summary>
        /// GridName, or, when it is not set, the full type name of the nearest UserControl above the
        /// grid (the dashboard).
        /// </summary>
        public string ReportName
        {
            get
            {
                if (!string.IsNullOrEmpty(GridName))
                    return GridName;

                DependencyObject host = Parent;
                while (host != null && !(host is UserControl))
                    host = LogicalTreeHelper.GetParent(host);

                return host == null ? "" : host.GetType().FullName;
            }
        }

        #region Loading

        /// <summary>
        /// Runs the template again and shows the result. ForceRefresh first reloads the report
        /// details and the templates from the server; otherwise they are loaded only the first
        /// time.
        /// </summary>
        public void RefreshGrid(bool ForceRefresh = false)
        {
            if (_template == null || ForceRefresh)
                LoadTemplates(ForceRefresh);

            LoadData();
        }

        /// <summary>
        /// Shows the current values of the rows again. With the template's auto-refresh option
        /// (4) on, the template is run again instead.
        /// </summary>
        public void RefreshCells(object sender)
        {
            if (!_isDataLoaded)
                return;

            if (GetGridOption(TemplateRow, 4) == "1")
                LoadData();
            else
                grdData.Items.Refresh();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Hosts that never call RefreshGrid get their rows when the grid is first shown.
            if (!_isDataLoaded)
                RefreshGrid(false);
        }

        private void LoadTemplates(bool ForceRefresh)
        {
            string reportName = ReportName;

            _details = Helpers.GetReportDetails(reportName, ForceRefresh);

            IAdhocReport proxy = WCF.Create<IAdhocReport>();
            _templates = proxy.GetAllTemplates(Cache.SessionToken, reportName);

            if (_templates.AdhocReportTemplate.Count == 0)
                throw new ArgumentException("Could not find the grid: " + reportName);

            // The template chosen last stays chosen while it exists.
            if (_templateName == null)
                _templateName = (string)Cache.GetObject(string.Format("{0}_GridTemplate", reportName));

            dsdAdhocReportTemplate.AdhocReportTemplateRow chosen = _templates.AdhocReportTemplate.Where(x => x.Name == _templateName).FirstOrDefault();

            if (chosen == null)
                chosen = GetDefaultTemplate(_templates);

            SetTemplate(chosen);
        }

        /// <summary>
        /// The highest template marked default; without one, the user's own template before the
        /// profile's before the system's, the newest first.
        /// </summary>
        private static dsdAdhocReportTemplate.AdhocReportTemplateRow GetDefaultTemplate(dsdAdhocReportTemplate templates)
        {
            dsdAdhocReportTemplate.AdhocReportTemplateRow defaultTemplate = Helpers.GetDefaultTemplate(templates);

            if (defaultTemplate != null)
                return defaultTemplate;

            return (from x in templates.AdhocReportTemplate
                    orderby Convert.ToString(x["UserID"]) descending,
                        Convert.ToString(x["ProfileID"]) descending,
                        x.AdhocReportTemplateID descending
                    select x).First();
        }

        /// <summary>
        /// Makes the template the one shown: a copy holding only it is taken, and the columns are
        /// built for it.
        /// </summary>
        private void SetTemplate(dsdAdhocReportTemplate.AdhocReportTemplateRow chosen)
        {
            long templateID = chosen.AdhocReportTemplateID;
            _templateName = chosen.Name;
            Cache.SetObject(string.Format("{0}_GridTemplate", ReportName), _templateName);

            _template = (dsdAdhocReportTemplate)_templates.Copy();

            // The other templates are deleted with their child rows (the relations cascade), and
            // AcceptChanges drops them, so AdhocReportTemplate[0] is the template shown.
            foreach (dsdAdhocReportTemplate.AdhocReportTemplateRow row in _template.AdhocReportTemplate.Where(x => x.AdhocReportTemplateID != templateID).ToArray())
                row.Delete();

            _template.AcceptChanges();

            tbTemplate.Text = _templateName;

            SetGridColumns();

            if (_ribbonGroup != null)
                _ribbonGroup.SetTemplates(GetTemplateItems(), _templateName);
        }

        /// <summary>The templates for the ribbon's list, named by whom they belong to.</summary>
        internal List<TEMPLATEITEM> GetTemplateItems()
        {
            List<TEMPLATEITEM> items = new List<TEMPLATEITEM>();

            foreach (dsdAdhocReportTemplate.AdhocReportTemplateRow row in _templates.AdhocReportTemplate.OrderBy(x => x.Name))
            {
                TEMPLATEITEM item = new TEMPLATEITEM();
                item.Name = row.Name;
                item.Description = row.Description;
                item.IsUserTemplate = !row.IsUserIDNull();
                item.IsSharedTemplate = row.IsUserIDNull() && !row.IsProfileIDNull();
                item.IsSystemTemplate = row.IsUserIDNull() && row.IsProfileIDNull();

                if (item.IsUserTemplate)
                    item.DisplayName = row.Name + " (User)";
                else if (item.IsSharedTemplate)
                    item.DisplayName = row.Name + " (Profile)";
                else
                    item.DisplayName = row.Name + " (System)";

                items.Add(item);
            }

            return items;
        }

        /// <summary>Shows another template of the report and runs it.</summary>
        public void SelectTemplate(string TemplateName)
        {
            if (_templates == null || TemplateName == _templateName)
                return;

            dsdAdhocReportTemplate.AdhocReportTemplateRow chosen = _templates.AdhocReportTemplate.Where(x => x.Name == TemplateName).FirstOrDefault();

            if (chosen == null)
                return;

            SetTemplate(chosen);
            LoadData();
        }

        /// <summary>
        /// Builds the grid columns from the template's columns, in FieldOrder, titled from the
        /// report's columns or their dictionary fields. Required report columns that the template
        /// leaves out are added hidden, so their values can still be read from the selected rows.
        /// The same columns go into the fabricated GridColumns table that the sort dialogs use.
        /// </summary>
        private void SetGridColumns()
        {
            grdData.Columns.Clear();
            grdData.SortDescriptors.Clear();
            _fabData = new dsdFabricatedData();

            var join =
                from reportCol in _details.AdhocReportColumn
                join dicTblField in _details.DictionaryTableField on reportCol.FieldName equals dicTblField.FieldName
                where dicTblField.DictionaryTableRow.LogicalTableName == reportCol.LogicalTableName
                select new
                {
                    DicTableField = dicTblField,
                    ReportCol = reportCol
                };

            foreach (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow adhocCol in _template.AdhocReportTemplateColumn.Where(x => x.RowState != DataRowState.Deleted).OrderBy(x => x.FieldOrder))
            {
                var gridCol = join.Where(x => x.ReportCol.FieldName == adhocCol.FieldName && x.ReportCol.LogicalTableName == adhocCol.LogicalTableName).FirstOrDefault();

                if (gridCol == null)
                    continue;

                string title = gridCol.ReportCol.UseAlternateTitle ? gridCol.ReportCol.AlternateTitle : gridCol.DicTableField.Title;
                string description = gridCol.ReportCol.UseAlternateDescription ? gridCol.ReportCol.AlternateDescription : gridCol.DicTableField.Description;

                GridViewDataColumn dataCol = new GridViewDataColumn();
                dataCol.DataMemberBinding = new Binding(adhocCol.LogicalTableName + "_" + adhocCol.FieldName);
                dataCol.Header = title;
                dataCol.ToolTip = description;

                if (!gridCol.ReportCol.IsDisplayable)
                    dataCol.IsVisible = false;

                grdData.Columns.Add(dataCol);

                dsdFabricatedData.GridColumnsRow fabCol = _fabData.GridColumns.NewTypedRow();
                fabCol.AdhocReportTemplateColumnID = adhocCol.AdhocReportTemplateColumnID;
                fabCol.Title = title;
                fabCol.Description = description;
                fabCol.DisplayOrder = adhocCol.FieldOrder;
                fabCol.LogicalTableName = adhocCol.LogicalTableName;
                fabCol.FieldName = adhocCol.FieldName;
                fabCol.OrderByPriority = adhocCol.OrderByPriority;
                fabCol.OrderByDirection = adhocCol.OrderByDirection;
                fabCol["ColumnName"] = title;
                _fabData.GridColumns.Rows.Add(fabCol);
            }

            foreach (var reportCol in join.Where(x => x.ReportCol.IsRequired))
            {
                if (_template.AdhocReportTemplateColumn.Any(x => x.RowState != DataRowState.Deleted && x.FieldName == reportCol.ReportCol.FieldName && x.LogicalTableName == reportCol.ReportCol.LogicalTableName))
                    continue;

                GridViewDataColumn dataCol = new GridViewDataColumn();
                dataCol.DataMemberBinding = new Binding(reportCol.ReportCol.LogicalTableName + "_" + reportCol.ReportCol.FieldName);
                dataCol.Header = reportCol.ReportCol.UseAlternateTitle ? reportCol.ReportCol.AlternateTitle : reportCol.DicTableField.Title;
                dataCol.IsVisible = false;
                grdData.Columns.Add(dataCol);
            }

            // The sort keys are the template columns with a priority of 0 or more, lowest first.
            foreach (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow adhocCol in _template.AdhocReportTemplateColumn.Where(x => x.RowState != DataRowState.Deleted && x.OrderByPriority > -1).OrderBy(x => x.OrderByPriority))
            {
                Telerik.Windows.Controls.GridViewColumn column = grdData.Columns[adhocCol.LogicalTableName + "_" + adhocCol.FieldName];

                if (column == null)
                    continue;

                ColumnSortDescriptor desc = new ColumnSortDescriptor();
                desc.Column = column;
                desc.SortDirection = adhocCol.OrderByDirection == "DESC" ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
                grdData.SortDescriptors.Add(desc);
            }

            // Option 5 shows the group panel.
            string groupBy = GetGridOption(TemplateRow, 5);
            grdData.ShowGroupPanel = groupBy != "" && groupBy != "0";
        }

        /// <summary>
        /// Answers the template's prompts (Helpers.PopulateUserPromptFields) on a copy of it, runs it with the row limit of option 1
        /// (none when absent) and the watch-list option 11, and shows the flattened result. A
        /// cancelled prompt leaves the rows as they were.
        /// </summary>
        private void LoadData()
        {
            dsdAdhocReportTemplate runTemplate = (dsdAdhocReportTemplate)_template.Copy();
            // As in ReportManager.GetPreviewData: the copy drops the deleted rows before it is run.
            runTemplate.AcceptChanges();
            dsdAdhocReportTemplate.AdhocReportTemplateRow templRow = runTemplate.AdhocReportTemplate[0];

            _isDataLoaded = true;

            if (!Helpers.PopulateUserPromptFields(runTemplate))
                return;

            int topCount;
            if (!int.TryParse(GetGridOption(templRow, 1), out topCount))
                topCount = 0;

            bool isWatchList = GetGridOption(templRow, 11) == "1";

            IAdhocReport proxy = WCF.Create<IAdhocReport>();
            DataSet data;

            if (runTemplate.AdhocReportTemplateFilter.Count == 0)
                data = proxy.RunSmartReport(Cache.SessionToken, runTemplate, topCount, 0, isWatchList, ProfileID);
            else
                data = proxy.RunReport(Cache.SessionToken, runTemplate, topCount, 0, isWatchList, ProfileID);

            DataTable table = DataSetPlaner.FlattenData(data, false).Tables[0];

            SetWatchListColumn(table);

            DataSetHelper.SetDataSource(_cvsData, table.DefaultView);
            tbRecordCount.Text = string.Format("{0} records", table.Rows.Count);
        }

        /// <summary>
        /// A result that carries the watch-list flag gets a first column marking the watched rows.
        /// </summary>
        private void SetWatchListColumn(DataTable table)
        {
            string watchColumn = table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).Where(x => x.EndsWith(Cache.WatchListColumnName)).FirstOrDefault();

            if (watchColumn == null || grdData.Columns[watchColumn] != null)
                return;

            // The selector reads the flag under its own name.
            if (watchColumn != Cache.WatchListColumnName)
                table.Columns[watchColumn].ColumnName = Cache.WatchListColumnName;

            Telerik.Windows.Controls.GridViewColumn column = new Telerik.Windows.Controls.GridViewColumn();
            column.UniqueName = Cache.WatchListColumnName;
            column.CellTemplateSelector = (DataTemplateSelector)FindResource("WatchListSelector");
            grdData.Columns.Insert(0, column);

            if (!_fabData.GridColumns.Any(x => x.FieldName == Cache.WatchListColumnName))
            {
                dsdFabricatedData.GridColumnsRow fabCol = _fabData.GridColumns.NewTypedRow();
                fabCol.Title = "";
                fabCol.DisplayOrder = -1;
                fabCol.FieldName = Cache.WatchListColumnName;
                fabCol.OrderByPriority = -1;
                _fabData.GridColumns.Rows.Add(fabCol);
            }
        }

        #endregion

        #region Selection and events

        public int GetSelectedRowCount()
        {
            return grdData.SelectedItems.Count;
        }

        public DataRow[] GetSelectedRows()
        {
            return grdData.SelectedItems.OfType<DataRowView>().Select(x => x.Row).ToArray();
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectedRowsChanged != null)
                SelectedRowsChanged(this, new EventArgs());
        }

        private void grdData_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click on a row counts, not one on a header or the empty area.
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (source == null || source.ParentOfType<GridViewRow>() == null)
                return;

            if (GridDoubleClick != null)
                GridDoubleClick(this, new EventArgs());
        }

        private void grdData_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            if (RowLoaded != null)
                RowLoaded(this, e);
        }

        /// <summary>
        /// The ribbon group beside the grid is found when the grid is placed in the dashboard: it is
        /// the first GridRibbonGroup without a grid in the same panel. The link outlives the ribbon
        /// being moved into the portal's header.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // A panel sets the visual parent before the logical one.
            DependencyObject parent = Parent ?? VisualTreeHelper.GetParent(this);

            if (_ribbonGroup != null || parent == null)
                return;

            _ribbonGroup = FindRibbonGroup(parent);
            if (_ribbonGroup != null)
                _ribbonGroup.Grid = this;
        }

        private GridRibbonGroup FindRibbonGroup(object element)
        {
            GridRibbonGroup group = element as GridRibbonGroup;
            if (group != null && group.Grid == null)
                return group;

            DependencyObject node = element as DependencyObject;
            if (node == null || element == this)
                return null;

            foreach (object child in LogicalTreeHelper.GetChildren(node))
            {
                group = FindRibbonGroup(child);
                if (group != null)
                    return group;
            }

            return null;
        }

        #endregion

        #region Ribbon commands

        /// <summary>Lets the user tick the template's columns, then shows them.</summary>
        internal void ChooseColumns()
        {
            ChooseColumn dialog = new ChooseColumn();
            dialog.SetDataBindings(_details, TemplateRow);
            dialog.ShowDialog();

            SetGridColumns();
            LoadData();
        }

        /// <summary>Lets the user pick the sort columns, then sorts by them.</summary>
        internal void ChooseSort()
        {
            ChooseOrderByColumn dialog = new ChooseOrderByColumn();
            dialog.SetDataBindings(_fabData, TemplateRow);
            dialog.ShowDialog();

            SetGridColumns();
            LoadData();
        }

        /// <summary>
        /// Edits a smart filter of the template, or adds one when row is null, and runs the
        /// template again when the dialog is confirmed. A cancelled new filter is removed.
        /// </summary>
        internal void EditFilter(dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow row)
        {
            bool isNewRow = row == null;

            if (isNewRow)
                row = _template.AdhocReportTemplateSmartFilter.AddAdhocReportTemplateSmartFilterRow(TemplateRow, 1, "", "", "", "", "", false, "", "", false, 0, "", false);

            Filter dialog = new Filter();
            bool confirmed = dialog.SetDataBinding(_details, row, isNewRow) && dialog.ShowDialog() == true;

            if (!confirmed && isNewRow)
                row.Delete();

            if (confirmed)
                LoadData();
        }

        /// <summary>Removes a smart filter of the template and runs it again.</summary>
        internal void DeleteFilter(dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow row)
        {
            row.Delete();
            LoadData();
        }

        /// <summary>The template's smart filters, for the ribbon's filter list.</summary>
        internal dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow[] GetFilters()
        {
            if (_template == null)
                return new dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow[0];

            return _template.AdhocReportTemplateSmartFilter.Where(x => x.RowState != DataRowState.Deleted).ToArray();
        }

        /// <summary>
        /// Saves the template shown, or, with AsNew, a copy of it under a new name. After the save
        /// the templates are loaded again and the saved one is shown.
        /// </summary>
        internal void SaveTemplate(bool AsNew)
        {
            dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow = TemplateRow;

            if (AsNew)
                templateRow = CopyTemplate();

            Save dialog = new Save();
            dialog.DataContext = templateRow;
            // The watch-list option can be changed only for a report whose rows carry the flag.
            dialog.SetDataBinding(_fabData, templateRow, grdData.Columns[Cache.WatchListColumnName] != null);

            if (dialog.ShowDialog() == true)
            {
                _templateName = templateRow.Name;
                RefreshGrid(true);
            }
            else if (AsNew)
            {
                SetTemplate(_templates.AdhocReportTemplate.Where(x => x.Name == _templateName).First());
            }
        }

        /// <summary>
        /// Makes the working copy a new, unsaved template owned by the user: every row is added
        /// again, and the columns keep their link to the template through the cascading key.
        /// </summary>
        private dsdAdhocReportTemplate.AdhocReportTemplateRow CopyTemplate()
        {
            dsdAdhocReportTemplate copy = new dsdAdhocReportTemplate();

            foreach (DataTable table in _template.Tables)
            {
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(x => x.RowState != DataRowState.Deleted))
                    copy.Tables[table.TableName].Rows.Add(row.ItemArray);
            }

            dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow = copy.AdhocReportTemplate[0];

            // A negative key marks the template as new; the child rows follow it.
            templateRow.AdhocReportTemplateID = -1;
            templateRow.Name = "Copy of " + templateRow.Name;
            templateRow.IsDefault = false;
            templateRow.UserID = Cache.GetSessionInfo().User[0].UserID;
            templateRow.SetProfileIDNull();

            _template = copy;
            return templateRow;
        }

        /// <summary>Writes the rows shown to a file, as Excel XML or as CSV.</summary>
        internal void Export(bool AsExcel)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.AddExtension = true;
            dlg.OverwritePrompt = true;

            if (AsExcel)
            {
                dlg.Filter = "Excel Files (*.xls)|*.xls|All Files (*.*)|*.*";
                dlg.DefaultExt = "xls";
            }
            else
            {
                dlg.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                dlg.DefaultExt = "csv";
            }

            if (dlg.ShowDialog() == true)
                File.WriteAllText(dlg.FileName, AsExcel ? grdData.ToExcelML() : grdData.ToCsv());
        }

        #endregion

        #region Options

        /// <summary>
        /// The value of the template's option of that type, or "" when the template has none.
        /// </summary>
        public static string GetGridOption(dsdAdhocReportTemplate.AdhocReportTemplateRow TemplateRow, long OptionTypeID)
        {
            dsdAdhocReportTemplate.AdhocReportTemplateOptionRow optRow =
                TemplateRow.GetAdhocReportTemplateOptionRows().Where(x => x.AdhocReportOptionTypeID == OptionTypeID).FirstOrDefault();

            if (optRow == null)
                return "";

            return optRow.OptionValue;
        }

        /// <summary>Sets the template's option of that type, adding the option row when missing.</summary>
        public static void SetGridOption(dsdAdhocReportTemplate.AdhocReportTemplateRow TemplateRow, long OptionTypeID, string Value)
        {
            dsdAdhocReportTemplate.AdhocReportTemplateOptionRow optRow =
                TemplateRow.GetAdhocReportTemplateOptionRows().Where(x => x.AdhocReportOptionTypeID == OptionTypeID).FirstOrDefault();

            if (optRow == null)
                ((dsdAdhocReportTemplate)TemplateRow.Table.DataSet).AdhocReportTemplateOption.AddAdhocReportTemplateOptionRow(TemplateRow, OptionTypeID, Value);
            else if (optRow.OptionValue != Value)
                optRow.OptionValue = Value;
        }

        #endregion
    }
}
