/*
 * Edits one template row, taken from the cvsAdhocReportTemplate view source, against the
 * ReportManager's dataset. On the first Loaded it binds the displayable columns of the template's
 * report, copies the output type, row limit and saved filter into the controls, and then starts a
 * CancelTracker on the row. Option and column edits write back at once, through Grid.SetGridOption
 * or by adding and deleting template column rows, while the filter is written only by
 * ApplyFilters, which each command and ClosePart call first. CancelPart deletes a new row or rolls
 * tracked changes back.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using DevExpress.Data.Filtering;

namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// The report template editor that ReportManager shows: name, description and default flag,
    /// output type (option 2) and row limit (option 1), the report columns the template uses, its
    /// filter (kept as the CriteriaOperator XML of its filter row), and the commands that run,
    /// preview and design the report.
    /// </summary>
    public partial class ppAdhocReportTemplate : UserControl, IPart
    {
        /// <summary>
        /// Set through the Manager property; supplies the dataset and the run, preview and design
        /// calls.
        /// </summary>
        private ReportManager _manager;
        /// <summary>
        /// Created at the end of the first Loaded and disposed in ClosePart; while it is null,
        /// CancelPart on an existing row changes nothing.
        /// </summary>
        private CancelTracker _cancelTracker;
        private string _title = "Report Template";
        /// <summary>
        /// Set once by the first Loaded and read by ApplyFilters.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// True while ReadOptions fills the controls, so the selection handler does not write the
        /// value just read straight back.
        /// </summary>
        private bool _isSettingOptions = false;

        public ppAdhocReportTemplate()
        {
            InitializeComponent();

            this.Loaded += ppAdhocReportTemplate_Loaded;
        }

        private void ppAdhocReportTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again when the control re-enters the visual tree; the guard
            // keeps the sources, options and tracker from being set up twice.
            if (_isLoaded) { return; }
            _isLoaded = true;

            // Must come first: GetCurrentRow, used on the next line, reads the template row from
            // this view source.
            DataSetHelper.SetPartView(this, FindResource("cvsAdhocReportTemplate"));

            dsdAdhocReportDetails details = Helpers.GetReportDetails(GetCurrentRow().AdhocReportID, false);
            // Only displayable report columns of the template's report are offered, sorted by
            // DisplayOrder.
            DataSetHelper.SetDataSource(FindResource("cvsAvailColumns"), new DataView(details.AdhocReportColumn, "IsDisplayable = true", "DisplayOrder ASC", DataViewRowState.CurrentRows));

            ReadOptions();
            LoadFilter();

            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        public dsdAdhocReportTemplate.AdhocReportTemplateRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdAdhocReportTemplate.AdhocReportTemplateRow>(FindResource("cvsAdhocReportTemplate"));
        }

        #region Options

        private void ReadOptions()
        {
            _isSettingOptions = true;
            try
            {
                // Option 2 holds the output type text; a text that matches no item's Content
                // leaves nothing selected, and the handler then ignores the null item.
                string outputType = DynamicGrid.Grid.GetGridOption(GetCurrentRow(), 2);
                cboOutputType.SelectedItem = cboOutputType.Items.Cast<ComboBoxItem>().Where(x => (string)x.Content == outputType).FirstOrDefault();
                // Option 1 goes into the box as stored, without trimming or parsing.
                txtRowLimit.Text = DynamicGrid.Grid.GetGridOption(GetCurrentRow(), 1);
            }
            finally
            {
                _isSettingOptions = false;
            }
        }

        private void cboOutputType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = cboOutputType.SelectedItem as ComboBoxItem;

            if (_isSettingOptions || item == null)
                return;

            // Stores the item's Content text, the same string ReadOptions matches against.
            DynamicGrid.Grid.SetGridOption(GetCurrentRow(), 2, (string)item.Content);
        }

        /// <summary>
        /// Compares the box text as typed with the stored option but stores it trimmed, so " 50"
        /// against a stored "50" writes "50" again; an unchanged text writes nothing.
        /// </summary>
        private void txtRowLimit_LostFocus(object sender, RoutedEventArgs e)
        {
            // A row limit that is not a number is stored as it is; the run reads it as no limit.
            if (txtRowLimit.Text != DynamicGrid.Grid.GetGridOption(GetCurrentRow(), 1))
                DynamicGrid.Grid.SetGridOption(GetCurrentRow(), 1, txtRowLimit.Text.Trim());
        }

        #endregion

        #region Columns

        /// <summary>
        /// Ticking a report column adds it to the template after the last one; unticking removes
        /// every template column for that table and field.
        /// </summary>
        private void chkAvailColumn_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            dsdAdhocReportDetails.AdhocReportColumnRow reportCol = (dsdAdhocReportDetails.AdhocReportColumnRow)((DataRowView)chk.DataContext).Row;
            dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow = GetCurrentRow();

            // Matches by LogicalTableName and FieldName rather than by ID, so ticking a column
            // already in the template adds no duplicate.
            var existing = templateRow.GetAdhocReportTemplateColumnRows()
                .Where(x => x.LogicalTableName == reportCol.LogicalTableName && x.FieldName == reportCol.FieldName).ToArray();

            if (chk.IsChecked == true && existing.Length == 0)
            {
                // Next FieldOrder is one past the highest in use, and 1 for an empty template:
                // orders 1, 2 and 5 give 6.
                int fieldOrder = templateRow.GetAdhocReportTemplateColumnRows().Select(x => x.FieldOrder).DefaultIfEmpty(0).Max() + 1;
                // The new row goes into the manager's AdhocReportTemplateColumn table under the
                // current template row and copies the report column's RelationPath.
                _manager.Data.AdhocReportTemplateColumn.AddAdhocReportTemplateColumnRow(templateRow, reportCol.LogicalTableName, reportCol.FieldName, fieldOrder, reportCol.RelationPath, -1, "");
            }
            else if (chk.IsChecked != true)
            {
                // Rows added since the last AcceptChanges are removed outright; rows that were
                // loaded are only marked Deleted.
                foreach (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow row in existing)
                    row.Delete();
            }

            // Both lists are refreshed so the template columns and the ticks on the report columns
            // show the change.
            DataSetHelper.RefreshViewSource(FindResource("cvsTemplateColumns"));
            DataSetHelper.RefreshViewSource(FindResource("cvsAvailColumns"));
        }

        #endregion

        #region Filter

        /// <summary>The template's filter row, whose FilterData holds the criteria as XML.</summary>
        private dsdAdhocReportTemplate.AdhocReportTemplateFilterRow GetFilterRow()
        {
            // Deleted rows are filtered out before their parent is read, since a deleted row's
            // current values cannot be read; when several rows match, the first is used.
            return _manager.Data.AdhocReportTemplateFilter
                .Where(x => x.RowState != DataRowState.Deleted && x.AdhocReportTemplateRow == GetCurrentRow())
                .FirstOrDefault();
        }

        private void LoadFilter()
        {
            dsdAdhocReportTemplate.AdhocReportTemplateFilterRow filterRow = GetFilterRow();

            // A template with no filter row, or with empty FilterData, leaves the filter control
            // as it is.
            if (filterRow == null || string.IsNullOrEmpty(filterRow.FilterData))
                return;

            // FilterData holds the XML that ApplyFilters writes with the same XmlSerializer over
            // CriteriaOperator.
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(CriteriaOperator));
            using (StringReader reader = new StringReader(filterRow.FilterData))
                filterControl.FilterCriteria = (CriteriaOperator)x.Deserialize(reader);
        }

        /// <summary>
        /// Writes the criteria in the filter control into the template's filter row (added when
        /// missing) as XML, with its text in DisplayFilterData. Nothing is written while the
        /// criteria is unchanged.
        /// </summary>
        public void ApplyFilters()
        {
            // Before the first Loaded the control holds no criteria read from the row, so going on
            // would write an empty filter over a saved one.
            if (!_isLoaded)
                return;

            // A null criteria means no filter and leaves filterData empty.
            CriteriaOperator criteria = filterControl.ActualFilterCriteria;
            dsdAdhocReportTemplate.AdhocReportTemplateFilterRow filterRow = GetFilterRow();

            string filterData = "";
            if (!ReferenceEquals(criteria, null))
            {
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(CriteriaOperator));
                using (StringWriter writer = new StringWriter())
                {
                    x.Serialize(writer, criteria);
                    filterData = writer.ToString();
                }
            }

            // A missing row is added only for a non-empty filter; non-empty filterData means
            // criteria is not null, so criteria.ToString() has a value to work on.
            if (filterRow == null)
            {
                if (filterData != "")
                    _manager.Data.AdhocReportTemplateFilter.AddAdhocReportTemplateFilterRow(GetCurrentRow(), "", filterData, criteria.ToString(), "");
            }
            else if (filterRow.FilterData != filterData)
            {
                // Clearing the filter keeps the row but empties both columns; since the check
                // compares XML text, an unchanged filter writes nothing even when the criteria
                // object is new.
                filterRow.FilterData = filterData;
                filterRow.DisplayFilterData = ReferenceEquals(criteria, null) ? "" : criteria.ToString();
            }
        }

        #endregion

        #region Commands

        private void cmdRun_Click(object sender, RoutedEventArgs e)
        {
            // The filter is written into the row before the manager runs, so the run uses the
            // criteria now in the control.
            ApplyFilters();
            _manager.RunReport();
        }

        private void cmdPreview_Click(object sender, RoutedEventArgs e)
        {
            // Same order as Run: the filter row is brought up to date before the preview.
            ApplyFilters();
            _manager.PreviewReport();
        }

        /// <summary>
        /// Opens the report designer over the preview data with the template's saved layout
        /// (option 3); the designer's save stores the layout through the manager.
        /// </summary>
        private void cmdDesign_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilters();

            // With no preview data the designer does not open; otherwise it gets the layout text
            // stored as option 3 and the manager to save through.
            DataSet data = _manager.GetPreviewData(250);
            if (data == null)
                return;

            new ReportDesigner.Controller().DesignReport(DynamicGrid.Grid.GetGridOption(GetCurrentRow(), 3), data, _manager);
        }

        #endregion

        #region IPart

        public event EventHandler PartTitleChanged;

        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null) { PartTitleChanged(this, new EventArgs()); }
            }
        }

        public Manager.ManagerBase Manager
        {
            get { return _manager; }
            // A manager of any other type makes the cast throw InvalidCastException; null is
            // accepted.
            set { _manager = (ReportManager)value; }
        }

        public bool IsNewRow { get; set; }

        /// <summary>
        /// Always agrees to close, after writing the filter and releasing the tracker.
        /// </summary>
        public bool ClosePart()
        {
            ApplyFilters();

            if (_cancelTracker != null) { _cancelTracker.Dispose(); }
            _cancelTracker = null;

            return true;
        }

        public void CancelPart()
        {
            // A new row is deleted outright, as it has no earlier state; an existing row is rolled
            // back through the tracker, when one was started.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else if (_cancelTracker != null)
                _cancelTracker.Rollback();
        }

        #endregion
    }
}
