/*
 * Edits one automated-report query row: its SQL text, its output type and file suffix, and an
 * Excel template stored as bytes in the row. On the first Loaded event it fills the output-type
 * list from the manager's reference data and binds the query view source. It then enables the
 * template viewer, starts a CancelTracker, loads the SQL editor and applies the suffix rule.
 * Manager must be set before the control loads, because Loaded dereferences it. Editor changes are
 * written back to the row on every keystroke. An imported template replaces the stored bytes, and
 * viewing one writes a temp copy and opens it in Excel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Utility.MsgBox;
using System.Windows.Data;
using BRIVOVEX.Core.Utility.Undo;
using System.Linq;
using System.Windows.Input;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using System.IO;
using System.Diagnostics;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Reflection;
using System.Xml;
using OfficeOpenXml;
//
// This module represents automated report query editor screen.
//

namespace BRIVOVEX.Core.AutoReport
{
    public partial class ccAutoReportQuery : UserControl, IPart
    {
        private string _title = "Automated Report Query Editor";
        private AutoReportManager _manager=null;

        /// <summary>
        /// Created once per control and reused by btnSelectTemplate_Click. The Check flags make the
        /// dialog refuse names of files or folders that don't exist.
        /// </summary>
        private OpenFileDialog _openFileDlg = null;

        public ccAutoReportQuery()
        {
            InitializeComponent();

            if (_openFileDlg == null)
            {
                _openFileDlg = new OpenFileDialog();
                _openFileDlg.CheckFileExists = true;
                _openFileDlg.CheckPathExists = true;
                _openFileDlg.AutoUpgradeEnabled = true;
                
            }

            this.Loaded += new RoutedEventHandler(ccAutoReportQuery_Loaded);
        }

        private CollectionViewSource _cvsReportQuery;
        private CancelTracker _cancelTracker;
        private bool _isLoaded = false;
        /// <summary>
        /// Runs once; see the guard and the unsubscribe below.
        /// </summary>
        private void ccAutoReportQuery_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;

            _isLoaded = true;

            this.Loaded -= new RoutedEventHandler(ccAutoReportQuery_Loaded);

            this._cvsReportQuery = (CollectionViewSource)this.FindResource("cvsAutoReportQuery");
            // Throws NullReferenceException if Manager was not assigned before the control loaded.
            DataSetHelper.SetDataSource(this.FindResource("cvsOutputType"), _manager.ReferenceData.Rpt_ReportOutputType);           
            DataSetHelper.SetPartView(this, _cvsReportQuery);

            // The view button needs a non-null, non-empty template. The same test is repeated at
            // the end of every import.
            btnViewTemplate.IsEnabled = (!GetCurrentRow().IsTemplateDataNull()) && (GetCurrentRow().TemplateData.Length > 0);
            
            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            // Tracking starts before the editor is filled, so a rollback covers everything edited
            // after load.
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            InitSqlEditors();

            //allow file suffix change if the output type has no fixed suffix.
            cboOutputType_SelectionChanged(cboOutputType, null);            
        }

        /// <summary>
        /// Loads an XSHD highlighting definition from an embedded resource, whose name must match
        /// the resource's full manifest name, then copies the row's SQL into the editor. Setting
        /// the text raises txtSqlQuery_TextChanged, which writes the same text back to the row.
        /// </summary>
        public void InitSqlEditors()
        {    
            //we're using avalon's xml highlight syntax definition on sql.
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("BRIVOVEX.Core.AvalonResources.sql.xshd"))
            {
                using (XmlTextReader reader = new XmlTextReader(s))
                {
                    txtSqlQuery.SyntaxHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            } 
                       
            //load script and refresh the sql editor text.            
            txtSqlQuery.Text = GetCurrentRow().SQLQuery;
        }

        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            get { return _manager; }
            set { _manager =(AutoReportManager)value; }
        }

        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            _cancelTracker = null;
            _manager = null;

            return true;
        }

        public void CancelPart()
        {
            if(IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        /// <summary>
        /// Looks the resource up on each call instead of using _cvsReportQuery, so it works even
        /// before Loaded has assigned that field.
        /// </summary>
        public dsdAutoReport.Rpt_ReportQueryRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdAutoReport.Rpt_ReportQueryRow>(this.FindResource("cvsAutoReportQuery"));
        }

        /// <summary>
        /// Cancelling clears the path, and txtTemplateFile_TextChanged then disables the import
        /// button.
        /// </summary>
        private void btnSelectTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (_openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                txtTemplateFile.Text = _openFileDlg.FileName;
            else
                txtTemplateFile.Text = string.Empty;
        }

        /// <summary>
        /// Reads the chosen workbook with EPPlus and stores its serialised bytes in TemplateData,
        /// replacing any earlier template. Errors such as a missing file or a file that isn't a
        /// valid package land in the catch. There the path is restored and the error is shown, and
        /// the stored template is left unchanged.
        /// </summary>
        private void btnImportTemplate_Click(object sender, RoutedEventArgs e)
        {
            string filename = txtTemplateFile.Text;

            try
            {
                // FileShare.ReadWrite lets the file open even while another process holds it open
                // for writing.
                using (FileStream stream = new FileStream(txtTemplateFile.Text, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (!System.IO.File.Exists(filename) || stream == null)
                    {
                        MsgBox.Show("Could not find the file: " + filename);
                        return;
                    }

                    using (ExcelPackage package = new ExcelPackage(stream))
                    {                   
                        //what we do is delete everything on storage and import a brand new template.
                        GetCurrentRow().TemplateData = package.GetAsByteArray();                
                    }
                }

                // Clearing the path on success disables the import button through
                // txtTemplateFile_TextChanged.
                txtTemplateFile.Text = "";
            }
            catch (Exception ex)
            {
                //restore filename textbox.
                txtTemplateFile.Text = filename;

                //display error and do nothing.
                MsgBox.Show("Error while trying to import Excel template " + filename + ":\r\n" + ex.Message, "Excel Template Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on success, on failure and after the early return, so the view button
                // always reflects the stored bytes.
                btnViewTemplate.IsEnabled = (!GetCurrentRow().IsTemplateDataNull()) && (GetCurrentRow().TemplateData.Length > 0);
            }
        }

        private void btnViewTemplate_Click(object sender, RoutedEventArgs e)
        {
            ShowExcelFile();           
        }

        /// <summary>
        /// Display excel file
        /// </summary>
        private void ShowExcelFile()
        {
            //save this as temporary file so that we can show this to user.
            string filename = Path.GetTempFileName() + ".xlsx";

            // OpenWrite creates the .xlsx file next to the name GetTempFileName returned.
            FileStream stream = File.OpenWrite(filename);

            // Writes the whole template; Count() over the byte array equals its Length.
            stream.Write(GetCurrentRow().TemplateData, 0, GetCurrentRow().TemplateData.Count());
            stream.Flush();
            stream.Close();

            //call excel application using process.
            ProcessStartInfo si = new ProcessStartInfo();
            // Excel is started by bare executable name, so Process.Start throws Win32Exception if
            // it can't be resolved. The path is quoted so names with spaces pass as one argument.
            si.FileName = "EXCEL.EXE";
            si.Arguments = "\"" + filename + "\"";

            Process processExcel = Process.Start(si);

            //when the user closes the excel file we'll delete the file. Exited is raised on a
            //worker thread, so the delete runs on the UI thread, where a failure is reported.
            processExcel.Exited += (s, args) => this.Dispatcher.BeginInvoke(new Action(() => File.Delete(filename)));
            // Exited is raised only while this is true, so the handler is attached before raising
            // is turned on.
            processExcel.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Only checks that some text is present; whether the file exists is left to the import
        /// itself.
        /// </summary>
        private void txtTemplateFile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtTemplateFile.Text.Length > 0)
                btnImportTemplate.IsEnabled = true;
            else
                btnImportTemplate.IsEnabled = false;
        }

        /// <summary>
        /// Also called from Loaded with a null event argument to apply the rule at start. It reads
        /// the type from the row's ReportOutputTypeKey, not from the event. For example, key
        /// "excel" becomes "EXCEL", a suffix ".csv" is replaced by ".xlsx" and the textbox is
        /// locked. An existing ".XLSX" is left alone because the comparison lowercases it.
        /// </summary>
        private void cboOutputType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dsdAutoReport.Rpt_ReportQueryRow row = GetCurrentRow();

            if (row != null)
            {
                switch (row.ReportOutputTypeKey.ToUpper())
                {
                    //excel and xml output type uses fixed suffix extensions.
                    case "EXCEL" :
                        if (row.FileSuffix.ToLower() != ".xlsx") row.FileSuffix = ".xlsx";
                        txtFileSuffix.IsEnabled = false;
                        break;

                    case "XML":
                        if (row.FileSuffix.ToLower() != ".xml") row.FileSuffix = ".xml"; 
                        txtFileSuffix.IsEnabled = false;
                        break;

                    //csv, et al don't use fixed suffix extension.
                    default  : 
                        // Unlocks the suffix but keeps whatever value the row already has, such as
                        // a fixed suffix set earlier.
                        txtFileSuffix.IsEnabled = true; 
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the full text on each change, keeping SQLQuery in step with the editor at all
        /// times.
        /// </summary>
        private void txtSqlQuery_TextChanged(object sender, EventArgs e)
        {            
            GetCurrentRow().SQLQuery = txtSqlQuery.Text;  
        }

        private void txtSqlQuery_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Focuses the editor on left-button release and sets SelectionStart to the text
            // length, the end of the script.
            txtSqlQuery.Focus();
            txtSqlQuery.SelectionStart = txtSqlQuery.Text.Length;
        }
    }
}
