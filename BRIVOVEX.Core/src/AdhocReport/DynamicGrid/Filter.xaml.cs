#region Using Directives
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Utility.Undo;
#endregion

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
	/// <summary>
	/// Interaction logic for Filter.xaml
	/// </summary>
	public partial class Filter : Window
	{
		#region Data Members

		private CollectionViewSource _cvsColumns;
		private CollectionViewSource _cvsTemplateFilter;
		private CancelTracker _cancelTracker = null;

		private dsdAdhocReportDetails _adhocDetails;
		private dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow _templateFilterRow;

		private BindingListCollectionView _customFilter = null;
		#endregion

		#region Constructor
		public Filter()
		{
			InitializeComponent();
			this.Unloaded += new RoutedEventHandler(Filter_Unloaded);

			//Set the resources
			_cvsColumns = (CollectionViewSource)this.FindResource("cvsColumns");
			_cvsTemplateFilter = (CollectionViewSource)this.FindResource("cvsTemplateFilter");

		}

		private void Filter_Unloaded(object sender, RoutedEventArgs e)
		{
			// The table outlives this dialog, so the handler is removed to stop the closed form
			// from reacting to later edits.
			_templateFilterRow.Table.ColumnChanged -= new DataColumnChangeEventHandler(Table_ColumnChanged);
			if (_cancelTracker != null)
			   _cancelTracker.Dispose();
		}
		#endregion

		#region Methods
		public bool SetDataBinding(dsdAdhocReportDetails adhocDetails, dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow templateFilterRow, bool isNewRow)
		{
			//Cancel support - only setup if we are editing, not adding a new record
			if (!isNewRow)
			{
				// Only existing rows get rollback support. For a new row, Cancel and closing the
				// window leave the row's edits in place.
				_cancelTracker = new CancelTracker(templateFilterRow);
				_cancelTracker.StartTracking();
			}

			//Store the data for future use
			_adhocDetails = adhocDetails;


			//Sets the datasource
			_cvsTemplateFilter.Source = DataSetHelper.GetViewFromRow(templateFilterRow).DataView;
			DataSetHelper.SetCurrentRowOnViewSource(_cvsTemplateFilter, templateFilterRow);
			_templateFilterRow = templateFilterRow;


			//Create a event hook into the column changed event 
			_templateFilterRow.Table.ColumnChanged -= new DataColumnChangeEventHandler(Table_ColumnChanged);
			_templateFilterRow.Table.ColumnChanged += new DataColumnChangeEventHandler(Table_ColumnChanged);


			//get a list of available columns for the filtering
			var newJoins = from adhocCol in adhocDetails.AdhocReportColumn join dicTblField in adhocDetails.DictionaryTableField on adhocCol.FieldName equals dicTblField.FieldName
						   where (adhocCol.LogicalTableName == dicTblField.DictionaryTableRow.LogicalTableName && adhocCol.AdhocReportID == templateFilterRow.AdhocReportTemplateRow.AdhocReportID && adhocCol.IsSearchable)
						   orderby adhocCol.DisplayOrder
						   select new { adhocCol, dicTblField };

			// Returning false tells the caller not to show the dialog. It also guarantees
			// AvailGridColumns[0] exists below.
			if (newJoins.Count() == 0)
			{
				MsgBox.Show("There are no searchable columns defined for this grid.");
				return false;
			}

			//Add the items to the dataset
			dsdFabricatedData tmpAvailCol = new dsdFabricatedData();
			foreach (var pos in newJoins)
			{
				//get alternate title and Description
				string title;
				string description;
				if (pos.adhocCol.UseAlternateTitle)
					title = pos.adhocCol.AlternateTitle;
				else
					title = pos.dicTblField.Title;

				if (pos.adhocCol.UseAlternateDescription)
					description = pos.adhocCol.AlternateDescription;
				else
					description = pos.dicTblField.Description;

				//add the row
				tmpAvailCol.AvailGridColumns.AddAvailGridColumnsRow(pos.adhocCol.AdhocReportColumnID, title, description, pos.adhocCol.DisplayOrder, false, pos.adhocCol.LogicalTableName,
					pos.adhocCol.FieldName, pos.adhocCol.RelationPath);
			}

			// Check if we have added this column to the report already, and if not use the first selection
			var newFilter = tmpAvailCol.AvailGridColumns.Where(x => x.LogicalTableName == templateFilterRow.LogicalTableName && x.FieldName == templateFilterRow.FieldName);

			//Bind the available columns
			_cvsColumns.Source = tmpAvailCol.AvailGridColumns;
			_customFilter = (BindingListCollectionView)CollectionViewSource.GetDefaultView(_cvsColumns.Source);

			// The current column must be set on _cvsColumns before UpdateColumnVisiblePanels. Its
			// writes to the row raise ColumnChanged, and UpdateInternalDescription reads the title
			// from that current column.
			if (newFilter.Count() > 0)
			{
				DataSetHelper.SetCurrentRowOnViewSource(_cvsColumns, newFilter.First());
				UpdateColumnVisiblePanels(newFilter.First().AdhocReportColumnID);
			}
			else
			{
				DataSetHelper.SetCurrentRowOnViewSource(_cvsColumns, tmpAvailCol.AvailGridColumns[0]);
				UpdateColumnVisiblePanels(tmpAvailCol.AvailGridColumns[0].AdhocReportColumnID);
			}

			//Set the filter type visibility
			SetFilterTypeVisibility();

			return true;
		}

		/// <summary>
		/// The handler is attached to the whole table, so rows other than the one being edited are
		/// ignored.
		/// </summary>
		private void Table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			if (e.Row != _templateFilterRow)
				return;

			switch (e.Column.ColumnName.ToLower())
			{
				case "adhocreportfiltertypeid":
					SetFilterTypeVisibility();
					break;
				// UpdateInternalDescription writes InternalDescription, so reacting to that column
				// would raise this event again and recurse without end.
				case "internaldescription":
					//do nothing
					break;
				default:
					UpdateInternalDescription();	
					break;
			}
		}

		/// <summary>
		/// Builds the readable summary, for example Title "Amount", type 7, values "10" and "20"
		/// gives "Amount BETWEEN 10 AND 20". With UseFormula the formula texts are shown instead.
		/// Quick search filters show no value.
		/// </summary>
		private void UpdateInternalDescription()
		{
			//Get the value to use
			string value;
			string value2;

			string operatorUsed = "UNKNOWN??";
			string operatorfor;

			//Get the column type
			var adhocCol = DataSetHelper.GetDataRowFromViewSource<dsdFabricatedData.AvailGridColumnsRow>(_cvsColumns);
			if (adhocCol == null)
				return;
			operatorfor = adhocCol.Title;

			//Check if we are using a filter or formula
			if (_templateFilterRow.UseFormula)
			{
				value = _templateFilterRow.Value1Formula;
				value2 = _templateFilterRow.Value2Formula;
			}
			else
			{
				//Check for null values
				if (_templateFilterRow.IsValue1Null())
					value = "";
				else
					value = _templateFilterRow.Value1;

				if (_templateFilterRow.IsValue2Null())
					value2 = "";
				else
					value2 = _templateFilterRow.Value2;
			}

			
			//Get the operator used
			switch (_templateFilterRow.AdhocReportFilterTypeID)
			{
				// These IDs must match the ftXxx resources in Filter.xaml. No operator uses 4.
				case 1: //Equal To
					operatorUsed = "=";
					break;
				case 2: //Greater Than
					operatorUsed = ">";
					break;
				case 3: //Greater Than Equal To
					operatorUsed = ">=";
					break;
				case 5: //Less Than
					operatorUsed = "<";
					break;
				case 6: //Less Than Equal To
					operatorUsed = "<=";
					break;
				case 7: //Between...and
					operatorUsed = "BETWEEN";
					break;
				case 8: //contains
					operatorUsed = "CONTAINS";
					break;
				case 9: //begins with
					operatorUsed = "STARTS WITH";
					break;
				case 10: //ends with
					operatorUsed = "ENDS WITH";
					break;
				case 11: //not equal
					operatorUsed = "NOT =";
					break;
				default:
					operatorUsed = "UNKNOWN??";
					break;
			}

			//mark it as a quick search filter if necessary
			if (_templateFilterRow.IsQuickSearch)
				_templateFilterRow.InternalDescription = string.Format("{0} {1} [QUICK SEARCH]", operatorfor, operatorUsed);
			else if (_templateFilterRow.AdhocReportFilterTypeID == 7) //BETWEEN
				_templateFilterRow.InternalDescription = string.Format("{0} {1} {2} AND {3}", operatorfor, operatorUsed, value, value2);
			else
				_templateFilterRow.InternalDescription = string.Format("{0} {1} {2}", operatorfor, operatorUsed, value);
		}

		/// <summary>
		/// The formula is stored only when the builder returns OK. UseFormula is left as the user
		/// set it.
		/// </summary>
		private void Filter1Builder_Click(object sender, RoutedEventArgs e)
		{
			FilterBuilder fb = new FilterBuilder();
			bool? showForm = fb.ShowDialog();
			if (showForm.HasValue && showForm.Value)
			{
				_templateFilterRow.Value1Formula = fb.SelectedFilter;
				DataSetHelper.RefreshViewSource(_cvsTemplateFilter);
			}
		}

		private void Filter2Builder_Click(object sender, RoutedEventArgs e)
		{
			FilterBuilder fb = new FilterBuilder();
			bool? showForm = fb.ShowDialog();
			if (showForm.HasValue && showForm.Value)
			{
				_templateFilterRow.Value2Formula = fb.SelectedFilter;
				DataSetHelper.RefreshViewSource(_cvsTemplateFilter);
			}
		}

		/// <summary>
		/// Only Between (7) takes a second value. The boolean panel has no second input.
		/// </summary>
		private void SetFilterTypeVisibility()
		{
			//Toggle the visibility of the second field
			if (_templateFilterRow.AdhocReportFilterTypeID == 7)
			{
				spDate2.Visibility = Visibility.Visible;
				spNum2.Visibility = Visibility.Visible;
				spText2.Visibility = Visibility.Visible;
			}
			else
			{
				spDate2.Visibility = Visibility.Collapsed;
				spNum2.Visibility = Visibility.Collapsed;
				spText2.Visibility = Visibility.Collapsed;
			}
		}

		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SetDataBinding runs before the window loads and moves the current item itself. This
			// guard stops those selection changes from running UpdateColumnVisiblePanels a second
			// time.
			if (!IsLoaded) return;

			//Hides all the panels and shows only the selected ones
			if (e.AddedItems.Count > 0)
			{
				var selectedItem = (dsdFabricatedData.AvailGridColumnsRow)((DataRowView)e.AddedItems[0]).Row;
				UpdateColumnVisiblePanels(selectedItem.AdhocReportColumnID);
			}
			else
			{
				// There are no added items when the search text matches no column, so the operator
				// and value panels are hidden.
				HideColumnVisiblePanels();
			}
		}

		private void HideColumnVisiblePanels()
		{
			//adjust for the filter type
			spFilterOptions.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Stores the chosen column on the filter row, shows the panel for its data type and
		/// coerces the operator and values to fit. Each assignment to the row raises ColumnChanged
		/// and refreshes the description.
		/// </summary>
		private void UpdateColumnVisiblePanels(long adhocReportColumnID)
		{
			//adjust for the filter type
			spFilterOptions.Visibility = Visibility.Visible;

			//Check the data type
			var pos = (from adhocCol in _adhocDetails.AdhocReportColumn join dicTblField in _adhocDetails.DictionaryTableField on adhocCol.FieldName equals dicTblField.FieldName
					  where (adhocCol.LogicalTableName == dicTblField.DictionaryTableRow.LogicalTableName && adhocCol.AdhocReportColumnID == adhocReportColumnID)
					  select new { adhocCol, dicTblField }).First();

			//Save the values
			_templateFilterRow.FieldName = pos.dicTblField.FieldName;
			_templateFilterRow.LogicalTableName = pos.dicTblField.DictionaryTableRow.LogicalTableName;

			//Set the default value to true
			bool defValue = true;

			//Stores the parsed value - not used, just to test compare
			decimal dValue;
			DateTime tValue;
			bool bValue;


			//Toggle the available filter items				
			switch (pos.dicTblField.DataType.ToLower())
			{
				//Case 'Numerical'
				case "int64":
				case "int32":
				case "bigint":
				case "smallint":
				case "int":
				case "tinyint":
				case "decimal":
				case "money":
				case "byte":
					//Toggle Panels
					spFilterBool.Visibility = Visibility.Collapsed;
					spFilterDate.Visibility = Visibility.Collapsed;
					spFilterText.Visibility = Visibility.Collapsed;
					spFilterNumber.Visibility = Visibility.Visible;

					//Check if the current filter type is available
					foreach (Telerik.Windows.Controls.RadComboBoxItem item in cboNumberOperators.Items)
					{
						// defValue stays true only if the current operator is not offered for this
						// type.
						if (Convert.ToInt64(item.Tag) == _templateFilterRow.AdhocReportFilterTypeID)
							defValue = false;
					}

					//Check that value is numerical
					if (!decimal.TryParse(_templateFilterRow.Value1, out dValue))
						_templateFilterRow.Value1 = "0";

					// Values that do not parse as numbers become "0", so the numeric inputs always
					// get a parseable value.
					if (!decimal.TryParse(_templateFilterRow.Value2, out dValue))
						_templateFilterRow.Value2 = "0";

					break;


				//Case 'Text'
				case "varchar":
				case "text":
				case "char":
				case "string":
					//Toggle Panels
					spFilterBool.Visibility = Visibility.Collapsed;
					spFilterDate.Visibility = Visibility.Collapsed;
					spFilterText.Visibility = Visibility.Visible;
					spFilterNumber.Visibility = Visibility.Collapsed;

					//Check if the current filter type is available
					foreach (Telerik.Windows.Controls.RadComboBoxItem item in cboTextOperators.Items)
					{
						if (Convert.ToInt64(item.Tag) == _templateFilterRow.AdhocReportFilterTypeID)
							defValue = false;
					}
					break;

				//Case 'Date'
				case "datetime":
					//Toggle Panels
					spFilterBool.Visibility = Visibility.Collapsed;
					spFilterDate.Visibility = Visibility.Visible;
					spFilterText.Visibility = Visibility.Collapsed;
					spFilterNumber.Visibility = Visibility.Collapsed;

					//Check if the current filter type is available
					foreach (Telerik.Windows.Controls.RadComboBoxItem item in cboDateOperators.Items)
					{
						if (Convert.ToInt64(item.Tag) == _templateFilterRow.AdhocReportFilterTypeID)
							defValue = false;
					}

					//Check that value is datetime
					if (!DateTime.TryParse(_templateFilterRow.Value1, out tValue))
						_templateFilterRow.Value1 = "";

					// Dates that do not parse are cleared rather than defaulted.
					if (!DateTime.TryParse(_templateFilterRow.Value2, out tValue))
						_templateFilterRow.Value2 = "";


					break;

				//Case 'Bool'
				case "bit":
				case "boolean":
					//Toggle Panels
					spFilterBool.Visibility = Visibility.Visible;
					spFilterDate.Visibility = Visibility.Collapsed;
					spFilterText.Visibility = Visibility.Collapsed;
					spFilterNumber.Visibility = Visibility.Collapsed;

					//Check if the current filter type is available
					foreach (Telerik.Windows.Controls.RadComboBoxItem item in cboBoolOperators.Items)
					{
						if (Convert.ToInt64(item.Tag) == _templateFilterRow.AdhocReportFilterTypeID)
							defValue = false;
					}

					//Check that value is boolean
					if (!bool.TryParse(_templateFilterRow.Value1, out bValue))
						_templateFilterRow.Value1 = false.ToString();

					break;

				// Unknown types show no value panel but are still checked against the text
				// operators.
				default:
					//Toggle Panels
					spFilterBool.Visibility = Visibility.Collapsed;
					spFilterDate.Visibility = Visibility.Collapsed;
					spFilterText.Visibility = Visibility.Collapsed;
					spFilterNumber.Visibility = Visibility.Collapsed;

					//Check if the current filter type is available
					foreach (Telerik.Windows.Controls.RadComboBoxItem item in cboTextOperators.Items)
					{
						if (Convert.ToInt64(item.Tag) == _templateFilterRow.AdhocReportFilterTypeID)
							defValue = false;
					}

					break;
			}

			//Reset the filter to equal 
			if (defValue)
			{
				// Every operator list contains Equal To (1), so this is valid for any type. The
				// change raises ColumnChanged, which updates the second-value visibility.
				_templateFilterRow.AdhocReportFilterTypeID = 1;
			}


			//Update the form
			DataSetHelper.RefreshViewSource(_cvsTemplateFilter);
		}

		/// <summary>
		/// These type lists must stay in step with the ones in UpdateColumnVisiblePanels.
		/// </summary>
		private string GetDefaultFieldValue(string dataType)
		{
			switch (dataType.ToLower())
			{
				//Case 'Numerical'
				case "int64":
				case "int32":
				case "bigint":
				case "smallint":
				case "int":
				case "tinyint":
				case "decimal":
				case "money":
				case "byte":
					return "0";

				//Case 'Text'
				case "varchar":
				case "text":
				case "char":
				case "string":
					return "";

				//Case 'Date'
				case "datetime":
					return DateTime.Now.ToString("MM/dd/yyyy");


				//Case 'Bool'
				case "bit":
				case "boolean":
					return false.ToString();
			}

			//For all other situtaions return a blank
			return "";
		}
		#endregion

		#region Events
		private void cmdOK_Click(object sender, RoutedEventArgs e)
		{
			// The description is rebuilt once more so it matches the final state even if no column
			// event fired.
			UpdateInternalDescription();
			this.DialogResult = true;
			this.Close();
		}
		private void cmdCancel_Click(object sender, RoutedEventArgs e)
		{
			// Clean up and Rollback
			if (_cancelTracker != null)
				_cancelTracker.Rollback();

			this.DialogResult = false;
			this.Close();
		}
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Both buttons set DialogResult before closing. A null result therefore means the
			// window was closed another way, and that is treated as a cancel.
			if (!this.DialogResult.HasValue)
			{
				// Clean up and Rollback
				if (_cancelTracker != null)
					_cancelTracker.Rollback();
			}
		}
		private void txtFilter_KeyUp(object sender, KeyEventArgs e)
		{
			ChangeColumnFilter();
		}

		private void btnClearFilter_Click(object sender, RoutedEventArgs e)
		{
			txtFilter.Clear();
			ChangeColumnFilter();
		}

		private void ChangeColumnFilter()
		{
			// An empty search box gives "Title like '%%'", which matches every column. Changing
			// the filter can drop the selected item, so the first remaining item is selected to
			// keep the option panels populated.
			_customFilter.CustomFilter = "Title like '%" + EscapeLikeValue(txtFilter.Text) + "%'";
			if (lstFilterColumns.Items.Count > 0 & lstFilterColumns.SelectedItem == null)
			{
				lstFilterColumns.SelectedItem = lstFilterColumns.Items[0];
			}
		}

		/// <summary>
		/// Escapes text for a DataView LIKE pattern. Quotes are doubled and wildcard or bracket
		/// characters are wrapped in brackets, so "50%" becomes "50[%]" and matches a literal
		/// percent sign.
		/// </summary>
		private static string EscapeLikeValue(string value)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char ch in value ?? string.Empty)
			{
				if (ch == '\'')
					sb.Append("''");
				else if (ch == '[' || ch == ']' || ch == '*' || ch == '%')
					sb.Append('[').Append(ch).Append(']');
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}
		#endregion
	}
}
