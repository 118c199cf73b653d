/*
 * Shows a modal picker dialog over dynamic reference-list rows and returns the chosen row in
 * DataRow. When the window loads, it measures the longest cell text, builds the grid columns and a
 * search watermark from the ShowCol flags, widens the window, binds the sorted view and runs
 * refreshGrid. Search text goes to the picker's custom filter, and OK, double-click or Cancel
 * close the dialog with a result. TopLength must be computed before the width step in
 * Window_Loaded.
 */
using BRIVOVEX.Core.AdhocReport.Picker;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;

namespace BRIVOVEX.Core.RefPicklist
{
    public partial class DynamicRefPicklistPickerWindow : Window
    {
        /// <summary>
        /// Longest character count found in any Name, Col1, Col2 or Col3 value, hidden columns
        /// included; Window_Loaded adds it to the window width for each extra column.
        /// </summary>
        private long TopLength = 0;

        private DataView _data;

        /// <summary>
        /// Row handed back to the caller; set just before the dialog closes with a true
        /// DialogResult, and left unset on Cancel.
        /// </summary>
        public DataRow DataRow;
        

        private ISupportDynamicPickerWindow _refPicklist;

        public DynamicRefPicklistPickerWindow(ISupportDynamicPickerWindow refPicklist)
        {
            InitializeComponent();

            _refPicklist = refPicklist;

            Title = _refPicklist.Title;
            
            Loaded += Window_Loaded;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes this setup run only on the first Loaded event, so columns and
            // width are not added twice.
            Loaded -= Window_Loaded;

            CalculateMaxLengths();

            _data = _refPicklist.Data.DynRefPicklistData.AsDataView();
            _data.Sort = "DisplayOrder, Name";

            int numCols = 1;
            string searchWatermark = _refPicklist.Data.DynRefPicklistData.NameColumn.Caption;

            picker.PickerDisplayColumns = new List<GridViewDataColumn>();
            picker.PickerDisplayColumns.Add(new GridViewDataColumn { Header = _refPicklist.Data.DynRefPicklistData.NameColumn.Caption, IsReadOnly = true, UniqueName = _refPicklist.Data.DynRefPicklistData.NameColumn.ColumnName, MinWidth=50,Width= new GridViewLength(1,GridViewLengthUnitType.Star) });

            if (_refPicklist.ShowCol1)
            {
                picker.PickerDisplayColumns.Add(new GridViewDataColumn { Header = _refPicklist.Data.DynRefPicklistData.Col1Column.Caption, IsReadOnly = true, UniqueName = _refPicklist.Data.DynRefPicklistData.Col1Column.ColumnName, Width = new GridViewLength(1, GridViewLengthUnitType.Auto) });
                searchWatermark += " / " + _refPicklist.Data.DynRefPicklistData.Col1Column.Caption;
                numCols++;
            }
            if (_refPicklist.ShowCol2)
            {
                picker.PickerDisplayColumns.Add(new GridViewDataColumn { Header = _refPicklist.Data.DynRefPicklistData.Col2Column.Caption, IsReadOnly = true, UniqueName = _refPicklist.Data.DynRefPicklistData.Col2Column.ColumnName, Width = new GridViewLength(1, GridViewLengthUnitType.Auto) });
                searchWatermark += " / " + _refPicklist.Data.DynRefPicklistData.Col2Column.Caption;
                numCols++;
            }
            if (_refPicklist.ShowCol3)
            {
                picker.PickerDisplayColumns.Add(new GridViewDataColumn { Header = _refPicklist.Data.DynRefPicklistData.Col3Column.Caption, IsReadOnly = true, UniqueName = _refPicklist.Data.DynRefPicklistData.Col3Column.ColumnName, Width = new GridViewLength(1, GridViewLengthUnitType.Auto) });
                searchWatermark += " / " + _refPicklist.Data.DynRefPicklistData.Col3Column.Caption;
                numCols++;
            }

            // With no rows, the window keeps its designed width.
            if (_refPicklist.Data.DynRefPicklistData.Rows.Count > 0)
            {
                // Each shown column after Name widens the window by TopLength + 75 and moves it
                // left by half that, so it stays centred; with TopLength 20 and two extra columns
                // (numCols 3), Width grows by 190 and Left drops by 95.
                for (int i = 1; i < numCols; i++)
                {
                    Width += TopLength + 75;
                    this.Left -= (TopLength + 75) / 2;
                }

            }

            txtSearch.WatermarkContent = searchWatermark;
            
            picker.PickerDataView = _data;
            refreshGrid();
        }


        public List<DataRow> SelectedRows
        {
            get
            {
                List<DataRow> selected = new List<DataRow>();
                selected.AddRange(picker.GetSelectedRows());
                return selected;
            }
        }

        public List<DataRowView> SelectedItems
        {
            get
            {
                List<DataRowView> selected = new List<DataRowView>();
                selected.AddRange(picker.GetSelectedItems());
                return selected;
            }
        }


        /// <summary>
        /// Rebuilds the picker while keeping the user's selection: it saves the selected
        /// DynRefPicklistDataID values, refreshes and deselects, then reselects the rows whose IDs
        /// were saved.
        /// </summary>
        private void refreshGrid()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                List<long> selectedIDs = new List<long>();
                foreach (DataRow row in SelectedRows)
                    selectedIDs.Add((long)row["DynRefPicklistDataID"]);

                picker.PickerSearchString = "";
                
                // Query parameters @C1 to @C4 map onto the Name column and the shown extra
                // columns, in that order.
                picker.PickerQueryColumns.Add("@C1", _refPicklist.Data.DynRefPicklistData.NameColumn.ColumnName);
                if (_refPicklist.ShowCol1)
                    picker.PickerQueryColumns.Add("@C2", _refPicklist.Data.DynRefPicklistData.Col1Column.ColumnName);
                if (_refPicklist.ShowCol2)
                    picker.PickerQueryColumns.Add("@C3", _refPicklist.Data.DynRefPicklistData.Col2Column.ColumnName);
                if (_refPicklist.ShowCol3)
                    picker.PickerQueryColumns.Add("@C4", _refPicklist.Data.DynRefPicklistData.Col3Column.ColumnName);

                picker.RefreshPicklist();
                picker.DeselectAll();

                DataRowView[] items = picker.GetItems();
                foreach (DataRowView drv in items)
                {
                    if (selectedIDs.Exists(i => i.Equals((long)drv.Row["DynRefPicklistDataID"])))
                    {
                        picker.AddSelectedItem(drv);
                    }
                }

                UpdateDisplayedCount();
            }
            finally
            {
                // Resetting in finally restores the normal cursor even if the refresh throws.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself, then preselects the first row whose ID equals
        /// SelectedRefID and stops searching.
        /// </summary>
        private void picker_DataLoaded(object sender, EventArgs e)
        {
            picker.PickerDataLoaded -= new EventHandler<EventArgs>(picker_DataLoaded);

            if (_refPicklist.SelectedRefID.HasValue)
            {
                foreach (DataRowView drv in picker.GetItems())
                {
                    if ((long)drv.Row["DynRefPicklistDataID"] == _refPicklist.SelectedRefID.Value)
                    {
                        picker.AddSelectedItem(drv);
                        break;
                    }
                }

            }
        }

        private void picker_PickerDoubleClick(object sender, EventArgs e)
        {
            DialogResult = true;

            // With several rows selected, the last one enumerated becomes DataRow.
            foreach (DataRow row in picker.GetSelectedRows())
                DataRow = row;

            Close();
        }


        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {


            RadGridView grid = (RadGridView)picker.grid;
            DataRowView drv = null;
            
            // While the search box has focus, OK picks the single row whose Name matches the typed
            // text ignoring case; a second match clears the candidate, so duplicate names pick
            // nothing here.
            if (txtSearch.IsFocused)
            {
                foreach (DataRowView o in grid.Items)
                {
                    if (o["Name"].ToString().ToLower() == txtSearch.Text.ToLower())
                    {
                        if (drv != null) //if there are multiple ones with the same text, exit
                        {
                            drv = null;
                            break;
                        }
                        drv = o;
                    }
                }
            }

            // Without a unique name match, a grid filtered down to one row selects that row;
            // otherwise the existing selection is used.
            if (drv != null)
                grid.SelectedItem = drv;
            else if (grid.Items.Count == 1)
                grid.SelectedItem = grid.Items[0];

            // With nothing selected, the dialog stays open and shows a prompt built from Title.
            if (picker.GetSelectedRows().Count() <= 0)
            {
                Utility.MsgBox.MsgBox.Show(this, "No " + Title + " record selected.", "Select a " + Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                foreach (DataRow row in picker.GetSelectedRows())
                    DataRow = row;
                DialogResult = true;
                Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void cmdShowAll_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises txtSearch_TextChanged, which empties the filter and updates
            // the count.
            txtSearch.Text = "";
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke reapplies the picker's filter with the full current text.
            picker.CustomFilterDescriptor.FilterValue = txtSearch.Text;
            
            // Moves the caret to the end of the text and clears any highlight.
            txtSearch.SelectionStart = txtSearch.Text.Length;
            txtSearch.SelectionLength = 0;

            UpdateDisplayedCount();
        }

        private void UpdateDisplayedCount()
        {
            // First number is the count the picker reports for the current filter, second is the
            // total rows in the bound view, e.g. "3 / 40 Records Shown".
            tbCount.Text = string.Format("{0} / {1} Records Shown", picker.GetItemCount(), picker.PickerDataView.Count);
        }

        private void CalculateMaxLengths()
        {
            // Scans every row, so hidden columns also count toward the width.
            foreach (dsdDynamicRefPicklistPickerData.DynRefPicklistDataRow row in _refPicklist.Data.DynRefPicklistData)
            {
                if (row.Name.Length > TopLength)
                    TopLength = row.Name.Length;
                if (row.Col1.Length > TopLength)
                    TopLength = row.Col1.Length;
                if (row.Col2.Length > TopLength)
                    TopLength = row.Col2.Length;
                if (row.Col3.Length > TopLength)
                    TopLength = row.Col3.Length;
            }
        }

        private void picker_PickerCellLoaded(object sender, CellEventArgs e)
        {
        }

        private void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down arrow moves focus from the search box to the grid and selects the first row;
            // marking it handled keeps the text box from acting on the key.
            if (e.Key == Key.Down)
            {
                e.Handled = true;
                picker.SetGridFocus();
                picker.SetSelectedItemByIndex(0);
            }
        }
    }   
}
