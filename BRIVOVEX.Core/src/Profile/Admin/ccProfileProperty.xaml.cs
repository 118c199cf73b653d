/*
 * Edits which properties belong to a profile, working on a hierarchy table that the caller
 * supplies through SetProfilePropertyData. Rows are never removed from that table. A property is
 * hidden by setting its ProfilePropertyID to null and shown again by setting it to -1. Every
 * refresh rebinds cvsProfileProperty to the rows whose ID is not null. On the first Loaded event
 * the property reference list is fetched from the profile service to fill the selection drop-down.
 * ClosePart drops the manager, table and reference list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Profile.Defaults;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.Profile.Admin
{
    /// <summary>
    /// Interaction logic for ccProfileProperty.xaml
    /// </summary>
    public partial class ccProfileProperty : UserControl, IPart
    {
        private string _title = "Profile Properties Editor";
        private ProfileManager _manager = null;
        /// <summary>
        /// Set by SetProfilePropertyData. That method must run before either button handler,
        /// because both query this table.
        /// </summary>
        private dsdProfilePropertyHeirarchy.ProfilePropertyHierarchyDataTable _data = null;

        /// <summary>
        /// Fetched only while null, so after the first load it is reused until ClosePart clears it.
        /// </summary>
        dsdPropertyRef _ref = null;
        private bool _isLoaded = false;

        public ccProfileProperty()
        {
            InitializeComponent();
            // In the designer the Loaded handler is never attached, so no service call is made.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            Loaded += ccProfileProperty_Loaded;
        }


        public void SetProfilePropertyData(dsdProfilePropertyHeirarchy.ProfilePropertyHierarchyDataTable DataTable)
        {
            this.DataContext = DataTable;
            // A null ProfilePropertyID marks a row that has been deleted in this editor, so those
            // rows are left out of the visible list.
            DataSetHelper.SetDataSource(this.FindResource("cvsProfileProperty"), DataTable.Where(x => !x.IsProfilePropertyIDNull()));
            // The parent list holds only rows whose ParentProfilePropertyID is greater than zero.
            // Rows with zero or negative parent IDs are left out.
            DataSetHelper.SetDataSource(this.FindResource("cvsParentProfileProperty"),  DataTable.Where(x => x.ParentProfilePropertyID > 0));

            //Keep a reference for internal item assignment
            _data = DataTable;
        }

        private void ccProfileProperty_Loaded(object sender, RoutedEventArgs e)
        {
            // Both the flag and the unsubscribe below keep the fetch to a single run, even if the
            // control is unloaded and loaded again.
            if (_isLoaded) return;

            _isLoaded = true;

            Loaded -= ccProfileProperty_Loaded;

            if (_ref == null)
            {
                var svc = WCF.Create<IProfile>();
                // Calls the service with the cached session token.
                _ref = svc.GetProfilePropertyRefList(Utility.Cache.SessionToken);
            }
            DataSetHelper.SetDataSource(this.FindResource("cvsPropertyList"), _ref.Property);
        }

        #region internal Methods

        public dsdProfileProperty.ProfilePropertyRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdProfileProperty.ProfilePropertyRow>(this.FindResource("cvsProfileProperty"));
        }
        #endregion

        #region IPart

        public event EventHandler PartTitleChanged;

        public string PartTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // The event is raised only when a handler is attached.
                if (PartTitleChanged != null) PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                // The cast means only a ProfileManager can be assigned. Any other ManagerBase
                // throws InvalidCastException.
                _manager = (ProfileManager)value;
            }
        }

        public bool IsNewRow
        {
            get;
            set;
        }

        /// <summary>
        /// Only drops references and always returns true, so closing is never blocked by this part.
        /// </summary>
        public bool ClosePart()
        {
            _manager = null;
            _data = null;
            _ref = null;
            return true;
        }

        public void CancelPart()
        {
        }
        #endregion

        /// <summary>
        /// Each delete button's Tag holds a PropertyName. The first row with that name gets its ID
        /// nulled, and the view is then rebuilt from the filter.
        /// </summary>
        private void btnDeleteProperty_Click(object sender, RoutedEventArgs e)
        {
            //Remove will be achieve through setting the reference to Null as the rows cannot be removed directly due selecting the set
            dsdProfilePropertyHeirarchy.ProfilePropertyHierarchyRow rowToRemove = _data.Where(x => x.PropertyName == ((RadButton)sender).Tag.ToString()).FirstOrDefault();

            // When no row matches, nothing changes, but the view is still rebound.
            if (rowToRemove != null)
                rowToRemove.SetProfilePropertyIDNull();

            DataSetHelper.SetDataSource(this.FindResource("cvsProfileProperty"), _data.Where(x => !x.IsProfilePropertyIDNull()));
        }

        private void btnAddProperty_Click(object sender, RoutedEventArgs e)
        {
            //Checks to see if the item data exists, otherwise it creates a new row
            if (cboPropertySelect.SelectedItem != null)
            {
                // Rows are looked up by name, so adding a property that was deleted earlier reuses
                // its row instead of adding a duplicate.
                dsdProfilePropertyHeirarchy.ProfilePropertyHierarchyRow ExistingROw = _data.Where(x => x.PropertyName == cboPropertySelect.SelectedValue.ToString()).FirstOrDefault();

                // There are three cases. If no row has the name, a new row is added with -1
                // values. If a row exists but is hidden (null ID), its ID is set to -1 so the
                // filter shows it again. If a row exists and is visible, nothing changes.
                if (ExistingROw == null)
                    _data.AddProfilePropertyHierarchyRow(-1, -1, cboPropertySelect.SelectedValue.ToString(), "", "", "", "");
                else if (ExistingROw.IsProfilePropertyIDNull())
                    ExistingROw.ProfilePropertyID = -1;

                //Show what is on offer at the moment
                DataSetHelper.SetDataSource(this.FindResource("cvsProfileProperty"), _data.Where(x => !x.IsProfilePropertyIDNull()));
            }
        }


    }
}
