/*
 * Runs the review step before the import. It shows the error and warning counts from the preview,
 * and when errors exist, Next stays hidden until the user ticks a confirmation box. It can also
 * save the column mapping definition to an .xmlMAP file through DataSet.WriteXml. GetNextControl
 * offers that save, asks for a final confirmation and checks the confirmation box again, then
 * hands the same Settings to FinalScreen.
 */
using System;
using System.Windows;
using BRIVOVEX.Core.Viewer.WizardViewer;
using BRIVOVEX.Core.Utility;
using System.Windows.Controls;
using BRIVOVEX.Core.Utility.MsgBox;
using System.Windows.Forms;

namespace BRIVOVEX.Core.FFImport.WizardControls
{
    /// <summary>
    /// Interaction logic for FinishImport.xaml
    /// </summary>
    public partial class FinishImport : WizControl
    {
        private Settings _settings;

        public Settings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        /// <summary>
        /// Set up once in the constructor and reused for every save, both from the button and from
        /// GetNextControl.
        /// </summary>
        private SaveFileDialog _saveFileDialog = new SaveFileDialog();

        public FinishImport()
        {
            InitializeComponent();

            _saveFileDialog.DefaultExt = "xmlMAP";
            _saveFileDialog.Filter = "Field Mapping Defintion|*.xmlMAP|All Files|*.*";
            _saveFileDialog.Title = "Save Field Mapping Definition File";
        }

        private void FinishImport_Loaded(object sender, RoutedEventArgs e)
        {
            // Errors here are the ones recorded on the preview step, and FinalScreen later resets
            // them for the real run.
            if (_settings.FFImport.Errors.Rows.Count > 0)
            {
                txbErrs.Text = "There are " + _settings.FFImport.TotalErrors + " Errors and " + _settings.FFImport.TotalWarnings + " Warnings. You must check the box below in order to continue.";
                chkConfirmImport.IsEnabled = true;
                chkConfirmImport.Visibility = System.Windows.Visibility.Visible;
                grdErrors.ItemsSource = _settings.FFImport.Errors;
                grdErrors.IsEnabled = true;
                grdErrors.Visibility = Visibility.Visible;
                // Next stays hidden until the checkbox handlers turn it back on.
                ShowNext = false;
            }
            else
            {
                txbErrs.Text = "There are no Errors or Warnings. Click Next to continue.";
                chkConfirmImport.Visibility = System.Windows.Visibility.Collapsed;
                grdErrors.Visibility = Visibility.Collapsed;
                ShowNext = true;
            }

            ShowBack = true;
        }

        private void cmdSaveMapDef_Click(object sender, RoutedEventArgs e)
        {
            SaveColumnMappingDefinition();
        }

        private void SaveColumnMappingDefinition()
        {
            // The suggested name is built from the target table name, for example
            // Orders_ExcelImport.xmlMAP, because DefaultExt adds the extension.
            _saveFileDialog.FileName = _settings.TableName + "_ExcelImport";

            if (_saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // Writes the whole mapping DataSet, and a later import can load that file to skip
            // manual column mapping.
            _settings.FFImport.ImportDataDefinition.WriteXml(_saveFileDialog.FileName);
        }

        public override WizControl GetPrevControl()
        {
            Preview _res = new Preview();
            _res.Settings = _settings;
            _res.Settings.SetGUI(this, _res); //lets Settings know about this WizControl Object
            return _res;
        }

        public override WizControl GetNextControl()
        {
            // Saving is offered for a mapping built by hand, or for one loaded from a file and
            // since changed; an unchanged loaded file is not offered again.
            if ((!_settings.ColumnMappingDefinitionWasLoadedFromFile) || (_settings.ColumnMappingDefinitionWasLoadedFromFile && _settings.FFImport.ImportDataDefinition.HasChanges()))
            {
                if (MsgBox.Show("Would you like to save your Column Mapping Definition file?" + "\r\n\r\n" + "Saving the \"Column Mapping Definition\" will allow you to automatically" + "\r\n" + "import the same Excel spreadsheet, in the future, without having to" + "\r\n" + "manually select which columns (in your spreadsheet) get mapped to the" + "\r\n" + "database columns.", "Save Column Mapping Definition File?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    SaveColumnMappingDefinition();
                }
            }

            if (MsgBox.Show("Are you sure you want to import this data?", "Confirm Import", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return null;

            if (_settings.FFImport.Errors.Rows.Count > 0)
            {
                // Checked again because Next can also be reached without the checkbox handlers
                // running.
                if (!chkConfirmImport.IsChecked.Value)
                {
                    MsgBox.Show("You MUST first check the box which declares that you have reviewed the Errors and Warnings.", "Warnings and/or Errors Exist", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return null;
                }
            }

            FinalScreen _res = new FinalScreen();
            _res.Settings = _settings;
            _res.Settings.SetGUI(this, _res); //lets Settings know about this WizControl Object
            return _res;
        }

        private void chkConfirmImport_CheckedChanged()
        {
            // Keeps Next visible exactly while the box is ticked, so unticking it hides Next
            // again.
            ShowNext = chkConfirmImport.IsChecked.Value;
        }

        private void chkConfirmImport_Checked(object sender, RoutedEventArgs e)
        {
            chkConfirmImport_CheckedChanged();
        }

        private void chkConfirmImport_Unchecked(object sender, RoutedEventArgs e)
        {
            chkConfirmImport_CheckedChanged();
        }
    }
}
