/*
 * WPF dialog for searching party records and picking one from a picker grid. The constructor
 * stores role flags that the Loaded handler copies into the role checkboxes, then runs the first
 * search. RefreshGrid builds the picker query from the search text, the checked roles, the profile
 * ID and a non-deleted filter, and reloads the list. The caller reads SelectedRows after the
 * dialog closes with DialogResult true. Show All clears the criteria and searches again, while New
 * and Edit open parties in a PartyManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.AdhocReport.Picker;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Party
{
    /// <summary>
    /// Interaction logic for PartyPicker_Old.xaml
    /// </summary>
    public partial class PartyPicker_Old : Window
    {
        /// <summary>
        /// Stays -1 unless ProfileID is set, and the query then filters on ProfileID=-1.
        /// </summary>
        private long _profileID = -1;

        /// <summary>
        /// Write-only; it must be set before the window loads, because the first RefreshGrid runs
        /// in the Loaded handler.
        /// </summary>
        public long ProfileID
        {
            set { _profileID = value; }
        }

        /// <summary>
        /// These flags are read only once, when the window loads; changing them afterwards does not
        /// change the checkboxes.
        /// </summary>
        public bool _isShipper;
        public bool _isConsignee; 
        public bool _isCarrier; 
        public bool _isBuyer;
        public bool _isImporter; 
        public bool _isNotify; 
        public bool _isManufacturer; 
        public bool _isProducer; 
        public bool _isOwner; 
        public bool _isBillTo; 
        public bool _isDelivery; 
        public bool _isContact;

        public DataTable ReturnTable { get; set; }
                
        /// <summary>
        /// Every role defaults to false, and the checkboxes are not touched here because the Loaded
        /// handler sets them.
        /// </summary>
        public PartyPicker_Old(bool IsShipper = false, bool IsConsignee = false, bool IsCarrier = false, bool IsBuyer = false, bool IsImporter = false, bool IsNotify = false, bool IsManufacturer = false, bool IsProducer = false, bool IsOwner = false, bool IsBillTo = false, bool IsDelivery = false, bool IsContact = false)
        {
            _isShipper = IsShipper;
            _isConsignee = IsConsignee;
            _isCarrier = IsCarrier;
            _isBuyer = IsBuyer;
            _isImporter = IsImporter;
            _isNotify = IsNotify;
            _isManufacturer = IsManufacturer;
            _isProducer = IsProducer;
            _isOwner = IsOwner;
            _isBillTo = IsBillTo;
            _isDelivery = IsDelivery;
            _isContact = IsContact;

            InitializeComponent();

            Loaded += new RoutedEventHandler(PartyPicker_Loaded);

            // When a viewer is found, the dialog is owned by its main window and kept off the
            // taskbar; otherwise it centers on the screen.
            ViewerBase vb = UIHelper.TryFindViewer(this);
            if (vb != null)
            {
                Owner = vb.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ShowInTaskbar = false;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// Write-only; the text is used by the next RefreshGrid, including the first one at load if
        /// set before the window is shown.
        /// </summary>
        public string TxtCustomerSearch
        {
            set { txtCustomerSearch.Text = value; }
        }

        /// <summary>
        /// Making Search the default button lets Enter run a search.
        /// </summary>
        public bool CmdSearchIsDefault
        {
            set { cmdSearch.IsDefault = value; }
        }

        /// <summary>
        /// Each read builds a new list from the picker's current selection; the picker is set to
        /// single-select when the window loads.
        /// </summary>
        public List<DataRow> SelectedRows
        {
          get
          {
            List<DataRow> rows = new List<DataRow>();
            rows.AddRange(picker.GetSelectedRows());

            return rows;
          }
        }

        /// <summary>
        /// Shows a wait cursor during the query; the finally block restores it even when the
        /// refresh throws.
        /// </summary>
        private void RefreshGrid()
        {
          try
          {
            Mouse.OverrideCursor = Cursors.Wait;

            picker.PickerSearchString = txtCustomerSearch.Text;

            // Names twelve columns under parameter keys @C1 to @C12 before any role filters are
            // added.
            picker.PickerQueryColumns.Add("@C1", "Name");
            picker.PickerQueryColumns.Add("@C2", "Address1");
            picker.PickerQueryColumns.Add("@C3", "Address2");
            picker.PickerQueryColumns.Add("@C4", "Address3");
            picker.PickerQueryColumns.Add("@C5", "City");
            picker.PickerQueryColumns.Add("@C6", "State");
            picker.PickerQueryColumns.Add("@C7", "Zipcode");
            picker.PickerQueryColumns.Add("@C8", "Country");
            picker.PickerQueryColumns.Add("@C9", "Phone");
            picker.PickerQueryColumns.Add("@C10", "Fax");
            picker.PickerQueryColumns.Add("@C11", "Mobile");
            picker.PickerQueryColumns.Add("@C12", "Email");

            // Role filters use keys @C15 to @C26 and are added only for checked boxes; an
            // unchecked box adds no entry.
            if (chkIsShipper.IsChecked == true)
              picker.PickerQueryColumns.Add("@C15", "IsShipper=True");
            if (chkIsConsignee.IsChecked == true)
              picker.PickerQueryColumns.Add("@C16", "IsConsignee=True");
            if (chkIsCarrier.IsChecked == true)
              picker.PickerQueryColumns.Add("@C17", "IsCarrier=True");
            if (chkIsBuyer.IsChecked == true)
              picker.PickerQueryColumns.Add("@C18", "IsBuyer=True");
            if (chkIsImporter.IsChecked == true)
              picker.PickerQueryColumns.Add("@C19", "IsImporter=True");
            if (chkIsNotify.IsChecked == true)
              picker.PickerQueryColumns.Add("@C20", "IsNotify=True");
            if (chkIsManufacturer.IsChecked == true)
              picker.PickerQueryColumns.Add("@C21", "IsManufacturer=True");
            if (chkIsProducer.IsChecked == true)
              picker.PickerQueryColumns.Add("@C22", "IsProducer=True");
            if (chkIsOwner.IsChecked == true)
              picker.PickerQueryColumns.Add("@C23", "IsOwner=True");
            if (chkIsBillTo.IsChecked == true)
              picker.PickerQueryColumns.Add("@C24", "IsBillTo=True");
            if (chkIsDeliver.IsChecked == true)
              picker.PickerQueryColumns.Add("@C25", "IsDelivery=True");
            if (chkIsGeneralContact.IsChecked == true)
              picker.PickerQueryColumns.Add("@C26", "IsContact=True");
            // The profile and IsDeleted=0 entries are always added, whatever the search text and
            // checkboxes.
            picker.PickerQueryColumns.Add("@C27", string.Format("ProfileID={0}", _profileID));
            picker.PickerQueryColumns.Add("@C28", "IsDeleted=0");

            // The table is set after the columns, just before RefreshPicklist runs the query.
            picker.PickerQueryTable = "DG35Party_Party";
            picker.RefreshPicklist();
          }
          finally
          {
            Mouse.OverrideCursor = null;
          }        
        }

        #region Events

        /// <summary>
        /// Checkboxes are set before RefreshGrid, so the first query uses the constructor's roles;
        /// the handler then unsubscribes itself, so a later Loaded event would not reset the user's
        /// choices.
        /// </summary>
        void PartyPicker_Loaded(object sender, RoutedEventArgs e)
        {
            chkIsBillTo.IsChecked = _isBillTo;
            chkIsBuyer.IsChecked = _isBuyer;
            chkIsCarrier.IsChecked = _isCarrier;
            chkIsConsignee.IsChecked = _isConsignee;
            chkIsDeliver.IsChecked = _isDelivery;
            chkIsGeneralContact.IsChecked = _isContact;
            chkIsImporter.IsChecked = _isImporter;
            chkIsManufacturer.IsChecked = _isManufacturer;
            chkIsNotify.IsChecked = _isNotify;
            chkIsOwner.IsChecked = _isOwner;
            chkIsProducer.IsChecked = _isProducer;
            chkIsShipper.IsChecked = _isShipper;

            picker.AllowMultiSelect = false;
            picker.ShowRecordCountWarning = true;

            Loaded -= new RoutedEventHandler(PartyPicker_Loaded);

            RefreshGrid();
        }

        public void cmdSearch_Click(object sender, RoutedEventArgs e)
        {
            RefreshGrid();
        }

        /// <summary>
        /// A double-click accepts the dialog without the empty-selection check that OK performs.
        /// </summary>
        private void picker_PickerDoubleClick(object sender, EventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
          // The grid is not refreshed after the manager is started.
          var manager = new PartyManager();
          manager.Create();
        }

        private void cmdEdit_Click(object sender, RoutedEventArgs e)
        {
          // Opens each selected row by its DG35Party_Party_PartyID; the cast requires that column
          // to hold a long.
          foreach (var row in SelectedRows)
          {
            var manager = new PartyManager();            
            manager.Open(false, (long)row["DG35Party_Party_PartyID"]);          
          }
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
          // With nothing selected, the dialog stays open and shows a prompt instead.
          if (picker.GetSelectedRows().Count() > 0)
          {
            DialogResult = true;
            Close();
          }
          else
          {
              MsgBox.Show(this, "No Party record selected.", "Select a Party", MessageBoxButton.OK, MessageBoxImage.Asterisk);
          }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false tells the caller to ignore SelectedRows.
            DialogResult = false;
            Close();
        }

        //show all
        private void cmdShowAll_Click(object sender, RoutedEventArgs e)
        {
          //reset the criteria boxes and then refresh
          txtCustomerSearch.Text = "";

          // With every role box cleared, RefreshGrid adds only the column, profile and IsDeleted
          // entries.
          chkIsBillTo.IsChecked = false;
          chkIsBuyer.IsChecked = false;
          chkIsCarrier.IsChecked = false;
          chkIsConsignee.IsChecked = false;
          chkIsDeliver.IsChecked = false;
          chkIsGeneralContact.IsChecked = false;
          chkIsImporter.IsChecked = false;
          chkIsManufacturer.IsChecked = false;
          chkIsNotify.IsChecked = false;
          chkIsOwner.IsChecked = false;
          chkIsProducer.IsChecked = false;
          chkIsShipper.IsChecked = false;

          RefreshGrid();
        }

        #endregion

        
    }
}
