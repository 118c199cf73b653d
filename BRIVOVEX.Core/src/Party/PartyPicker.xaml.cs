/*
 * Runs a modal dialog for picking one or more parties of a profile from a Telerik grid.
 * Constructor flags preset the category check boxes, which are applied on first load. RefreshGrid
 * turns the search text and the checked categories into a filter string, sends it with the session
 * token to the IParty service, and binds the first returned table to the cvsData resource. The
 * search box, the check boxes and the Show All, Check All and Uncheck All buttons each re-run
 * RefreshGrid. New and Edit open a PartyManager, then refresh and reselect the saved party by
 * PartyID; OK, Enter or a double-click with a selection closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using static BRIVOVEX.Core.Utility.RadGridViewHelper;
using BRIVOVEX.Core.Viewer;

namespace BRIVOVEX.Core.Party
{
    /// <summary>Interaction logic for PartyPicker.xaml</summary>
    public partial class PartyPicker : Window
    {
        /// <summary>
        /// Write-only. RefreshGrid reads _profileID on every run, so set it before the window loads
        /// or the first query uses -1.
        /// </summary>
        public long ProfileID
        {
            set { _profileID = value; }
        }

        public DataTable ReturnTable { get; set; }

        /// <summary>
        /// -1 marks an unset profile: the query then asks for ProfileID=-1, and cmdNew_Click leaves
        /// PartyManager.GridProfileID untouched.
        /// </summary>
        private long _profileID = -1;

        /// <summary>
        /// These thirteen flags keep the categories the caller asked for. They seed the check boxes
        /// on load and are passed to PartyManager for new parties, but they do not follow later
        /// check box changes.
        /// </summary>
        private bool _isShipper;
        private bool _isConsignee;
        private bool _isCarrier;
        private bool _isBuyer;
        private bool _isImporter;
        private bool _isNotify;
        private bool _isManufacturer;
        private bool _isProducer;
        private bool _isOwner;
        private bool _isBillTo;
        private bool _isDelivery;
        private bool _isContact;
        private bool _isFTZ;

        public PartyPicker(bool IsShipper = false, bool IsConsignee = false,
            bool IsCarrier = false, bool IsBuyer = false, bool IsImporter = false,
            bool IsNotify = false, bool IsManufacturer = false, bool IsProducer = false,
            bool IsOwner = false, bool IsBillTo = false, bool IsDelivery = false,
            bool IsContact = false, bool IsFTZ = false)
        {
            InitializeComponent();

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
            _isFTZ = IsFTZ;

            //this is to avoid illegal command when presseing ENTER key after clicking selected row
            this.picker.KeyboardCommandProvider = new DiregardEnterCustomKeyboardCommandProvider(this.picker);
            
            // refresh grid on loaded
            this.Loaded += new RoutedEventHandler(PartyPicker_Loaded);

            // set the window owner
            var viewer = UIHelper.TryFindViewer(this);
            // With a viewer found, the dialog centres over the main window and stays out of the
            // taskbar; otherwise it centres on the screen.
            if (viewer != null)
            {
                this.Owner = viewer.MainWindow;
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                this.ShowInTaskbar = false;
            }
            else this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        private void PartyPicker_Loaded(object sender, RoutedEventArgs e)
        {
            this.chkIsBillTo.IsChecked = _isBillTo;
            this.chkIsBuyer.IsChecked = _isBuyer;
            this.chkIsCarrier.IsChecked = _isCarrier;
            this.chkIsConsignee.IsChecked = _isConsignee;
            this.chkIsDeliver.IsChecked = _isDelivery;
            this.chkIsGeneralContact.IsChecked = _isContact;
            this.chkIsImporter.IsChecked = _isImporter;
            this.chkIsManufacturer.IsChecked = _isManufacturer;
            this.chkIsNotify.IsChecked = _isNotify;
            this.chkIsOwner.IsChecked = _isOwner;
            this.chkIsProducer.IsChecked = _isProducer;
            this.chkIsShipper.IsChecked = _isShipper;
            this.chkIsFTZ.IsChecked = _isFTZ;

            // Removing the handler makes this setup run only once. The new delegate equals the
            // attached one because it wraps the same method on the same instance.
            this.Loaded -= new RoutedEventHandler(PartyPicker_Loaded);

            // The first load uses the preset categories together with whatever TxtCustomerSearch
            // put in the box.
            RefreshGrid();
        }

        /// <summary>
        /// Set-only. The text is read by the next RefreshGrid, so setting it before the dialog is
        /// shown filters the first load.
        /// </summary>
        public string TxtCustomerSearch
        {
            set { this.txtCustomerSearch.Text = value; }
        }

        /// <summary>
        /// When true, pressing Enter in the window activates the search button.
        /// </summary>
        public bool CmdSearchIsDefault
        {
            set { this.cmdSearch.IsDefault = value; }
        }

        //this gets the actual items selected in the grid
        public List<DataRow> SelectedRows
        {
            // Builds a fresh list on each get, unwrapping every selected DataRowView to its
            // DataRow. Changing the list does not change the grid selection.
            get
            {
                List<DataRow> rows = new List<DataRow>();
                foreach (DataRowView rowView in this.picker.SelectedItems)
                    rows.Add(rowView.Row);
                return rows;
            }
        }

        /// <summary>
        /// Rebuilds the filter from the search box and the check boxes, then reloads the grid from
        /// the service. Trailing CR/LF is trimmed from the search text and single quotes are
        /// doubled, so a'b is sent as a''b. There is no catch, so a service failure propagates to
        /// the caller after the finally block runs.
        /// </summary>
        private void RefreshGrid()
        {
            //cache the search text (so it wont be relpaced by showall)
            string txtSearch = this.txtCustomerSearch.Text.TrimEnd('\r', '\n');
            // The finally block resets the wait cursor even if the service call throws.
            try
            {
                //set wait cursor
                Mouse.OverrideCursor = Cursors.Wait;

                // consruct query
                string query = string.Empty;

                //always include the profileid
                query += string.Format("DG35Party_Party.ProfileID={0} ", _profileID);

                // only parties that are not deleted
                query += string.Format("AND DG35Party_Party.IsDeleted=0 ");

                // text search
                if (this.txtCustomerSearch.Text != string.Empty)
                {
                    // %Txt% will check multiple columns
                    query += string.Format("AND (DG35Party_Party.Name LIKE '%{0}%' OR DG35Party_Party.Address1 LIKE '%{0}%' OR DG35Party_Party.Address2 LIKE '%{0}%' OR DG35Party_Party.Address3 LIKE '%{0}%' OR DG35Party_Party.City LIKE '%{0}%' OR DG35Party_Party.State LIKE '%{0}%' OR DG35Party_Party.ZipCode LIKE '%{0}%' OR DG35Party_Party.Country LIKE '%{0}%' OR DG35Party_Party.Phone LIKE '%{0}%' OR DG35Party_Party.Fax LIKE '%{0}%' OR DG35Party_Party.Mobile LIKE '%{0}%' OR DG35Party_Party.Email LIKE '%{0}%') ", txtSearch.Replace("'", "''"));
                }

                // build the category sql
                List<string> filters = new List<string>();
                // Each checked category adds a term. With Shipper and Carrier checked, the tail
                // becomes "AND (IsShipper=1  OR IsCarrier=1 )", which keeps parties in either
                // category.
                if (this.chkIsShipper.IsChecked == true) filters.Add("IsShipper=1 ");
                if (this.chkIsConsignee.IsChecked == true) filters.Add("IsConsignee=1 ");
                if (this.chkIsCarrier.IsChecked == true) filters.Add("IsCarrier=1 ");
                if (this.chkIsBuyer.IsChecked == true) filters.Add("IsBuyer=1 ");
                if (this.chkIsImporter.IsChecked == true) filters.Add("IsImporter=1 ");
                if (this.chkIsNotify.IsChecked == true) filters.Add("IsNotify=1 ");
                if (this.chkIsManufacturer.IsChecked == true) filters.Add("IsManufacturer=1 ");
                if (this.chkIsProducer.IsChecked == true) filters.Add("IsProducer=1 ");
                if (this.chkIsOwner.IsChecked == true) filters.Add("IsOwner=1 ");
                if (this.chkIsBillTo.IsChecked == true) filters.Add("IsBillTo=1 ");
                if (this.chkIsDeliver.IsChecked == true) filters.Add("IsDelivery=1 ");
                if (this.chkIsGeneralContact.IsChecked == true) filters.Add("IsContact=1 ");
                if (this.chkIsFTZ.IsChecked == true) filters.Add("IsFTZ=1 ");

                // The parentheses keep the ORed categories from escaping the ProfileID and
                // IsDeleted conditions that are joined with AND. With no boxes checked, no
                // category clause is added at all.
                if (filters.Count > 0) query += "AND (";
                for (int i = 0; i < filters.Count; i++)
                {
                    if (i == 0) query += filters[i];
                    else
                    {
                        query += " OR " + filters[i];
                    }
                }
                if (filters.Count > 0) query += ")";

                //call the datasvr
                IParty svr = WCF.Create<IParty>();
                // Only the first table of the returned DataSet is used.
                DataTable dt = svr.LoadPartyPickerData(Cache.SessionToken, query).Tables[0];

                //attach
                if (dt.Rows.Count == 0)
                    DataSetHelper.SetDataSource(this.FindResource("cvsData"), null);
                else
                    DataSetHelper.SetDataSource(this.FindResource("cvsData"), dt);
            }
            finally
            {
                //reset
                Mouse.OverrideCursor = null;

                //restore search string changed by a "show all"
                if (this.txtCustomerSearch.Text != txtSearch)
                {
                    // When the box text differed from the trimmed copy, for example "abc" followed
                    // by a line break, the box is reset to the trimmed text and selected for
                    // retyping.
                    this.txtCustomerSearch.Text = txtSearch;
                    this.txtCustomerSearch.SelectAll();
                }
            }
        }

        /// <summary>
        /// Returns a snapshot array of the grid's items, so callers can loop over it even if the
        /// grid is reloaded meanwhile.
        /// </summary>
        public System.Data.DataRowView[] GetItems()
        {
            List<DataRowView> rowViews = new List<DataRowView>();
            foreach (DataRowView dv in this.picker.Items)
                rowViews.Add(dv);
            return rowViews.ToArray();
        }

        //this adds the item to the selected items
        public void AddSelectedItem(DataRowView RowView)
        {
            // In Multiple mode the row joins the existing selection; otherwise it replaces the
            // single selection.
            if (this.picker.SelectionMode == SelectionMode.Multiple)
            {
                this.picker.SelectedItems.Add(RowView);
            }
            else
            {
                this.picker.SelectedItem = RowView;
            }
            this.picker.CurrentItem = RowView;

            //scroll to the selected row
            this.picker.ScrollIntoViewAsync(this.picker.CurrentItem, (Action<FrameworkElement>)delegate(FrameworkElement r)
            {
                GridViewRow row = r as GridViewRow;
                if (row != null)
                {
                    row.IsCurrent = true;
                    row.Focus();
                }

                // Puts the current cell on the first column, which assumes the grid has at least
                // one column.
                this.picker.CurrentCellInfo = new GridViewCellInfo(this.picker.CurrentItem, this.picker.Columns[0]);

                //raise the custom event
                this.OnPickerAsyncScrollFinished(this.picker, null);
            });
        }

        /// <summary>
        /// Raised once the scroll in AddSelectedItem completes, with the picker as sender and null
        /// event args, so handlers must not use e.
        /// </summary>
        public event EventHandler<EventArgs> PickerAsyncScrollFinished;
        private void OnPickerAsyncScrollFinished(object sender, EventArgs e)
        {
            if (this.PickerAsyncScrollFinished != null) { this.PickerAsyncScrollFinished(sender, e); }
        }

        public void cmdSearch_Click(object sender, RoutedEventArgs e)
        {
            RefreshGrid();
        }

        //double click dismisses the dialog
        private void picker_PickerDoubleClick(object sender, EventArgs e)
        {
            // A double-click with nothing selected leaves the dialog open.
            if (((RadGridView)sender).SelectedItems.Count > 0)
            {
                DialogResult = true;
                Close();
            }
        }

        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            // The new party starts with the categories the caller passed in, not the ones checked
            // now.
            PartyManager pm = new PartyManager(_isShipper, _isConsignee,
            _isCarrier, _isBuyer, _isImporter,
            _isNotify, _isManufacturer, _isProducer,
            _isOwner, _isBillTo, _isDelivery,
            _isContact, _isFTZ);
            pm.Modal = true;
            // GridProfileID is passed on only when a profile was set.
            if (_profileID != -1) pm.GridProfileID = _profileID;
            pm.Create();
            
            // Check if record saved
            if (pm.PartyIsSaved == true)
            {
                // reload the grid to re-select the party
                RefreshGrid();

                //select the row selected
                foreach (DataRowView drv in GetItems())
                {
                    // The unboxing cast needs the PartyID column to hold Int64 values; any other
                    // type throws InvalidCastException. The loop stops at the first match.
                    if ((long)drv.Row["PartyID"] == pm.PartyID)
                    {
                        AddSelectedItem(drv);
                        this.picker.Focus();
                        break;
                    }
                }
            }
        }

        private void cmdEdit_Click(object sender, RoutedEventArgs e)
        {
            // SelectedRows builds a new list on each call, so this check and the foreach below
            // each enumerate the selection separately.
            if (SelectedRows.Count() > 0)
            {
                // The foreach takes its list once, so each originally selected party is opened in
                // turn even though RefreshGrid rebinds the grid after each save.
                foreach (DataRow row in SelectedRows)
                {
                   
                    // An edit starts with every category flag false and loads the existing record
                    // through Open.
                    PartyManager pm = new PartyManager(false, false, false, false, false, false, false, false, false, false, false, false, false);
                    pm.Modal = true;
                    long parytId = (long)row["PartyID"];
                    pm.Open(false, parytId);

                    if (pm.PartyIsSaved == true)
                    {
                        // reload the grid to re-select the party
                        RefreshGrid();

                        //select the row selected
                        foreach (DataRowView drv in GetItems())
                        {
                            // This repeats AddSelectedItem's selection logic but without scrolling
                            // the row into view or raising PickerAsyncScrollFinished. In Multiple
                            // mode, each saved party is added to the selection in turn.
                            if ((long)drv.Row["PartyID"] == parytId)
                            {
                                if (this.picker.SelectionMode == SelectionMode.Multiple)
                                    this.picker.SelectedItems.Add(drv);
                                else
                                    this.picker.SelectedItem = drv;

                                this.picker.CurrentItem = drv;
                                this.picker.Focus();
                                break;
                            }
                        }
                    }
                }
            }
                
            
            else
            {
                MsgBox.Show("No party record selected.", "Select a Party", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            // The caller is expected to read SelectedRows after a true DialogResult.
            if (this.picker.SelectedItems.Count > 0)
            {
                DialogResult = true;
                Close();
            }
            else MsgBox.Show(this, "No Party record selected.", "Select a Party", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog ends it with a false result.
            DialogResult = false;
            Close();
        }

        private void cmdShowAll_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text and every box leaves only the ProfileID and IsDeleted conditions,
            // so all undeleted parties of the profile load.
            this.txtCustomerSearch.Text = "";
            this.chkIsBillTo.IsChecked = false;
            this.chkIsBuyer.IsChecked = false;
            this.chkIsCarrier.IsChecked = false;
            this.chkIsConsignee.IsChecked = false;
            this.chkIsDeliver.IsChecked = false;
            this.chkIsGeneralContact.IsChecked = false;
            this.chkIsImporter.IsChecked = false;
            this.chkIsManufacturer.IsChecked = false;
            this.chkIsNotify.IsChecked = false;
            this.chkIsOwner.IsChecked = false;
            this.chkIsProducer.IsChecked = false;
            this.chkIsShipper.IsChecked = false;
            this.chkIsFTZ.IsChecked = false;

            RefreshGrid();
        }

        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            this.txtCustomerSearch.Text = "";
            // Unlike Show All, checking every box ORs all thirteen categories, so parties with no
            // category flag set are left out.
            this.chkIsBillTo.IsChecked = true;
            this.chkIsBuyer.IsChecked = true;
            this.chkIsCarrier.IsChecked = true;
            this.chkIsConsignee.IsChecked = true;
            this.chkIsDeliver.IsChecked = true;
            this.chkIsGeneralContact.IsChecked = true;
            this.chkIsImporter.IsChecked = true;
            this.chkIsManufacturer.IsChecked = true;
            this.chkIsNotify.IsChecked = true;
            this.chkIsOwner.IsChecked = true;
            this.chkIsProducer.IsChecked = true;
            this.chkIsShipper.IsChecked = true;
            this.chkIsFTZ.IsChecked = true;

            RefreshGrid();
        }

        private void btnUncheckAll_Click(object sender, RoutedEventArgs e)
        {
            this.txtCustomerSearch.Text = "";
            this.chkIsBillTo.IsChecked = false;
            this.chkIsBuyer.IsChecked = false;
            this.chkIsCarrier.IsChecked = false;
            this.chkIsConsignee.IsChecked = false;
            this.chkIsDeliver.IsChecked = false;
            this.chkIsGeneralContact.IsChecked = false;
            this.chkIsImporter.IsChecked = false;
            this.chkIsManufacturer.IsChecked = false;
            this.chkIsNotify.IsChecked = false;
            this.chkIsOwner.IsChecked = false;
            this.chkIsProducer.IsChecked = false;
            this.chkIsShipper.IsChecked = false;
            this.chkIsFTZ.IsChecked = false;

            RefreshGrid();
        }

        /// <summary>
        /// Any category check box change reloads the grid straight away.
        /// </summary>
        private void chkChanged_Checked(object sender, RoutedEventArgs e)
        {
            RefreshGrid();
        }

        private void picker_KeyUp(object sender, KeyEventArgs e)
        {
            // if this is the only character and it is a return, force the dialog return
            if ((e.Key == Key.Return || e.Key == Key.Return) &&
                this.picker.SelectedItems.Count > 0)
            {
                // Enter with a selection goes through the same path as the OK button; the null
                // args are never read there.
                cmdOk_Click(this, null);
            }
        }

        private void txtCustomerSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // a return runs the search
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // Enter in the search box runs the search without needing the search button.
                RefreshGrid();
            }
        }

        /// <summary>
        /// Reloads the grid the same way as chkChanged_Checked does.
        /// </summary>
        private void chkIsFTZ_Checked(object sender, RoutedEventArgs e)
        {
            RefreshGrid();
        }
    }
}
