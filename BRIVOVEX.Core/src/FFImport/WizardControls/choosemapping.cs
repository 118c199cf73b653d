/*
 * Lets the user choose between mapping columns by hand and loading a saved mapping file. The
 * choice is stored in Settings.SelectedIndex (0 manual, 1 load), so the radio button is restored
 * when the user comes back to this page. GetNextControl opens MapGrid or ChooseFieldMapDef and
 * hands each the same Settings object.
 */
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Viewer.WizardViewer;

namespace BRIVOVEX.Core.FFImport.WizardControls
{
    /// <summary>
    /// Interaction logic for ChooseMapping.xaml
    /// </summary>
    public partial class ChooseMapping : WizControl
    {
        Settings _Settings;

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
        public ChooseMapping()
        {
            InitializeComponent();
        }




        public override WizControl GetNextControl()
        {
            if (rdoManual.IsChecked.Value)
            {
                // Going on to manual mapping clears the file state, so ChooseFieldMapDef will not
                // re-apply an old file if the user later switches to loading.
                _Settings.ColumnMappingDefinitionWasLoadedFromFile = false;
                _Settings.MapFile = "";
                MapGrid uc = new MapGrid();
                uc.Settings = _Settings;
                uc.Settings.SetGUI(this, uc);
                return uc;
            }
            else
            {
                ChooseFieldMapDef uc = new ChooseFieldMapDef();
                uc.Settings = _Settings;
                uc.Settings.SetGUI(this, uc);
                return uc;
            }

        }

        public override WizControl GetPrevControl()
        {
            FileOpen uc = new FileOpen();
            uc.Settings = _Settings;
            uc.Settings.SetGUI(this, uc);
            return uc;
        }

        private void rdoManual_Checked(object sender, RoutedEventArgs e)
        {
            _Settings.SelectedIndex = 0;
            // Mappings are wiped only when a file had been loaded, so manual mapping starts empty;
            // if no file was loaded, mappings made by hand earlier are kept.
            if (_Settings.MapFile != "")
            {
                _Settings.MapFile = "";
                foreach (dsdFFImport.DataDefinitionRow drCurrent in _Settings.FFImport.ImportDataDefinition.DataDefinition.Rows)
                {
                    drCurrent.MappedField = "";
                }
            }

        }

        private void rdoLoad_Checked(object sender, RoutedEventArgs e)
        {
            _Settings.SelectedIndex = 1;
        }

        private void ChooseMapping_Load(object sender, RoutedEventArgs e)
        {
            // Any other index leaves both buttons unchecked; rdoManual then reads false, and Next
            // goes to ChooseFieldMapDef.
            if (_Settings.SelectedIndex == 0)
            {
                rdoManual.IsChecked = true;
            }
            else if (_Settings.SelectedIndex == 1)
            {
                rdoLoad.IsChecked = true;
            }

            ShowNext = true;
            ShowBack = true;

        }
    }
}
