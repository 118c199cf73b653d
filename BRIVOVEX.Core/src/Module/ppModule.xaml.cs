/*
 * Editor part for one module row. It edits the row's activate, deactivate and tick SQL in three
 * AvalonEdit boxes with SQL highlighting and saves through its ModuleManager. Manager must be set,
 * as ManagerBase.ShowPart does, before the control loads. The first Loaded event binds the view,
 * reads the manager's payload, starts a CancelTracker on the current row and fills the editors.
 * Cancel deletes a new row or rolls back the tracked changes, and close disposes the tracker and
 * drops the manager. Saving from the button or the hotkey first pushes any pending text-box edit
 * to its source.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Viewer;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Documents.Model;

namespace BRIVOVEX.Core.Module
{
    /// <summary>
    /// Interaction logic for ppModule.xaml
    /// </summary>
    public partial class ppModule : UserControl, IPart
    {
        /// <summary>
        /// View source from the control's resources; GetCurrentRow reads the row it currently
        /// points at.
        /// </summary>
        CollectionViewSource _cvsModule;
		
		private ModuleManager _manager;
        private ModulePayload _payload;
        /// <summary>
        /// Created on first load over the current row; CancelPart rolls back through it and
        /// ClosePart disposes it.
        /// </summary>
        private CancelTracker _cancelTracker;
        

        private string _title = "Module";
        HotkeyCommands _hotkey = new HotkeyCommands();


        /// <summary>
        /// Lets the load work run only once per instance.
        /// </summary>
        bool _isLoaded = false;

        #region Constructor
        public ppModule()
        {
            InitializeComponent();

            // In the designer, setup stops here, before resources are looked up or hotkeys bound.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _hotkey.SaveHotkeyCommand = new System.Windows.Input.ExecutedRoutedEventHandler(HotkeySave_Execute);

            _cvsModule = (CollectionViewSource)FindResource("cvsModule");


            _hotkey.BindCommands(new FrameworkElement[] { this });

        }


        private void InitEditors()
        {
            // Load our custom highlighting definition
            IHighlightingDefinition customHighlighting;
            // The same embedded definition is read three times, giving each editor its own
            // highlighting object.
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("BRIVOVEX.Core.AvalonResources.sql.xshd"))
            {
                using (XmlReader reader = new XmlTextReader(s))
                {
                    customHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }

            // Apply the new highlighting definition.
            txtSessionActivateSql.SyntaxHighlighting = customHighlighting;
            // The text is filled before the TextChanged handlers are attached below, so filling it
            // does not write back to the row.
            txtSessionActivateSql.Text = GetCurrentRow().ActivateSql;

            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("BRIVOVEX.Core.AvalonResources.sql.xshd"))
            {
                using (XmlReader reader = new XmlTextReader(s))
                {
                    customHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }

            // Apply the new highlighting definition.
            txtSessionDeactivateSql.SyntaxHighlighting = customHighlighting;
            txtSessionDeactivateSql.Text = GetCurrentRow().DeactivateSql;

            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("BRIVOVEX.Core.AvalonResources.sql.xshd"))
            {
                using (XmlReader reader = new XmlTextReader(s))
                {
                    customHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }

            // Apply the new highlighting definition.
            txtSessionTickSql.SyntaxHighlighting = customHighlighting;
            txtSessionTickSql.Text = GetCurrentRow().TickSql;

            // From here on each change writes the editor's full text into the matching row column
            // straight away, inside the row that CancelTracker was started on.
            txtSessionActivateSql.TextChanged += new EventHandler(txtSessionActivateSql_TextChanged);
            txtSessionDeactivateSql.TextChanged += new EventHandler(txtSessionDeactivateSql_TextChanged);
            txtSessionTickSql.TextChanged += new EventHandler(txtSessionTickSql_TextChanged);

        }

        private void txtSessionDeactivateSql_TextChanged(object sender, EventArgs e)
        {
            GetCurrentRow().DeactivateSql = txtSessionDeactivateSql.Text;
        }

        private void txtSessionActivateSql_TextChanged(object sender, EventArgs e)
        {
            GetCurrentRow().ActivateSql = txtSessionActivateSql.Text;
        }

        private void txtSessionTickSql_TextChanged(object sender, EventArgs e)
        {
            GetCurrentRow().TickSql = txtSessionTickSql.Text;
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the control re-enters the visual tree; this guard
            // keeps the tracker and editors from being set up twice.
            if (_isLoaded)
                return;

            _isLoaded = true;

            DataSetHelper.SetPartView(this, _cvsModule);
            // _manager must already be set through Manager, or this throws.
            _payload = _manager.Payload;

            //Cancel any pending changes and construct a new tracker
            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            // Tracking starts before the editors are filled and hooked, so a rollback returns the
            // row to its state at load.
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            InitEditors();
        }

		public dsdModule.ModuleRow GetCurrentRow()
        {
            // Reads the view source on each call, so the result follows the view's current
            // position.
            return DataSetHelper.GetDataRowFromViewSource<dsdModule.ModuleRow>(_cvsModule);
        }


        #region IPart members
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

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                // The cast accepts null but throws for any manager that is not a ModuleManager.
                _manager = (ModuleManager)value;
            }
        }

        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();

            // Clearing the tracker and manager keeps a repeated ClosePart from disposing the
            // tracker twice.
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        /// <summary>
        /// IsNewRow is set from outside and decides between deleting the row and rolling it back.
        /// </summary>
        public void CancelPart()
        {
            //Remove a new row
            if (IsNewRow)
                GetCurrentRow().Delete();

            //Revert any changes in the row
            else
                _cancelTracker.Rollback();
        }
        #endregion

        private void HotkeySave_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SaveItem();
        }
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            SaveItem();
        }

        private void SaveItem()
        {
            // The focused text box's binding is pushed to its source before the save and its
            // selection restored after it, so an edit still being typed is included.
            CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);
            _manager.Save(true);
            CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
        }
    }
}
