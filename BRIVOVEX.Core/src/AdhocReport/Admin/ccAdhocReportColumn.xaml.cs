/*
 * Edits one report column row and, through a multi-select grid, the set of fields from that row's
 * logical table that the report uses. On first load the control reads its table from Manager, then
 * builds the table list, the related-path list and the field grid, and starts a CancelTracker. Any
 * change in the column table re-runs SetParentTableCVS, which rebuilds the path list and the grid
 * only when the row's logical table name has changed. ClosePart writes the grid selection back as
 * report column rows unless CancelPart ran first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using BRIVOVEX.Core.Manager;
using System.Data;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using Telerik.Windows.Controls.GridView;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.AdhocReport.Admin
{
	public partial class ccAdhocReportColumn : UserControl, BRIVOVEX.Core.Part.IPart
	{
		#region Class Declarations
		/// <summary>
		/// Assigned through Manager. The Loaded handler reads the column table from it, so it must
		/// be set before the control loads.
		/// </summary>
		private AdhocManager _manager;
		private CancelTracker _cancelTracker;
		private string _title = "Adhoc Report Columns";

		private dsdAdhocReport.AdhocReportColumnDataTable _data;
		/// <summary>
		/// The logical table name that the related-path list and the field grid were last built
		/// for. SetParentTableCVS rebuilds only when the row's name differs from it.
		/// </summary>
		private string _currentLogicalTableSearch = "";
		/// <summary>
		/// Set by CancelPart so that ClosePart skips writing the grid selection back. CancelPart
		/// therefore has to run before ClosePart.
		/// </summary>
		private bool _isCanceled = false;
		#endregion
        private bool _isLoaded = false;
		public ccAdhocReportColumn()
		{
			InitializeComponent();
			this.PartTitle = "Report Column Definition";
            this.Loaded += new RoutedEventHandler(ccAdhocReportColumn_Loaded);
		}

		#region Part Functions
		/// <summary>
		/// The RowChanged handler is detached before any row is edited, so the saving steps below
		/// do not re-enter AdhocReportColumn_RowChanged. The save reaches the column table through
		/// the current row rather than through _data, which is cleared first.
		/// </summary>
		public bool ClosePart()
		{
			_data.RowChanged -= new DataRowChangeEventHandler(AdhocReportColumn_RowChanged);
			if (_cancelTracker != null)
				_cancelTracker.Dispose();
			_cancelTracker = null;

			_manager = null;
			_data = null;

			// Saving makes three passes over the report's column rows, each skipping deleted and
			// detached rows. Grid items are applied one by one, then rows of this table with no
			// grid item are removed, then rows with a blank field or table name are removed.
			if (!_isCanceled)
			{
				#region Save Selected Columns
				dsdAdhocReport.AdhocReportColumnRow currentRow = this.GetCurrentRow();
				string currentLogicalTableName = currentRow.LogicalTableName;
				// Unchecking the panel's own field deletes its row in the loop below, so the values
				// the loop needs from it are read here.
				dsdAdhocReport.AdhocReportRow currentReportRow = currentRow.AdhocReportRow;
				string currentRelationPath = currentRow.RelationPath;
				dsdAdhocReport.AdhocReportColumnRow[] adhocColumns = this.GetCurrentRow().AdhocReportRow.GetAdhocReportColumnRows();
				dsdAdhocReport.AdhocReportColumnDataTable adhocColTable = (dsdAdhocReport.AdhocReportColumnDataTable)this.GetCurrentRow().Table;

				foreach (DataRowView drvItem in this.grdCols.Items)
				{
					// An item counts as selected when the same DataRowView object appears in the
					// grid's SelectedItems.
					DataRowView drvSelectedItem = grdCols.SelectedItems.Cast<DataRowView>().Where(x => x == drvItem).FirstOrDefault();
					if (drvSelectedItem != null)
					{
						dsdSelectMultiColumn.AvailFieldsRow availRow = (dsdSelectMultiColumn.AvailFieldsRow)drvSelectedItem.Row;
						dsdAdhocReport.AdhocReportColumnRow adhocColRow = adhocColumns.Where(x => x.RowState != DataRowState.Deleted && x.RowState != DataRowState.Detached && x.LogicalTableName == availRow.LogicalTableName && x.FieldName == availRow.FieldName).FirstOrDefault();
						// Existing entries are matched on table and field, ignoring deleted and
						// detached rows. A new entry goes after the highest live display order of
						// the current table, so orders 1, 2 and 5 give 6, and none left gives 1.
						if (adhocColRow == null)
						{
							//No adhoc column exists, we need to create one
							adhocColRow = adhocColTable.AddAdhocReportColumnRow(currentReportRow,
																								availRow.LogicalTableName,
																								availRow.FieldName,
																								adhocColumns.Where(x => x.RowState != DataRowState.Deleted && x.RowState != DataRowState.Detached && x.LogicalTableName == currentLogicalTableName).Select(x => x.DisplayOrder).DefaultIfEmpty().Max() + 1,
																								availRow.IsRequired,
																								availRow.IsSearchable,
																								availRow.IsDisplayable,
																								availRow.UseAlternateTitle,
																								availRow.AlternateTitle,
																								availRow.UseAlternateDescription,
																								availRow.AlternateDescription,
																								currentRelationPath);
						}
						else
						{
							//Looks like we found the adhoc column. Update it to take the latest values off of available fields
							if (adhocColRow.DisplayOrder != availRow.DisplayOrder)
								adhocColRow.DisplayOrder = availRow.DisplayOrder;

							if (adhocColRow.IsRequired != availRow.IsRequired)
								adhocColRow.IsRequired = availRow.IsRequired;

							if (adhocColRow.IsSearchable != availRow.IsSearchable)
								adhocColRow.IsSearchable = availRow.IsSearchable;

							if (adhocColRow.IsDisplayable != availRow.IsDisplayable)
								adhocColRow.IsDisplayable = availRow.IsDisplayable;

							if (adhocColRow.UseAlternateTitle != availRow.UseAlternateTitle)
								adhocColRow.UseAlternateTitle = availRow.UseAlternateTitle;

							if (adhocColRow.UseAlternateDescription != availRow.UseAlternateDescription)
								adhocColRow.UseAlternateDescription = availRow.UseAlternateDescription;

							if (adhocColRow.AlternateDescription != availRow.AlternateDescription)
								adhocColRow.AlternateDescription = availRow.AlternateDescription;

							if (adhocColRow.AlternateTitle != availRow.AlternateTitle)
								adhocColRow.AlternateTitle = availRow.AlternateTitle;

							// The relation path comes from the panel's row, not from the
							// available-field row. So every saved column of this table carries the
							// panel's path, as new rows do through currentRelationPath.
							if (adhocColRow.RelationPath != currentRow.RelationPath)
								adhocColRow.RelationPath = currentRow.RelationPath;
						}
					}
					else
					{
						//Item was made deselected. Delete that record
						dsdSelectMultiColumn.AvailFieldsRow availRow = (dsdSelectMultiColumn.AvailFieldsRow)drvItem.Row;
						// Every live row that matches the unselected field is deleted, not only
						// the first, so duplicates of one field all go.
						IEnumerable<dsdAdhocReport.AdhocReportColumnRow> adhocColRowsUnselected = adhocColumns.Where(x => x.RowState != DataRowState.Deleted && x.RowState != DataRowState.Detached && x.LogicalTableName == availRow.LogicalTableName && x.FieldName == availRow.FieldName);
						foreach (dsdAdhocReport.AdhocReportColumnRow dr in adhocColRowsUnselected) dr.Delete();
					}
				}

				//Delete all the records that don't have a match
				foreach (dsdAdhocReport.AdhocReportColumnRow adhocColRow in adhocColumns.Where(x => x.RowState != DataRowState.Detached && x.RowState != DataRowState.Deleted && x.LogicalTableName == currentLogicalTableName))
				{
					// A row of the panel's own table is deleted when no grid item has the same
					// table and field name. Rows of other tables are left alone here.
					if (this.grdCols.Items.Cast<DataRowView>().Where(x => x.Row["LogicalTableName"].ToString() == adhocColRow.LogicalTableName &&
																						x.Row["FieldName"].ToString() == adhocColRow.FieldName).Count() == 0)
						adhocColRow.Delete();
				}

				// Any live row left with a blank field or table name is deleted, whatever table it
				// belongs to.
				IEnumerable<dsdAdhocReport.AdhocReportColumnRow> adhocColRowsFix = adhocColumns.Where(x => x.RowState != DataRowState.Deleted && x.RowState != DataRowState.Detached && (x.FieldName == "" || x.LogicalTableName == ""));
				foreach (dsdAdhocReport.AdhocReportColumnRow dr in adhocColRowsFix) dr.Delete();
				#endregion
			}
			// Returns true in every case, so saving never stops the part from closing.
			return true;
		}
        /// <summary>
        /// WPF can raise Loaded again when the control re-enters the visual tree, so _isLoaded
        /// limits setup to one run. It is set only at the end, so a load that throws partway runs
        /// again on the next Loaded event.
        /// </summary>
        private void ccAdhocReportColumn_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;

            _data = _manager.Data.AdhocReportColumn;
            dsdAdhocReport.AdhocReportColumnRow currentRow = (dsdAdhocReport.AdhocReportColumnRow)this.DataContext;

            // Both path converters get the relation paths of the report's root table. The parent
            // converter also gets the row's current table name.
            ParentTablePathConverter c = (ParentTablePathConverter)this.FindResource("ParentTablePathConverter1");
            c.RelatedTables = Helpers.GetRelationPaths(currentRow.AdhocReportRow.RootLogicalTableName);
            c.SelectedTable = currentRow.LogicalTableName;

            DataSetHelper.SetPartView(this, this.FindResource("cvsAdhocReportColumn"));
            _data.RowChanged += new DataRowChangeEventHandler(AdhocReportColumn_RowChanged);

            #region Custom Column Setup
            // The available tables come from the root table's field dictionary, sorted by logical
            // table name. The view's current row is then set to the combo's selected item.
            dsdAvailFields allFields = Helpers.GetAllFields(GetCurrentRow().AdhocReportRow.RootLogicalTableName);
            ((CollectionViewSource)this.FindResource("cvsAvailTables")).Source = new DataView(allFields.DictionaryTable, "", "LogicalTableName ASC", DataViewRowState.CurrentRows);
            DataSetHelper.SetCurrentRowOnViewSource(this.FindResource("cvsAvailTables"), (DataRowView)this.cboLogicalTableName.SelectedItem);

            TablePathConverter tc = (TablePathConverter)this.FindResource("TablePathConverter1");
            tc.RelatedTables = Helpers.GetRelationPaths(GetCurrentRow().AdhocReportRow.RootLogicalTableName);

            //Initialize with current selected table
            SetParentTableCVS(currentRow.AdhocReportRow.RootLogicalTableName, currentRow.LogicalTableName);

            //Only allow logictable names to be selected for a new row
            this.cboLogicalTableName.IsEnabled = IsNewRow;
            #endregion

            // Tracking starts only after setup, on the row GetCurrentRow returns. CancelPart rolls
            // an existing row back through this tracker.
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(this.GetCurrentRow());
            _cancelTracker.StartTracking();
            _isLoaded = true;
        }

		/// <summary>
		/// Shows only relation paths whose last segment is the given table. For table Customer, a
		/// path ending in /Customer is kept, but a path that is just Customer, with no slash, is
		/// not. A rebuild also reloads the field grid, so the grid shows the report's saved columns
		/// for the new table.
		/// </summary>
		private void SetParentTableCVS(string RootLogicalTableName, string LogicalTableName)
		{
			if (_currentLogicalTableSearch != LogicalTableName)
			{
				((CollectionViewSource)this.FindResource("cvsRelatedTables")).Source = Helpers.GetRelationPaths(RootLogicalTableName).Where(x => x.EndsWith("/" + LogicalTableName));
				_currentLogicalTableSearch = LogicalTableName;

				//Update the avail multi select columns
				this.InitMultiColumnData();
			}
		}
		#region Events
		private event EventHandler _partTitleChanged;
		public event EventHandler PartTitleChanged
		{
			add { _partTitleChanged += value; }
			remove { _partTitleChanged -= value; }
		}
		/// <summary>
		/// The setter raises PartTitleChanged on every assignment, even when the value is
		/// unchanged.
		/// </summary>
		public string PartTitle
		{
			get { return _title; }
			set
			{
				_title = value;
				if (_partTitleChanged != null)
					_partTitleChanged(this, new EventArgs());
			}
		}
		/// <summary>
		/// The setter casts to AdhocManager, so assigning any other ManagerBase type throws
		/// InvalidCastException.
		/// </summary>
		public BRIVOVEX.Core.Manager.ManagerBase Manager
		{
			get { return _manager; }
			set { _manager = (AdhocManager)value; }
		}
		/// <summary>
		/// Decides what CancelPart does with the row, and whether the table combo is enabled on
		/// load.
		/// </summary>
		public bool IsNewRow { get; set; }
		/// <summary>
		/// A new row is deleted outright, while an existing row is restored through the tracker.
		/// Either way _isCanceled stops ClosePart from saving. This must run before ClosePart,
		/// which disposes and clears the tracker.
		/// </summary>
		public void CancelPart()
		{
			_isCanceled = true;
			if (IsNewRow)
				this.GetCurrentRow().Delete();
			else
				_cancelTracker.Rollback();
		}
		#endregion
		#endregion

		/// <summary>
		/// Runs on every change in the column table, not only on the panel's row. A commit of the
		/// current row refreshes its view source. Then the path list and the grid are rebuilt if
		/// the row's table name has changed, and any exception from that step is caught and
		/// ignored.
		/// </summary>
		private void AdhocReportColumn_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			if ((e.Action == DataRowAction.Commit) && (e.Row == this.GetCurrentRow()))
				DataSetHelper.ResetViewSource(this.FindResource("cvsAdhocReportColumn"));
			try
			{
				SetParentTableCVS(this.GetCurrentRow().AdhocReportRow.RootLogicalTableName, this.GetCurrentRow().LogicalTableName);
			}
			catch { }
		}
		/// <summary>
		/// Reads the current item of the cvsAdhocReportColumn view source, so each caller sees
		/// whichever row that view has as current at the time.
		/// </summary>
		public dsdAdhocReport.AdhocReportColumnRow GetCurrentRow()
		{
			return DataSetHelper.GetDataRowFromViewSource<dsdAdhocReport.AdhocReportColumnRow>(this.FindResource("cvsAdhocReportColumn"));
		}

		#region Handlers

		#endregion

		private void cboLogicalTableName_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Rebuilds the field grid in a fresh dataset, with one row per dictionary field of the
		/// panel's table. Where the report already has a column for a field, its saved settings are
		/// copied in and the grid row is pre-selected.
		/// </summary>
		private void InitMultiColumnData()
		{
			dsdSelectMultiColumn dset = new dsdSelectMultiColumn();
			// Rows to select are collected first and marked only after the grid's view source
			// holds the new rows.
			List<dsdSelectMultiColumn.AvailFieldsRow> rowsSelected = new List<dsdSelectMultiColumn.AvailFieldsRow>();

			dsdAdhocReport.AdhocReportColumnRow currentRow = this.GetCurrentRow();
			dsdAdhocReport.AdhocReportColumnRow[] adhocColumns = currentRow.AdhocReportRow.GetAdhocReportColumnRows();

			//Pull in all fields for the table
			dsdAvailFields allFields = Helpers.GetAllFields(GetCurrentRow().AdhocReportRow.RootLogicalTableName);
			// Fields whose dictionary row has no parent table row are skipped. New rows start with
			// display order 0, not required, searchable and displayable, and with no alternate
			// title or description.
			foreach (dsdAvailFields.DictionaryTableFieldRow fieldRow in allFields.DictionaryTableField.Where(x => x.DictionaryTableRow != null && x.DictionaryTableRow.LogicalTableName == currentRow.LogicalTableName))
			{
				//Add fields from the current table
				dsdSelectMultiColumn.AvailFieldsRow availRow = dset.AvailFields.AddAvailFieldsRow(currentRow.LogicalTableName,
																								fieldRow.FieldName,
																								fieldRow.Title,
																								fieldRow.Description,
																								0,
																								false,
																								true,
																								true,
																								false,
																								"",
																								false,
																								"",
																								GetCurrentRow().RelationPath);
				//Check to see if this field already exists on the adhoc report columns
				dsdAdhocReport.AdhocReportColumnRow colRow = adhocColumns.Where(x => x.FieldName == fieldRow.FieldName && x.LogicalTableName == fieldRow.DictionaryTableRow.LogicalTableName).FirstOrDefault();
				// The first column row found for the field supplies the values. So the grid shows,
				// and ClosePart writes back, what the report already holds unless the user changes
				// it.
				if (colRow != null)
				{
					//This field was detected. Keep it to mark it on the grid.
					availRow.DisplayOrder = colRow.DisplayOrder;
					availRow.UseAlternateDescription = colRow.UseAlternateDescription;
					availRow.AlternateDescription = colRow.AlternateDescription;
					availRow.UseAlternateTitle = colRow.UseAlternateTitle;
					availRow.AlternateTitle = colRow.AlternateTitle;
					availRow.IsRequired = colRow.IsRequired;
					availRow.IsSearchable = colRow.IsSearchable;
					availRow.IsDisplayable = colRow.IsDisplayable;
					availRow.RelationPath = colRow.RelationPath;

					rowsSelected.Add(availRow);
				}
			}

			//Set the dataset view
			DataSetHelper.SetDataSource(this.FindResource("cvsAvailFields"), new DataView(dset.AvailFields));
			//Make sure no current record
			((CollectionViewSource)this.FindResource("cvsAvailFields")).View.MoveCurrentTo(-1);

			//Mark the selected items
			foreach (dsdSelectMultiColumn.AvailFieldsRow r in rowsSelected)
			{
				// Selection works on the DataRowView wrappers of the bound view, so each collected
				// row is matched to its wrapper by reference.
				foreach (DataRowView drv in (DataView)((CollectionViewSource)this.FindResource("cvsAvailFields")).Source)
				{
					if (r == drv.Row)
						this.grdCols.SelectedItems.Add(drv);
				}
			}
		}

	}
}
