/*
 * Runs the party dashboard: a grid of parties with a ribbon, hotkeys and a right-click menu, all
 * gated by read, write and delete role flags. Selection changes in the grid set the shared
 * selected-row count, which decides whether Open and Delete/Undelete are enabled. New, Open and
 * Import go through DispatchLauncher. Delete/undelete loads the party from the service, stops if
 * it is locked, flips its deleted flag, saves, unlocks and refreshes the grid. Import sets up a
 * flat-file import wizard that maps spreadsheet columns onto the party table.
 */
#region

using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.FFImport;
using BRIVOVEX.Core.FFImport.WizardControls;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using BRIVOVEX.Core.Validations;
using BRIVOVEX.Core.Viewer;
using BRIVOVEX.Core.Viewer.WizardViewer;
using Grid = BRIVOVEX.Core.AdhocReport.DynamicGrid.Grid;

#endregion

namespace BRIVOVEX.Core.Party
{
    /// <summary>
    /// Summary Description for Party Dashboard
    /// </summary>
    public partial class PartyDashboard : UserControl, IDashboard
    {
        #region Fields
        /// <summary>
        /// Holds the ribbon after GetHeaderContent has detached it; null until the first call.
        /// </summary>
        private FrameworkElement _header = null;
        /// <summary>
        /// Starts at zero, so the constructor leaves Open and Delete/Undelete disabled until the
        /// grid reports a selection.
        /// </summary>
        private Int32 _numSelRows = 0;
        private readonly HotkeyCommands _hotkey = new HotkeyCommands();
        /// <summary>
        /// These role checks run once per instance in the field initializers, so a role change made
        /// while the dashboard is alive is not picked up.
        /// </summary>
        private Boolean _readAccess = Roles.HasAccess("BRIVOVEX_PartyRead", "BRIVOVEX_PartyWrite");
        private Boolean _writeAccess = Roles.HasAccess("BRIVOVEX_PartyWrite");
        private Boolean _deleteAccess = Roles.HasAccess("BRIVOVEX_PartyDelete");
        #endregion

        #region Constructors

        public PartyDashboard()
        {
            InitializeComponent();

            // Set up the hotkeys for the dashboard (and disable the controls as well)
            _hotkey.HelpHotkeyCommand = HotkeyHelp_Execute;
            _hotkey.RefreshHotkeyCommand = HotkeyRefresh_Execute;
            _hotkey.NewHotkeyCommand = HotkeyNew_Execute;
            _hotkey.OpenHotkeyCommand = HotkeyOpen_Execute;
            _hotkey.DeleteHotkeyCommand = HotkeyDelete_Execute;

            // Each assignment sets both the ribbon button and the matching hotkey, so the two
            // always agree; Import has no hotkey and is set on the button only.
            cmdNew.IsEnabled = _hotkey.EnableNewHotkey = _writeAccess;
            cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = _numSelRows > 0 && _readAccess;
            cmdDeleteUndelete.IsEnabled = _hotkey.EnableDeleteHotkey = _numSelRows == 1 && _deleteAccess;
            cmdImport.IsEnabled = _writeAccess;
        }
        #endregion

        #region Properties
        public HotkeyCommands HotKeys
        {
            get { return _hotkey; }
        }
        #endregion

        #region Ribbon Event Handlers
        private void cmdNew_Click(Object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(NewItem, true);
        }

        private void cmdOpen_Click(Object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenItem, true);
        }

        private void grid_GridDoubleClick(Object sender, EventArgs e)
        {
            DispatchLauncher.Launch(OpenItem, true);
        }

        private void cmdDeleteUndelete_Click(Object sender, RoutedEventArgs e)
        {
            DeleteUndeleteItem();
        }

        private void cmdImport_Click(Object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(ImportItems, false);
        }

        /// <summary>
        /// Recomputes the selected-row count and re-enables commands from it. Open needs one or
        /// more rows; Delete/Undelete needs exactly one.
        /// </summary>
        private void grid_SelectedRowsChanged(Object sender, EventArgs e)
        {
            Grid grdSender = (Grid)sender;
            _numSelRows = grdSender.GetSelectedRowCount();

            cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = _numSelRows > 0 && _readAccess;
            cmdDeleteUndelete.IsEnabled = _hotkey.EnableDeleteHotkey = _numSelRows == 1 && _deleteAccess;
            // Stores in the Tag whether the single selected row is deleted, treating DBNull as not
            // deleted. For example, one selected row with IsDeleted true gives Tag true; with two
            // or more rows selected the Tag is left unchanged.
            if (_numSelRows == 1)
                cmdDeleteUndelete.Tag = grdSender.GetSelectedRows()[0]["DG35Party_Party_IsDeleted"] != DBNull.Value
                                            ? Convert.ToBoolean(grdSender.GetSelectedRows()[0]["DG35Party_Party_IsDeleted"])
                                            : false;
        }
        #endregion

        #region IDashboard members

        /// <summary>
        /// Moves the ribbon out of grd on the first call and caches it. Later calls return the
        /// cached element without touching grd again.
        /// </summary>
        public FrameworkElement GetHeaderContent()
        {
            if (_header == null)
            {
                _header = ribbonView;

                // Move the ribbon from the content to the header
                grd.Children.Remove(ribbonView);
            }

            return _header;
        }

        /// <summary>
        /// Calls GetHeaderContent first so the ribbon is already removed from grd. A WPF element
        /// can have only one parent, so this must happen before the header is placed elsewhere.
        /// </summary>
        public FrameworkElement GetContent()
        {
            GetHeaderContent();

            return this;
        }

        /// <summary>
        /// Constant position of this dashboard among others.
        /// </summary>
        public Int32 DisplayOrder
        {
            get { return 1; }
        }
        #endregion

        #region Hotkey Methods
        /// <summary>
        /// BindCommands attaches the hotkey commands to the given parent; UnbindHotkeys reverses
        /// this through the same HotkeyCommands instance.
        /// </summary>
        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }

        
        private void HotkeyHelp_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            HotkeyHelpWindow.ShowHelp();
        }

        private void HotkeyRefresh_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            grid.RefreshGrid();
        }

        private void HotkeyNew_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(NewItem, true);
        }

        private void HotkeyOpen_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenItem, true);
        }

        private void HotkeyDelete_Execute(Object sender, ExecutedRoutedEventArgs e)
        {
            DeleteUndeleteItem();
        }
        #endregion
        
        #region Private Methods

        /// <summary>
        /// Checks write access again because this can be reached from the ribbon, the hotkey or the
        /// launcher. The new party's manager receives the grid's ProfileID.
        /// </summary>
        private void NewItem()
        {
            if (!_writeAccess) return;

            var pMgr = new PartyManager
            {
                GridProfileID = grid.ProfileID
            };
            pMgr.Create();
        }

        /// <summary>
        /// Opens each selected row unless a PartyManager viewer already shows that ID, in which
        /// case that viewer is brought into view instead. For example, with rows for IDs 10 and 20
        /// selected and 10 already open, only 20 is opened.
        /// </summary>
        private void OpenItem()
        {
            if (!_readAccess) return;

            try
            {
                // The finally block restores the cursor on every exit, including any exception
                // from Open.
                Mouse.OverrideCursor = Cursors.Wait;

                
                foreach (DataRow r in grid.GetSelectedRows())
                {
                    // First check if this party is already open
                    bool alreadyOpen = false;
                    // Scans every registered viewer and stops at the first PartyManager whose
                    // CurrentOpenedID equals this row's party ID.
                    foreach (var v in ViewerBase.RegisteredViewers)
                        if (v.Manager is PartyManager)
                            if (((PartyManager)v.Manager).CurrentOpenedID == Convert.ToInt64(r["DG35Party_Party_PartyID"]))
                            {
                                if (v.Manager.Viewer != null)
                                    v.Manager.Viewer.BringIntoView();

                                alreadyOpen = true;
                                break;
                            }

                    if (alreadyOpen)
                        continue;
        
                    // Opens read-only when the user lacks write access or the row is marked
                    // deleted; a DBNull deleted flag counts as not deleted.
                    var blnReadOnly = !_writeAccess || (r["DG35Party_Party_IsDeleted"] != DBNull.Value && Convert.ToBoolean(r["DG35Party_Party_IsDeleted"]));
                    var pMgr = new PartyManager();
                    pMgr.Open(blnReadOnly, Convert.ToInt64(r["DG35Party_Party_PartyID"]));
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Works only with exactly one selected row and delete access. The same method toggles the
        /// flag in either direction.
        /// </summary>
        private void DeleteUndeleteItem()
        {
            if (!_deleteAccess || _numSelRows != 1) return;

            // Confirm the delete/undelete
            string strDelUndel;
            // Picks the verb from the grid row's deleted flag; it is used in the confirmation, the
            // locked message and the dialog titles.
            if (grid.GetSelectedRows()[0]["DG35Party_Party_IsDeleted"] != DBNull.Value && Convert.ToBoolean(grid.GetSelectedRows()[0]["DG35Party_Party_IsDeleted"]))
                strDelUndel = "UnDelete";
            else
                strDelUndel = "Delete";

            if (MsgBox.Show("Are you sure you want to " + strDelUndel + " this Party?", "Confirm " + strDelUndel, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    
                    var retPayload = new PARTY_PAYLOAD();
                    var prt = WCF.Create<IParty>();

                    // The guard above allows only one selected row, so this loads a single party
                    // payload.
                    foreach (DataRow r in grid.GetSelectedRows())
                    {
                        retPayload = prt.Load(Cache.SessionToken, Convert.ToInt64(r["DG35Party_Party_PartyID"]), false);
                    }

                    // Check for the "Locked" validation.  This means someone is currently editing this Party and we shouldn't delete
                    if (retPayload.ValidationList.ValidationItems.Count > 0)
                    {
                        foreach (var val in retPayload.ValidationList.ValidationItems)
                        {
                            if (val.ValidationKey == "Locked")
                            {
                                MsgBox.Show(val.ValidationText + "\r\n\r\nCannot " + strDelUndel + " this Party as it is locked.", "Cannot " + strDelUndel, MessageBoxButton.OK,
                                            MessageBoxImage.Information);
                                // Returning here still runs the finally block, so the wait cursor
                                // is restored.
                                return;
                            }
                        }
                    }

                    // Sets IsDeleted to the opposite of the grid row's current value, not of the
                    // value in the loaded payload. For example, a row shown with IsDeleted DBNull
                    // becomes deleted (true).
                    retPayload.Data.DG35Party_Party[0].IsDeleted = !(grid.GetSelectedRows()[0]["DG35Party_Party_IsDeleted"] != DBNull.Value && Convert.ToBoolean(grid.GetSelectedRows()[0]["DG35Party_Party_IsDeleted"]));
                    // The save result, not the loaded payload, supplies the LockToken passed to
                    // Unlock and the validations checked next.
                    var returnPayload = prt.Save(Cache.SessionToken, retPayload, true);
                    // Unlock this party
                    prt.Unlock(Cache.SessionToken, returnPayload.LockToken);

                    var validationHelper = new ValidationHelper();
                    var formattedValidation = validationHelper.FormatValidations(returnPayload.Data, returnPayload.ValidationList, "BRIVOVEX", "Party", "");

                    // The grid is refreshed only when validations exist and CheckValidations
                    // returns true.
                    if (returnPayload.ValidationList != null)
                        if (ValidationDialog.CheckValidations(formattedValidation))
                            grid.RefreshGrid();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Builds the wizard pipeline: import dictionary, row adder, destination dataset, shared
        /// Settings, and the file-open control hosted in a modal wizard dialog.
        /// </summary>
        private void ImportItems()
        {
            if (!_writeAccess) return;

            var ffImport = new FFImport.FFImport();
            var fileOpen = new FileOpen();
            var dYesNo = new WizardDialog();
            var setting = new Settings();

            // Setup the dictionary with what we want to import
            var ds = new dsdParty();
            // Each entry maps a party column to the label and description shown in the wizard;
            // State/Province, Country and Is FTZ also pass true as an extra argument.
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.NameColumn, "Party Name", "The Name of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.Address1Column, "Address 1", "The Address - line 1 of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.Address2Column, "Address 2", "The Address - line 2 of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.Address3Column, "Address 3", "The Address - line 3 of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.CityColumn, "City", "The City of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.StateColumn, "State/Province", "The State/Province of the party.", true);
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.ZipcodeColumn, "Postal Code", "The Postal Code of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.CountryColumn, "Country", "The Country of the party.", true);
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.PhoneColumn, "Phone 1", "The Primary Phone Number of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.Phone2Column, "Phone 2", "The Secondary Phone number of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.MobileColumn, "Mobile", "The Mobile Phone Number of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.FaxColumn, "Fax", "The Fax Number of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.EmailColumn, "Email", "The Email Address of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.RefNumberColumn, "Reference Number", "The Reference Number of the party.");
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.IsFTZColumn, "Is FTZ", "Is this an FTZ Party?", true);
            ffImport.AddDictionaryDefinition(ds.DG35Party_Party.FTZCodeColumn, "FTZ Code", "The FTZ Code for the FTZ party.");

            // Imported rows get the grid's ProfileID when it has one; otherwise they get the
            // profile ID of the session's first user row.
            var rowAdder = new FFImportRowAdder();
            if (grid.ProfileID.HasValue) rowAdder.EntityID = (Int64)grid.ProfileID;
            else rowAdder.EntityID = Cache.GetSessionInfo().User[0].ProfileID;
            ffImport.SetRowAdder(rowAdder);

            ffImport.SetDestDataSet(ds);

            // Setup the wizard
            fileOpen.Settings = setting;
            setting.FFImport = ffImport;
            setting.TableName = "DG35Party_Party";
            fileOpen.HeaderTitle = "Import Party Information";
            fileOpen.HeaderDescription = "Use this wizard to import Party Information from an Excel spreadsheet into the database.";
            fileOpen.Image = new Image { Source = ImageHelper.LoadImageSource("/BRIVOVEX.Core;component/Icons/Large/Parties_Portal.png") };
            fileOpen.ImageSize = new Tuple<Double, Double>(48, 48);
            fileOpen.ImageLocation = WizControl.Location.Top;
            dYesNo.SetTitle("Party Import");
            dYesNo.SetIcon("/BRIVOVEX.Core;component/Icons/Large/Setting.png");
            dYesNo.SetWizControl(fileOpen);
            // Blocks until the wizard dialog closes.
            dYesNo.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Selects the row under the pointer before the context menu opens, so its actions apply to
        /// that row.
        /// </summary>
        private void grid_MouseRightButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // Select the row you right-clicked on - so action relates to that row
            ContextMenuHelper.SetSelectedRow(e);
        }

        private void rightClickRefresh_Click(Object sender, RoutedEventArgs e)
        {
            grid.RefreshGrid();
        }

        /// <summary>
        /// Calls OpenItem directly rather than through DispatchLauncher, unlike the ribbon, hotkey
        /// and double-click paths.
        /// </summary>
        private void rightClickOpen_Click(Object sender, RoutedEventArgs e)
        {
            OpenItem();
        }
    }
}
