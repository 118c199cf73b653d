/*
 * Hosts the dictionary editor as a part. Once Loaded, it binds the cvsDictionary view to the part
 * and feeds the dictionary's DictionaryTable rows to cvsDictionaryTable, from which the grids show
 * the current table's fields, roles and relations. The manager must be assigned through Manager
 * before Loaded fires, because loading reads its data and its ReadOnly flag. A CancelTracker
 * started at load serves CancelPart, and ClosePart releases the tracker along with the manager, so
 * CancelPart has to come before ClosePart. The buttons either change rows in the manager's dataset
 * directly or hand rows to the manager to open in their own part.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.DataDictionary.Admin
{
    /// <summary>
    /// The dictionary editor's main part: the dictionary's tables and, for the table selected, its
    /// fields, roles and relations. Rows open in the cc* parts through the manager; Save saves the
    /// whole dictionary.
    /// </summary>
    public partial class ppDictionary : UserControl, IPart, ISupportHeader
    {
        private DictionaryManager _manager;
        private CancelTracker _cancelTracker;
        private string _title = "Dictionary";
        /// <summary>
        /// Guards UserControl_Loaded so that the binding and the tracker are set up only once per
        /// instance.
        /// </summary>
        private bool _isLoaded = false;

        public ppDictionary()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again when the control re-enters the visual tree.
            if (_isLoaded)
                return;
            _isLoaded = true;

            DataSetHelper.SetPartView(this, this.FindResource("cvsDictionary"));
            // Throws a NullReferenceException if Manager was not set before the control loaded.
            DataSetHelper.SetDataSource(this.FindResource("cvsDictionaryTable"), _manager.Data.DictionaryTable);

            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            // When the manager is read-only, the grpFile controls are disabled.
            grpFile.IsEnabled = !_manager.ReadOnly;
        }

        public dsdDictionary.DictionaryRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDictionary.DictionaryRow>(this.FindResource("cvsDictionary"));
        }

        public dsdDictionary.DictionaryTableRow GetCurrentTable()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDictionary.DictionaryTableRow>(this.FindResource("cvsDictionaryTable"));
        }

        #region IPart Implementation

        public event EventHandler PartTitleChanged;

        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                // Raised on every assignment, even when the new title equals the old one.
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get { return _manager; }
            // The cast throws InvalidCastException for any manager that is not a
            // DictionaryManager; null passes and leaves the part without a manager.
            set { _manager = (DictionaryManager)value; }
        }

        public bool IsNewRow { get; set; }

        /// <summary>
        /// Needs the tracker from UserControl_Loaded; before load or after ClosePart the field is
        /// null, and this call throws a NullReferenceException.
        /// </summary>
        public void CancelPart()
        {
            _cancelTracker.Rollback();
        }

        /// <summary>
        /// Returns true unconditionally. A second call finds the tracker already null and only
        /// clears the manager again.
        /// </summary>
        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        #endregion

        #region ISupportHeader Implementation

        /// <summary>
        /// A WPF element can have only one parent, so the ribbon must be taken out of grd before
        /// another container can hold it. After this call it no longer shows in the part's own
        /// layout.
        /// </summary>
        public FrameworkElement GetHeaderContent()
        {
            // The ribbon leaves the grid so that the viewer can place it in its header.
            grd.Children.Remove(ribbonView);
            return ribbonView;
        }

        #endregion

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            // Runs first, so that whatever the helper pushes from the current text box is in the
            // data before the manager saves it.
            CurrentTextBoxHelper.UpdateCurrentTextBoxSource();
            _manager.Save(false);
        }

        /// <summary>
        /// Shows the grid's selected row in its part; nothing happens without a selection.
        /// </summary>
        private void EditSelectedRow(RadGridView grid)
        {
            DataRowView drv = grid.SelectedItem as DataRowView;
            if (drv == null)
                return;
            // Passes false for an existing row, where the add handlers pass true for rows they
            // have just created.
            _manager.ShowPartByDataRow(drv.Row, false);
        }

        private void DeleteSelectedRow(RadGridView grid)
        {
            DataRowView drv = grid.SelectedItem as DataRowView;
            if (drv == null)
                return;
            // DataRowView.Delete removes a row that was only added since the last AcceptChanges
            // and otherwise marks it Deleted; no confirmation is asked. The dataset's relations
            // cascade deletes by default, so deleting a relation also deletes its
            // DictionaryTableRelationField rows.
            drv.Delete();
        }

        private void btnEditDictionaryTableField_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedRow(lstDictionaryTableField);
        }

        private void btnAddDictionaryTableRole_Click(object sender, RoutedEventArgs e)
        {
            if (GetCurrentTable() == null)
                return;
            // The role row enters the dataset before its part opens, with an empty RoleName and
            // all four permissions false.
            dsdDictionary.DictionaryTableRoleRow row = _manager.Data.DictionaryTableRole.AddDictionaryTableRoleRow(GetCurrentTable(), "", false, false, false, false);
            _manager.ShowPartByDataRow(row, true);
        }

        private void btnEditDictionaryTableRole_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedRow(lstDictionaryTableRole);
        }

        private void btnDeleteDictionaryTableRole_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedRow(lstDictionaryTableRole);
        }

        /// <summary>
        /// A new relation starts from the selected table to itself; its part picks the child table.
        /// </summary>
        private void btnAddDictionaryTableRelation_Click(object sender, RoutedEventArgs e)
        {
            if (GetCurrentTable() == null)
                return;
            // For a current table with ID 7, both ParentDictionaryTableID and
            // ChildDictionaryTableID become 7, and RelationName starts empty.
            dsdDictionary.DictionaryTableRelationRow row = _manager.Data.DictionaryTableRelation.AddDictionaryTableRelationRow(GetCurrentTable(), GetCurrentTable(), "");
            _manager.ShowPartByDataRow(row, true);
        }

        private void btnEditDictionaryTableRelation_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedRow(lstDictionaryTableRelation);
        }

        private void btnDeleteDictionaryTableRelation_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedRow(lstDictionaryTableRelation);
        }
    }
}
