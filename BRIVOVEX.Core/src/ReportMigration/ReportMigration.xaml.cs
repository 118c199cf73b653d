/*
 * Lets the user pick ad hoc report templates and save a migration SQL script built from that
 * choice. On first load it fetches the report list into _selectedReports and binds the report rows
 * to the tree. Templates are ticked through their IsDefault flags, either per report by the Check
 * All/Uncheck All buttons or across all reports by UncheckAll_Click. Generating sends the whole
 * dataset, with its current ticks, and the destination schema text to the service, then writes the
 * returned bytes to the chosen file. The same instance also serves as its own dashboard through
 * IDashboard.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Data;

using Microsoft.Win32;

using Cache = BRIVOVEX.Core.Utility.Cache;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility.MsgBox;


namespace BRIVOVEX.Core.ReportMigration
{
    /// <summary>
    /// Interaction logic for ReportMigration.xaml
    /// </summary>
    public partial class ReportMigration : UserControl, IDashboard
    {             
        /// <summary>
        /// View source taken from the control's resources on load; it stays null until then.
        /// </summary>
        CollectionViewSource _cvsReportListData = null;
        /// <summary>
        /// Holds every report and template and the ticks the user sets. The buttons change its rows
        /// in place, and script generation sends it as a whole. The empty dataset created here is
        /// replaced when the control loads.
        /// </summary>
        dsdReportSelection _selectedReports = new dsdReportSelection();
        

        #region ComponentModel
        public ReportMigration()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ReportMigration_Loaded);

        }

        void ReportMigration_Loaded(object sender, RoutedEventArgs e)
        {            
            // Detaching the handler makes the fetch run once per instance. Loaded is raised again
            // each time the control re-enters the visual tree, and a second fetch would replace
            // _selectedReports and lose the ticks.
            this.Loaded -= new RoutedEventHandler(ReportMigration_Loaded);

            IReportMigration dataAccess = WCF.Create<IReportMigration>();
            
            // Report Tree
            _cvsReportListData = (CollectionViewSource)this.FindResource("cvsReportListData");
            // The session token from Cache identifies the session to the service.
            _selectedReports = dataAccess.GetAdhocReportList(Cache.SessionToken);
            // The tree lists the reports, each with its templates through the relation.
            DataSetHelper.SetDataSource(_cvsReportListData, _selectedReports.AdhocReport);

        }
        #endregion

        #region File Selection
        /// <summary>
        /// Only chooses a path; nothing is written until the script is generated.
        /// </summary>
        private void btnFileSelect_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog fileChooser = new System.Windows.Forms.SaveFileDialog();
            fileChooser.AddExtension = true;
            fileChooser.CheckPathExists = true;
            fileChooser.OverwritePrompt = true;
            fileChooser.Title = "Script Name";
            // Opens the dialog on the current path text, so an earlier choice is kept as the
            // starting name.
            fileChooser.FileName = txtFilePath.Text;
            fileChooser.Filter = "SQL Script Files (*.sql)|*.sql";
            System.Windows.Forms.DialogResult result = fileChooser.ShowDialog();            

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                txtFilePath.Text = fileChooser.FileName;
            }
        }

        #endregion

        #region GenerateScript
        private void GenerateScript_Click(object sender, RoutedEventArgs e)
        {
            // With no path, the user must choose one first, and cancelling ends without contacting
            // the service. A typed path that already exists needs an explicit Yes; both No and
            // Cancel stop.
            if (txtFilePath.Text.Trim() == "")
            {
                System.Windows.Forms.SaveFileDialog fileChooser = new System.Windows.Forms.SaveFileDialog();
                fileChooser.AddExtension = true;
                fileChooser.CheckPathExists = true;
                fileChooser.OverwritePrompt = true;
                fileChooser.Title = "Script Name";
                fileChooser.FileName = txtFilePath.Text;
                fileChooser.Filter = "SQL Script Files (*.sql)|*.sql";
                System.Windows.Forms.DialogResult result = fileChooser.ShowDialog();

                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                else
                {
                    txtFilePath.Text = fileChooser.FileName;
                }

            }
            else if (File.Exists(txtFilePath.Text))
            {
                if (MsgBox.Show("File " + txtFilePath.Text + " already exists. Overwrite file?", "Overwrite Existing File?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                IReportMigration dataAccess = WCF.Create<IReportMigration>();
                // The script is built from the dataset as it stands, so ticks changed up to this
                // click are included. cboDestSchema.Text passes whatever the combo box shows,
                // whether typed or selected.
                MemoryStream sourceFile = dataAccess.GetMigrationScript(Cache.SessionToken, _selectedReports, cboDestSchema.Text);
                        
                byte[] readByteArr =  StreamHelper.ReadBytesToEnd(sourceFile);
                sourceFile.Close();
                // FileMode.Create truncates an existing file. The buffer size follows the script
                // length; FileStream takes no buffer of zero, so an empty script uses one byte.
                FileStream destFile = new FileStream(txtFilePath.Text, FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.None, Math.Max(1, readByteArr.Length));
            
                destFile.Write(readByteArr, 0, readByteArr.Length);
                destFile.Flush();
                destFile.Close();
            }
            finally
            {
                // The wait cursor is cleared also when the service or the file write fails.
                Mouse.OverrideCursor = null;
            }
            // Reached only when the fetch and the write finished without throwing; an exception
            // skips this message.
            MessageBox.Show("The script has been created.", "Script Generation Completed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        #endregion

        #region IDashboard Members

        /// <summary>
        /// Returns a new, empty ribbon on each call.
        /// </summary>
        public FrameworkElement GetHeaderContent()
        {
            RadRibbonView ribbon = new RadRibbonView();
            return ribbon;
        }

        public FrameworkElement GetContent()
        {
            return this;
        }

        /// <summary>
        /// Fixed position of this dashboard among the others.
        /// </summary>
        public int DisplayOrder
        {
            get { return 100; }
        }

        #endregion

        #region IDashboard Members

        /// <summary>
        /// Defines the Hotkeys for this Dashboard
        /// There is NO DEFAULT HotKeyCommands object
        /// if no hotkeys are required then simply return an empty HotKeyCommands object eg. <example> return new HotKeyCommands(); </example>
        /// </summary>
        public HotkeyCommands HotKeys
        {
            get
            {
                return new HotkeyCommands();
            }
        }
        /// <summary>
        /// Binds the hotkeys.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public void BindHotkeys(FrameworkElement parent)
        {
            
        }

        /// <summary>
        /// Unbinds the hotkeys.
        /// </summary>
        public void UnbindHotkeys()
        {
        }

        #endregion

        /// <summary>
        /// Clears the tick of every template of every report, not just one report.
        /// </summary>
        private void UncheckAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (dsdReportSelection.AdhocReportTemplateRow report in _selectedReports.AdhocReportTemplate.Where(x => x.IsDefault == true))
            {
                report.IsDefault = false;
            }

        }

        /// <summary>
        /// The button sits in a report row of the tree, so its DataContext is that AdhocReport row.
        /// The report's templates are found by matching AdhocReportID.
        /// </summary>
        private void btnAdhoc_Click(object sender, RoutedEventArgs e)
        {
           Button btn = (Button)sender;
           DataRowView rowView = (DataRowView)btn.DataContext;
           DataRow row = rowView.Row as DataRow;
           dsdReportSelection.AdhocReportRow reportRow = (dsdReportSelection.AdhocReportRow)row;

            // The label, first set by CheckButtonConverter, decides the direction. For example, a
            // report with three templates, one of them ticked, shows "Check All"; a click ticks
            // the other two and the label turns to "Uncheck All", and another click clears all
            // three.
            if (btn.Content.ToString() == "Check All")
            {
                foreach (dsdReportSelection.AdhocReportTemplateRow report in _selectedReports.AdhocReportTemplate.Where(x => x.AdhocReportID == reportRow.AdhocReportID & x.IsDefault == false))
                {
                    report.IsDefault = true;
                }
                btn.Content = "Uncheck All";
            }
            else
            {
                foreach (dsdReportSelection.AdhocReportTemplateRow report in _selectedReports.AdhocReportTemplate.Where(x => x.AdhocReportID == reportRow.AdhocReportID & x.IsDefault == true))

                {
                    report.IsDefault = false;
                }
                btn.Content = "Check All";
            }
        }

        private void chkAdhoc_Checked(object sender, RoutedEventArgs e)
        {

        }


    }

}
