using System;
using System.Collections.Generic;
using System.Windows;
using BRIVOVEX.Core.Viewer.WizardViewer;
using System.Windows.Controls;
using BRIVOVEX.Core.Utility;
using System.Collections.ObjectModel;
using BRIVOVEX.Core.Utility.MsgBox;


namespace BRIVOVEX.Core.FFImport.WizardControls
{

	/// <summary>
	/// Interaction logic for MapGrid.xaml
	/// </summary>
	public partial class MapGrid : WizControl
    {
 
        private Settings _Settings;
        /// <summary>
        /// This is a working copy of the import definition. The grid edits this copy, and Settings
        /// sees the edits only when Next is pressed.
        /// </summary>
        private dsdFFImport _dsFFImport = new dsdFFImport();
        
        public MapGrid()
        {
            this.InitializeComponent();
        }

        public Settings Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }

        public void SetFFImport(FFImport FFImp)
        {
            // Clearing first keeps a reload from adding the same definition rows a second time.
            _dsFFImport.Clear();

            //the following merge will copy the schema and data
            _dsFFImport.Merge(_Settings.FFImport.ImportDataDefinition);

            //So that we can show all of our stored column mappings, when loading existing definitions,
            //we must take a look at the SourceTable, which lists all available source columns.
            //We give the combobox list all source columns available, regardless of the schema in the database
            //so that we can make valid mappings without any problems.  It is possible that when we finally import
            //from the mapped source to target table that some columns don't exist.  
            //
            //Here we create a list (which will only have the fields contained in the source columns),
            List<string> sl = new List<string>();
            sl.Clear();
            sl.Add("");  //this is the blank entry at the top so that we can select nothing.
            if (_Settings.FFImport.SourceTable != null)
            {
                foreach (System.Data.DataColumn _dc in _Settings.FFImport.SourceTable.Columns)
                {
                    sl.Add(_dc.ColumnName);
                }
            }
            // The choices are rebuilt from the current source columns each time the control loads.
            cboComboBoxCol.ItemsSource = new ObservableCollection<string>(sl);
            
            grdMappings.ItemsSource = _dsFFImport.DataDefinition;
            grdMappings.DataContext = _dsFFImport;
                       
            ShowBack = true;
            ShowNext = true;
        }

        private void MapGrid_Load(object sender, RoutedEventArgs e)
        {
            SetFFImport(_Settings.FFImport);
        }

        public override WizControl GetNextControl()
        {
            // At least one database column must have a source column before Next can continue.
            if (_dsFFImport.DataDefinition.Select("MappedField <> ''").Length == 0)
            {
                MsgBox.Show("You must first select at least one field to map before continuing.", "Error");
                return null;
            }

            // The shared definition is replaced with the edited copy only here, so edits are not
            // copied back when going Back.
            _Settings.FFImport.ImportDataDefinition.Clear();
            _Settings.FFImport.ImportDataDefinition.Merge(_dsFFImport);

            Preview _res = new Preview();
            _res.Settings = _Settings;
            _res.Settings.SetGUI(this, _res); //lets Settings know about this WizControl Object
            return _res;
        }

        /// <summary>
        /// AcceptChanges resets change tracking on the shared definition. HasChanges in
        /// FinishImport then reports only edits made after this point.
        /// </summary>
        public override WizControl GetPrevControl()
        {
            //the FFImport object is the same for the whole wizard....the subsequest controls don't create
            //instances of FFImport, they use the one created at the start of the wizard for the client
            //that is "alive" for the duration of the wizard.

            _Settings.FFImport.ImportDataDefinition.AcceptChanges();

            //If the last step was choosing a mapping definition file, we will return to that WizControl.
            //Otherwise, we will return to the ChooseMapping WizControl- where we select the columns individually.
            if (_Settings.MapFile != "")
            {
                ChooseFieldMapDef _res = new ChooseFieldMapDef();
                _res.Settings = _Settings;
                _res.Settings.SetGUI(this, _res); //lets Settings know about this WizControl Object
                return _res;
            }
            else
            {
                ChooseMapping _res = new ChooseMapping();
                _res.Settings = _Settings;
                _res.Settings.SetGUI(this, _res); //lets Settings know about this WizControl Object
                return _res;
            }
            
           
        }

	}
}
