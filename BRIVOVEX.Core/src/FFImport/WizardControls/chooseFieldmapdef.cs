/*
 * Lets the user pick a saved column mapping file, copies its mappings onto the live import
 * definition held in the shared Settings, and lists mappings whose source column is missing from
 * the source table. Loaded re-applies the file already named in Settings.MapFile, and the file
 * button applies a newly chosen one; both go through LoadColumMappingDefinition. That method
 * counts the mappings it had to drop, and GetNextControl uses the count to send the user to
 * MapGrid to fix them, or straight to Preview when none were dropped. Settings must be assigned
 * before the control loads, since every handler reads it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BRIVOVEX.Core.Viewer.WizardViewer;
using BRIVOVEX.Core.Utility;
using System.Data;
using System.Xml;
using System.IO;

namespace BRIVOVEX.Core.FFImport.WizardControls
{
    /// <summary>
    /// Interaction logic for ChooseFieldMapDef.xaml
    /// </summary>

    public partial class ChooseFieldMapDef : WizControl
    {
        Settings _Settings;
        /// <summary>
        /// Number of mappings cleared by the last load because their source column is missing;
        /// above zero Next goes to MapGrid, zero goes to Preview.
        /// </summary>
        private int _invalidColumnCount = 0;

        public ChooseFieldMapDef()
        {
            InitializeComponent();
            tbInfo.Visibility = Visibility.Hidden;
            grdMapping.Visibility = Visibility.Hidden;
            
        }
        #region Events
        private void ChooseFieldMapDef_Loaded(object sender, RoutedEventArgs e)
        {
            this.ShowBack = true;
            // An empty MapFile means no file has been chosen yet (ChooseMapping clears it when
            // manual mapping is picked), so the page waits for the file button.
            if (_Settings.MapFile != "")
            {
                _openFile.FileName = _Settings.MapFile;
                txtMappingFile.Text = _Settings.MapFile;
                LoadColumMappingDefinition(_Settings.MapFile);
                this.ShowNext = true;
            }

        }
        
        #endregion

        #region Properties & Attributes
        /// <summary>
        /// Kept for the life of the control so a reopened dialog keeps the file name set in Loaded
        /// or by the last pick.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog _openFile = new System.Windows.Forms.OpenFileDialog();

        public Settings Settings
        {
            get
            {
                return _Settings;
            }
            set
            {
                _Settings = value;
            }
        }
        #endregion
        #region Methods
        private void cmdFile_Click(object sender, RoutedEventArgs e)
        {
            _openFile.Filter = "Field Mapping Definition|*.xmlMAP|All Files|*.*";

            if (_openFile.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;
            _Settings.MapFile = _openFile.FileName;
            this.txtMappingFile.Text = _Settings.MapFile;

            // Cleared first so a warning list from an earlier file is not left bound if this one
            // fails to load.
            grdMapping.ItemsSource = null;
            LoadColumMappingDefinition(_openFile.FileName);
        }

        private void LoadColumMappingDefinition(string Filename)
        {
            if (Filename == null) return;
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                FFImport fo = new FFImport();

                // The file is read into a separate FFImport so nothing in the live definition
                // changes until parsing succeeds; a malformed file throws XmlException here,
                // before any mapping is copied.
                fo.ImportDataDefinition.ReadXml(Filename);

                // Each file row with a mapped column is matched on TableName and FieldName, and
                // only the first match is updated; file rows with no match are skipped, and live
                // rows the file does not name keep their current mapping.
                foreach (System.Data.DataRow drMappingDefinition in fo.ImportDataDefinition.Tables[0].Rows)
                {
                    if (drMappingDefinition["MappedField"].ToString() != "")
                    {
                        foreach (System.Data.DataRow drCurrent in _Settings.FFImport.ImportDataDefinition.Tables[0].Rows)
                        {
                            if (drCurrent["TableName"].ToString() == drMappingDefinition["TableName"].ToString() && drCurrent["FieldName"].ToString() == drMappingDefinition["FieldName"].ToString())
                            {
                                drCurrent["MappedField"] = drMappingDefinition["MappedField"];
                                break;
                            }
                        }
                    }
                }
                _Settings.FFImport.ImportDataDefinition.AcceptChanges();
                _Settings.ColumnMappingDefinitionWasLoadedFromFile = true;




                System.Data.DataTable badOptions = new System.Data.DataTable();
                System.Data.DataColumn dcMessage = new System.Data.DataColumn("Message", System.Type.GetType("System.String"));

                badOptions.Columns.Add(dcMessage);

                // count files from the definition file that need to be ignored                
                _invalidColumnCount = 0;

                // This pass checks every mapped row of the live definition, not only those just
                // copied. For example, if the file maps a field to "Phone" and the source table
                // has no "Phone" column, a warning row is added, the mapping is emptied and the
                // count becomes 1.
                foreach (System.Data.DataRow drFields in _Settings.FFImport.ImportDataDefinition.DataDefinition.Rows)
                {
                    if ((string)drFields["MappedField"] != "")
                    {
                        if (DoesSourceColumnExist((string)drFields["MappedField"]) == false)
                        {
                            System.Data.DataRow newRow = badOptions.NewRow();
                            newRow[0] = string.Format("WARNING: Ignored mapping definition for source column <{0}>.", drFields["MappedField"]);
                            drFields["MappedField"] = "";
                            badOptions.Rows.Add(newRow);
                            _invalidColumnCount++;
                        }
                    }
                }

                tbInfo.Visibility = Visibility.Visible;
                // With nothing dropped, the grid is hidden and a green message confirms the match.
                if (badOptions.Rows.Count == 0)
                {
                    tbInfo.Foreground = new SolidColorBrush(Colors.Green);
                    tbInfo.Text = "ALL Columns from the \"Column Mapping Definition\" match the source table!";
                    grdMapping.Visibility = Visibility.Hidden;
                    this.ShowNext = true;
                    return;
                }

                tbInfo.Foreground = new SolidColorBrush(Colors.Black);
                tbInfo.Text = "Columns from \"Column Mapping Definition\" that do NOT exist in the Source:";
                grdMapping.Visibility = Visibility.Visible;
                grdMapping.ItemsSource = badOptions;
                // Next stays enabled with warnings, because GetNextControl routes to MapGrid where
                // the cleared fields can be mapped by hand.
                this.ShowNext = true;
            }
            catch (XmlException xmlEx)
            {
                // The loaded flag is reset and Next is disabled, so the user must choose another
                // file or go back.
                _Settings.ColumnMappingDefinitionWasLoadedFromFile = false;
                string t = "ERROR reading: " + System.IO.Path.GetFileName(txtMappingFile.Text) + "! The file is NOT the correct format.";
                tbInfo.Visibility = Visibility.Visible;
                tbInfo.Foreground = new SolidColorBrush(Colors.Crimson);
                tbInfo.Text = t;
                Utility.MsgBox.MsgBox.Show(t, "File ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                this.ShowNext = false;
            }
            finally
            {
                // Reset in finally so the wait cursor is cleared even when an exception other than
                // XmlException leaves this method.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }


        }

        private bool DoesSourceColumnExist(string ColumnName)
        {

            return _Settings.FFImport.SourceTable.Columns.Contains(ColumnName);
        }
        /// <summary>
        /// Back builds a new ChooseMapping that shares the same Settings object, so SelectedIndex
        /// and MapFile carry over to it.
        /// </summary>
        public override WizControl GetPrevControl()
        {
            ChooseMapping cm = new ChooseMapping();
            cm.Settings = _Settings;
            cm.Settings.SetGUI(this, cm);
            return cm;
        }


        public override WizControl GetNextControl()
        {
            if (_invalidColumnCount > 0)
            {
                MapGrid uc = new MapGrid();
                uc.Settings = _Settings;
                uc.Settings.SetGUI(this, uc);                
                return uc;
            }
            else
            {
                Preview ap = new Preview();
                ap.Settings = _Settings;
                ap.Settings.SetGUI(this, ap);
                return ap;
            }
        }
        #endregion
    }
}
