/*
 * A WPF window that previews a DevExpress XtraReport and lets the user page through it, zoom,
 * print, save it as PDF, email it, or write its data source to CSV. A caller passes the report,
 * and optionally a map of string options, through a Show or ShowDialog overload; the overload
 * stores both before the window opens. Window_Loaded then builds the preview model, starts
 * document creation, applies the default zoom and binds hotkeys, and it does this only once.
 * Toolbar clicks and hotkey commands share the private helpers for saving, printing and page
 * navigation. Closing the window stops page building and unbinds the hotkeys.
 */
using DevExpress.XtraReports.UI;
using BRIVOVEX.Core.Part;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIVOVEX.Core.Utility.Reports
{
    /// <summary>
    /// Interaction logic for PreviewReport.xaml
    /// </summary>
    public partial class PreviewReport : Window, ISupportKeyboardShortcuts
    {
        #region VARIABLES =========================================================================
        /// <summary>
        /// Set once Window_Loaded has finished its setup. It blocks a second load and lets
        /// cmdEmail_Click refuse to act before a report exists.
        /// </summary>
        private bool _isReportLoaded = false;
        private DevExpress.XtraReports.UI.XtraReport _report;
        /// <summary>
        /// Keys read here are EmailTo, EmailFrom, EmailSubject and EmailBody. Each Show or
        /// ShowDialog overload replaces the whole map, and the overloads without options pass an
        /// empty one, so no email fields are prefilled.
        /// </summary>
        private Dictionary<string, string> _options = new Dictionary<string, string>();
        private HotkeyCommands _hotkey = new HotkeyCommands();
        #endregion

        #region CONSTRUCTORS ======================================================================
        public PreviewReport()
        {
            InitializeComponent();
        }
        #endregion

        #region METHODS ===========================================================================
        /// <summary>
        /// Only stores the report. Window_Loaded, Window_Closing and the save, print and
        /// data-export paths all dereference _report, so it must be set before the window opens.
        /// </summary>
        public void SetReport(XtraReport report)
        {
            _report = report;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_isReportLoaded) return; // Make sure that we only load the report once

            icoLoading.Show();
            // The preview control shows whatever document the report builds, so the model must
            // wrap the report before CreateDocument runs.
            ctlReportPreview.Model = new DevExpress.Xpf.Printing.XtraReportPreviewModel(_report);
            // The handler is attached before the document is created so the loading icon is hidden
            // when AfterPrint fires.
            _report.AfterPrint += new EventHandler(_report_AfterPrint);
            // The true argument asks DevExpress to build pages in the background, so the window
            // stays responsive while the loading icon is visible.
            _report.CreateDocument(true);
            _isReportLoaded = true;
            // Reuses the reset handler, which selects the default zoom entry in the combo box. The
            // combo box's SelectionChanged handler then applies that entry's zoom.
            cmdZoomReset_Click(null, null);
            // Clears any application-wide cursor override, such as a wait cursor set while the
            // report was prepared.
            Mouse.OverrideCursor = null;
            BindHotkeys(this);
        }

        private void _report_AfterPrint(object sender, EventArgs e)
        {
            icoLoading.Hide();
        }

        public bool? ShowDialog(XtraReport report)
        {
            return ShowDialog(report, new Dictionary<string, string>());
        }

        public bool? ShowDialog(XtraReport report, Dictionary<string, string> reportOptions)
        {
            _options = reportOptions;
            SetReport(report);
            return ShowDialog();
        }

        public void Show(XtraReport report, Dictionary<string, string> reportOptions)
        {
            _options = reportOptions;
            SetReport(report);
            Show();
        }

        public void Show(XtraReport report)
        {
            Show(report, new Dictionary<string, string>());
        }

        private void cmdPrint_Click(object sender, RoutedEventArgs e)
        {
            PrintItem();
        }

        private void cmdEmail_Click(object sender, RoutedEventArgs e)
        {
            if (!_isReportLoaded)
            {
                MsgBox.MsgBox.Show(this, "You must have a report loaded first");
            }
            else
            {
                // The dialog gets the report object itself, not an exported file, and is shown
                // modally over this window.
                NotifyEmail n = new NotifyEmail();
                n.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // A non-empty ReportEmailAddressOverride app setting takes precedence over the
                // EmailTo option. A missing or empty setting falls back to the option, and if
                // neither is present the field stays blank.
                if (System.Configuration.ConfigurationManager.AppSettings["ReportEmailAddressOverride"] != null && System.Configuration.ConfigurationManager.AppSettings["ReportEmailAddressOverride"].Length > 0)
                    n.txtEmailTo.Text = System.Configuration.ConfigurationManager.AppSettings["ReportEmailAddressOverride"];
                else if (_options.ContainsKey("EmailTo"))
                    n.txtEmailTo.Text = _options["EmailTo"];
                
                if (_options.ContainsKey("EmailFrom"))
                    n.EmailFrom = _options["EmailFrom"];
                
                if (_options.ContainsKey("EmailSubject"))
                    n.txtSubject.Text = _options["EmailSubject"];

                if (_options.ContainsKey("EmailBody"))
                    n.txtBody.Text = _options["EmailBody"];

                n.Report = _report;
                n.ShowDialog();
            }
        }

        private void cmdFax_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.MsgBox.Show(this, "TODO: Fax report dialog");
        }

        private void cmdExport_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.MsgBox.Show(this, "TODO: Show epxort options");
        }

        private void cmdZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Zoom grows in steps of 25, and only while the current value is below 500. For
            // example, 100 becomes 125.
            if (ctlReportPreview.Model.Zoom < 500)
                ctlReportPreview.Model.Zoom += 25;
        }

        private void cmdZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Zoom shrinks in steps of 25, and only while the current value is above 25. For
            // example, 50 becomes 25, and then further clicks do nothing.
            if (ctlReportPreview.Model.Zoom > 25)
                ctlReportPreview.Model.Zoom -= 25;
        }

        private void cboZoomLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each combo box item carries its zoom percentage in Tag. An item with no Tag, or a
            // Tag that does not parse as a double, leaves the zoom unchanged.
            Telerik.Windows.Controls.RadRibbonComboBoxItem item = (sender as Telerik.Windows.Controls.RadComboBox).SelectedItem as Telerik.Windows.Controls.RadRibbonComboBoxItem;
            double _value = -1;

            if (item != null && item.Tag != null && double.TryParse(item.Tag.ToString(), out _value))
            {
                (ctlReportPreview.Model as DevExpress.Xpf.Printing.XtraReportPreviewModel).Zoom = _value;
            }
        }

        private void cmdFirstPage_Click(object sender, RoutedEventArgs e)
        {
            First();
        }
        private void cmdPreviousPage_Click(object sender, RoutedEventArgs e)
        {
            Previous();
        }

        private void cmdNextPage_Click(object sender, RoutedEventArgs e)
        {
            Next();
        }

        private void cmdLastPage_Click(object sender, RoutedEventArgs e)
        {
            Last();
        }

        private void cmdZoomReset_Click(object sender, RoutedEventArgs e)
        {
            // Selecting index 3 raises cboZoomLevel_SelectionChanged, which applies that item's
            // Tag as the zoom. Reordering the combo box items changes the default zoom.
            cboZoomLevel.SelectedIndex = 3;
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            SaveItem();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stops any background page building that is still running before the window goes
            // away.
            _report.StopPageBuilding();
            UnbindHotkeys();
        }

        private void cmdSaveData_Click(object sender, RoutedEventArgs e)
        {
            DataSet ds;

            // A DataTable is copied into a new DataSet, because a table that already belongs to
            // another DataSet cannot be added to a second one. Copying also leaves the report's
            // own table untouched. A source that is neither a DataTable nor a DataSet yields null
            // here.
            if (_report.DataSource is DataTable)
            {
                ds = new DataSet();
                ds.Tables.Add((_report.DataSource as DataTable).Copy());
            }
            else
            {
                ds = _report.DataSource as DataSet;
            }

            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.AddExtension = true;
            saveFile.CheckFileExists = false;
            saveFile.CheckPathExists = true;
            saveFile.CreatePrompt = false;
            saveFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFile.OverwritePrompt = true;
            saveFile.RestoreDirectory = false;
            saveFile.ValidateNames = true;
            saveFile.Title = "Save File";
            saveFile.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            saveFile.DefaultExt = "csv";

            bool? result = saveFile.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // The dialog has already asked the user to confirm overwriting. The old file is
                // deleted first, and if deletion fails the message is shown and nothing is
                // written.
                if (File.Exists(saveFile.FileName))
                {
                    try
                    {
                        File.Delete(saveFile.FileName);
                    }
                    catch (Exception ex)
                    {
                        MsgBox.MsgBox.Show(this, "Error deleting file: " + ex.Message);
                        return;
                    }
                }

                File.WriteAllText(saveFile.FileName, DataSetPlaner.FlattenToCSV(ds, true));
            }
        }
        #endregion

        #region HOTKEY HANDLING
        /// <summary>
        /// Runs the command of any window input binding, or of any routed command in the window's
        /// command bindings, whose key gesture exactly matches the pressed key and modifiers. For
        /// example, Ctrl+S matches a gesture of S with Control, but Ctrl+Shift+S does not. Matching
        /// continues after a hit, so every matching binding in both loops executes. Setting Handled
        /// stops the key from routing further.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Check if typed key matches a key with Modifiers defined
            foreach (InputBinding binding in this.InputBindings)
            {
                KeyGesture kb = binding.Gesture as KeyGesture;
                if (kb is KeyGesture)
                {
                    if (kb.Key == e.Key && kb.Modifiers == Keyboard.Modifiers)
                    {
                        if (binding.Command != null)
                        {
                            binding.Command.Execute(0); //Won't let me pass 'e.Key' and 'Keyboard.Modifiers' around
                            e.Handled = true;
                        }
                    }
                }
            }

            // Check if typed key matches a key with Modifiers defined
            foreach (CommandBinding binding in this.CommandBindings)
            {
                RoutedCommand cmd = binding.Command as RoutedCommand;
                if (cmd is RoutedCommand)
                {
                    foreach (InputGesture g in cmd.InputGestures)
                    {
                        KeyGesture kb2 = g as KeyGesture;
                        if (kb2 is KeyGesture)
                        {
                            if (kb2.Key == e.Key && kb2.Modifiers == Keyboard.Modifiers)
                            {
                                // The window is passed as the target so the routed command reaches
                                // the window's own command bindings.
                                cmd.Execute(0, this);
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds the handlers assigned in BindHotkeys and tracks what BindCommands attached, so
        /// UnbindHotkeys can remove it.
        /// </summary>
        public HotkeyCommands HotKeys
        {
            get { return _hotkey; }
        }

        /// <summary>
        /// Every handler must be assigned before BindCommands runs so that each hotkey is attached
        /// with its handler. Window_Loaded calls this with the window itself as the parent.
        /// </summary>
        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.HelpHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyHelp_Execute);
            HotKeys.SaveHotkeyCommand = new ExecutedRoutedEventHandler(HotkeySave_Execute);
            HotKeys.PrintHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyPrint_Execute);
            HotKeys.NextHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyNext_Execute);
            HotKeys.PreviousHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyPrevious_Execute);
            HotKeys.LastHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyLast_Execute);
            HotKeys.FirstHotkeyCommand = new ExecutedRoutedEventHandler(HotkeyFirst_Execute);
            HotKeys.BindCommands(parent);
        }

        /// <summary>
        /// Called from Window_Closing to detach what BindHotkeys attached.
        /// </summary>
        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }

        private void HotkeyHelp_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            HotkeyHelpWindow.ShowHelp();
        }

        private void HotkeySave_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SaveItem();
        }

        private void HotkeyPrint_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            PrintItem();
        }

        private void HotkeyNext_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            Next();
        }

        private void HotkeyPrevious_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            Previous();
        }

        private void HotkeyLast_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            Last();
        }

        private void HotkeyFirst_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            First();
        }

        private void SaveItem()
        {
            // Only PDF is offered here. The CSV export of the raw data lives in cmdSaveData_Click.
            // If the user cancels, nothing is exported.
            SaveFileDialog sf = new SaveFileDialog();
            sf.CheckFileExists = false;
            sf.CheckPathExists = true;
            sf.AddExtension = true;
            sf.DefaultExt = "pdf";
            sf.Filter = "PDF Files (*.pdf)|*.pdf";

            bool? result = sf.ShowDialog(this);

            if (!result.HasValue || !result.Value)
                return;

            _report.ExportToPdf(sf.FileName);
        }

        private void PrintItem()
        {
            // The print tool works on the report's existing printing system. It is disposed as
            // soon as the print dialog closes.
            using (var printTool = new DevExpress.XtraPrinting.PrintTool(_report.PrintingSystem))
            {
                printTool.PrintDialog();
            }
        }

        private void Next()
        {
            // Advances only while the current page is below the page count. For example, page 3 of
            // 5 becomes 4, and on page 5 of 5 nothing happens.
            if (ctlReportPreview.Model.PageCount > ctlReportPreview.Model.CurrentPageNumber)
            {
                (ctlReportPreview.Model as DevExpress.Xpf.Printing.XtraReportPreviewModel).CurrentPageNumber += 1;
            }
        }

        private void Previous()
        {
            // Stops at page 1, so Previous on the first page does nothing.
            if (ctlReportPreview.Model.CurrentPageNumber > 1)
            {
                (ctlReportPreview.Model as DevExpress.Xpf.Printing.XtraReportPreviewModel).CurrentPageNumber -= 1;
            }
        }

        private void Last()
        {
            // Jumps straight to the final page, and leaves the view alone when it is already
            // there.
            if (ctlReportPreview.Model.PageCount > ctlReportPreview.Model.CurrentPageNumber)
                ctlReportPreview.Model.CurrentPageNumber = ctlReportPreview.Model.PageCount;
        }

        private void First()
        {
            // Sets page 1 without checking the current page, so repeating it has no further
            // effect.
            ctlReportPreview.Model.CurrentPageNumber = 1;
        }
    }
}
