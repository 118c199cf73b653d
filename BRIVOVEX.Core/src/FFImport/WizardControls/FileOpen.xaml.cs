/*
 * Runs the first step of an Excel import. The user picks a .xls or .xlsx file and a worksheet, the
 * sheet is read into a DataTable, and that table goes to the shared FFImport object and a preview
 * grid. Settings must be assigned before the control loads, because the load handler restores the
 * file name, worksheet and profile name from it. Choosing a file fills the worksheet list, and
 * selecting a worksheet stores its name in Settings and rebuilds the preview. .xlsx files are read
 * with EPPlus and .xls files with ExcelLibrary, and both treat the first row as column headers.
 * ShowPreview turns Next on only after a preview has been built, and the next step receives the
 * same Settings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.IO;
using OfficeOpenXml;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Viewer.WizardViewer;
using BRIVOVEX.Core.Profile;
using BRIVOVEX.Core.Utility;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace BRIVOVEX.Core.FFImport.WizardControls
{
    /// <summary>
    /// Interaction logic for FileOpen.xaml
    /// </summary>
    /// 
    public partial class FileOpen : WizControl
    {
        /// <summary>
        /// Shared wizard state. It is assigned through the Settings property, and every handler
        /// here dereferences it.
        /// </summary>
        private Settings _settings;
        /// <summary>
        /// A single dialog object is kept for the life of the control, and its filter is set again
        /// on each click.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog _openFile = new System.Windows.Forms.OpenFileDialog();
        /// <summary>
        /// While true, the worksheet selection handler ignores changes, so filling the list cannot
        /// overwrite the saved worksheet or start a preview.
        /// </summary>
        private bool _preventDropDownSelection = false;

        public FileOpen()
        {
            InitializeComponent();
        }

        private void FileOpen_Load(object sender, RoutedEventArgs e)
        {
            cmdReload.IsEnabled = false;

            // An empty string in Settings means no file has been chosen yet, so the text box keeps
            // its initial content.
            if (_settings.ExcelFileName != "")
                txtImportFile.Text = _settings.ExcelFileName;

            if (_settings.CurWorkSheet != "")
            {
                // Refilling the list selects index 0, and without the guard that selection would
                // replace the saved worksheet name before it is restored below.
                _preventDropDownSelection = true;
                PopulateWorkSheetList();
                _preventDropDownSelection = false;
                this.cboWorksheets.Text = _settings.CurWorkSheet;
            }

            FFImport _ffImport = _settings.FFImport;
            ProfileIDToNameConverter _pIDToName = new ProfileIDToNameConverter();
            // Shows the name of the profile whose ID is stored as RowAdder.EntityID, converted the
            // same way as after a pick in cmdProfilePicker_Click.
            this.txtCompany.Text = (string)_pIDToName.Convert(_ffImport.RowAdder.EntityID,typeof(string),null,null);

            ShowPreview();
        }

        public Settings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        private void cmdFile_Click(object sender, RoutedEventArgs e)
        {
            // Displays an OpenFileDialog so the user can select an Excel file.
            _openFile.Filter = "Excel Files|*.xls;*.xlsx|All Files|*.*";
            // Cancel leaves the file name, mappings and worksheet list as they were.
            if (_openFile.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            _settings.ExcelFileName = _openFile.FileName;
            txtImportFile.Text = _settings.ExcelFileName;

            //clear out the mapped field for each column.
            foreach (dsdFFImport.DataDefinitionRow _row in _settings.FFImport.ImportDataDefinition.DataDefinition.Rows)
            {
                // Column mappings made for an earlier file would point at that file's headers, so
                // each one is emptied.
                _row.MappedField = "";
            }

            //since this is a new file...clear out the MapFile so the user is forced with choosing how to map the columns
            _settings.MapFile = "";

            // Filling the list selects the first sheet, and if the guard flag is off, the
            // selection handler then stores it and builds its preview.
            PopulateWorkSheetList();
        }

        private void cmdReload_Click(object sender, RoutedEventArgs e)
        {
            ShowPreview();

        }

        private void cboWorksheets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set only during FileOpen_Load, while the list is refilled for a saved worksheet.
            if (_preventDropDownSelection)
                return;

            if (cboWorksheets.SelectedIndex == -1)
            {
                // Index -1 means nothing is selected; the name is cleared, and ShowPreview returns
                // early on an empty name.
                _settings.CurWorkSheet = "";
            }
            else
            {
                _settings.CurWorkSheet = Convert.ToString(cboWorksheets.Items[cboWorksheets.SelectedIndex]);

                // The layout is updated before the wait-cursor preview reads the file.
                this.UpdateLayout();

                ShowPreview();
            }
        }

        private void PopulateWorkSheetList()
        {
            // Nothing is loaded until a file name exists, which also covers a first load with no
            // saved file.
            if (_settings.ExcelFileName.Trim() == "")
                return;

            // The extension test is a case-sensitive EndsWith, and the same test later decides
            // which library reads the file.
            if (!_settings.ExcelFileName.EndsWith(".xls") && !_settings.ExcelFileName.EndsWith(".xlsx"))
            {
                MsgBox.Show("The imported file must be in Excel file format (.xls or .xlsx)", "File Format Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // The wait cursor is cleared in the finally block on every exit, including a
                // rethrown exception.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                this.cboWorksheets.Items.Clear();

                if (_settings.ExcelFileName.EndsWith(".xlsx"))
                {
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        // The workbook is only read, and others may keep it open for writing, so
                        // a read-only file or one still open in the spreadsheet program loads.
                        // The stream is closed as soon as the package is loaded.
                        using (System.IO.FileStream stream = new System.IO.FileStream(_settings.ExcelFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            package.Load(stream);
                        }

                        foreach (ExcelWorksheet ws in package.Workbook.Worksheets)
                        {
                            this.cboWorksheets.Items.Add(ws.Name);
                            // Reload is enabled only when the workbook yields at least one
                            // worksheet, because it depends on a sheet to preview.
                            cmdReload.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    ExcelLibrary.SpreadSheet.Workbook book = ExcelLibrary.SpreadSheet.Workbook.Load(_settings.ExcelFileName);

                    foreach (ExcelLibrary.SpreadSheet.Worksheet myWs in book.Worksheets)
                    {
                        this.cboWorksheets.Items.Add(myWs.Name);
                        cmdReload.IsEnabled = true;
                    }
                }

                // Selecting the first sheet makes a fresh file open on its first worksheet.
                this.cboWorksheets.SelectedIndex = 0;
                this.cboWorksheets.IsEnabled = true;
            }
            catch (System.IO.IOException exIO)
            {
                // Only a file locked by another program gets a message; any other I/O error is
                // rethrown to the caller.
                if (exIO.Message.Contains("used by another process"))
                    MsgBox.Show(exIO.Message + "\r\n\r\nPlease make sure the file is closed and try again.", "File I/O Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                else
                    throw exIO;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void ShowPreview()
        {
            // With no worksheet selected there is nothing to read, so the grid and ShowNext stay
            // as they are.
            if (_settings.CurWorkSheet.Trim() == "")
                return;

            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // The old binding is dropped first, so the grid does not keep showing a sheet that
                // was read before.
                this.gridControl1.DataContext = null;
                DataTable _dt = new DataTable();

                if (_settings.ExcelFileName.EndsWith(".xlsx"))
                {
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        using (System.IO.FileStream stream = new System.IO.FileStream(_settings.ExcelFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            package.Load(stream);
                        }

                        // EPPlus looks up the worksheet by the name stored when it was selected
                        // from the list.
                        ExcelWorksheet worksheet = package.Workbook.Worksheets[_settings.CurWorkSheet];

                        bool hasHeader = true; // adjust accordingly

                        // An empty sheet has no Dimension; the table is then handed on with no
                        // columns and no rows.
                        if (worksheet.Dimension != null)
                        {
                            foreach (var firstRowCell in worksheet.Cells[1, 1, 1, worksheet.Dimension.End.Column])
                            {
                                // DataTable rejects two columns with the same header text, which
                                // is reported below, and a blank header gets a generated name.
                                _dt.Columns.Add(hasHeader
                                    ? firstRowCell.Text
                                    : string.Format("Column {0}", firstRowCell.Start.Column));
                            }

                            // EPPlus rows and columns start at 1. For a used range A1:C4, row 1
                            // gives three columns and rows 2 to 4 give three data rows.
                            var startRow = hasHeader ? 2 : 1;
                            for (int rowNum = startRow; rowNum <= worksheet.Dimension.End.Row; rowNum++)
                            {
                                DataRow row = _dt.NewRow();
                                for (int cell = 1; cell <= worksheet.Dimension.End.Column; cell++) {
                                   // Empty cells become "" rather than DBNull, so every preview
                                   // cell holds a string.
                                   row[cell - 1] = worksheet.Cells[rowNum,cell].Value == null ? "" : worksheet.Cells[rowNum, cell].Value.ToString();
                                }
                                        _dt.Rows.Add(row);
                            }
                        }
                    }
                }
                else
                {
                    ExcelLibrary.SpreadSheet.Workbook book = ExcelLibrary.SpreadSheet.Workbook.Load(_settings.ExcelFileName);

                    // First requires a sheet whose name equals the stored worksheet name.
                    ExcelLibrary.SpreadSheet.Worksheet sheet = book.Worksheets.Where(s => s.Name == _settings.CurWorkSheet).First();

                    bool hasHeader = true; // adjust accordingly

                    if (sheet.Cells.Rows.Count > 0)
                    {
                        // The header is whatever row ExcelLibrary reports as the first one, and
                        // its FirstColIndex..LastColIndex span sets the column count.
                        ExcelLibrary.SpreadSheet.Row firstRowCell = sheet.Cells.Rows[sheet.Cells.FirstRowIndex];
                        for (int cell = firstRowCell.FirstColIndex; cell <= firstRowCell.LastColIndex; cell++)
                        {
                            _dt.Columns.Add(hasHeader
                                ? firstRowCell.GetCell(cell).StringValue
                                : string.Format("Column {0}", cell));
                        }
                        var startRow = hasHeader ? sheet.Cells.FirstRowIndex+1 : sheet.Cells.FirstRowIndex;
                        for (int rowNum = startRow; rowNum <= sheet.Cells.LastRowIndex; rowNum++)
                        {
                            var wsRow = sheet.Cells.Rows[rowNum];
                            DataRow row = _dt.NewRow();
                            for (int cell = wsRow.FirstColIndex; cell <= wsRow.LastColIndex; cell++)
                            {
                                // Cells are shifted by the header row's first column index. If the
                                // headers span columns 2..4, cell 3 of a data row goes to table
                                // column 1.
                                row[cell - firstRowCell.FirstColIndex] = wsRow.GetCell(cell).StringValue;
                            }
                            _dt.Rows.Add(row);
                        }
                    }
                }

                // The table built here is the only source data handed to the import, and the grid
                // then binds to FFImport.SourceTable.
                _settings.FFImport.SetSourceDataTable(_dt);
                this.gridControl1.ItemsSource = _settings.FFImport.SourceTable;
                this.gridControl1.UpdateLayout();

                // Reached only when the preview was built, so an exception leaves ShowNext as it
                // was.
                ShowNext = true;
            }
            catch (DuplicateNameException exDup)
            {
                // Duplicate header names make the DataTable refuse the column, so the user is
                // asked to rename them.
                MsgBox.Show(exDup.Message + "\r\n\r\nPlease give each column in the first row of the worksheet its own name and try again.", "File Format Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
        public override WizControl GetNextControl()
        {
             // The mapping step receives the same Settings object, along with the file and
             // worksheet chosen here.
             ChooseMapping _res = new ChooseMapping();
            _res.Settings = _settings;
            _res.Settings.SetGUI(this, _res); //lets Settings know about this WizControl Object
            return _res;
        }

        private void cmdProfilePicker_Click(object sender, RoutedEventArgs e)
        {
            ProfilePickerDialog _pickerDialog = new ProfilePickerDialog();
            // The user can pick only one profile, and its ID becomes the entity that the imported
            // rows are added under.
            _pickerDialog.AllowMultiSelect = false;  //will limit to single pick
            if (_pickerDialog.ShowDialog() == true)
            {
                FFImport _ffImport = _settings.FFImport;
                _ffImport.RowAdder.EntityID = _pickerDialog.ProfileID.Value;
                ProfileIDToNameConverter _pIDToName = new ProfileIDToNameConverter();
                this.txtCompany.Text = (string)_pIDToName.Convert(_ffImport.RowAdder.EntityID, typeof(string), null, null);
            }
        }
    }
}
