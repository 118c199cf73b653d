/*
 * Edits one permission row. On first load it positions the permission view, takes the payload from
 * its manager, binds reference data fetched through a service client, and starts a cancel tracker
 * on the current row so edits can be rolled back. Manager must be set before Loaded fires, because
 * loading and saving both go through it. The Save button and the save hotkey share one path.
 * ClosePart releases the tracker and the manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using BRIVOVEX.Core.Manager;

using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Utility;
using System.ComponentModel;

namespace BRIVOVEX.Core.Permission
{
    /// <summary>
    /// Interaction logic for ppPermission.xaml
    /// </summary>
    public partial class ppPermission : UserControl, IPart
    {
        private String _title = "Permission";

        private PermissionManager _manager;
        private PermissionPayload _payload;
        /// <summary>
        /// Guards UserControl_Loaded so its setup runs only once, even if the control is loaded
        /// again.
        /// </summary>
        private Boolean _isLoaded = false;
        private HotkeyCommands _hotkey = new HotkeyCommands();
        /// <summary>
        /// Created on load from the current row; CancelPart uses it to roll back edits to rows that
        /// already existed.
        /// </summary>
        private CancelTracker _cancelTracker;

        private System.Windows.Data.CollectionViewSource _cvsPermission;
        private System.Windows.Data.CollectionViewSource _cvsReference;
        private dsdReferenceData _refData;

        #region Constructor
        public ppPermission()
        {
            InitializeComponent();

            // if using Blend, get out before things get jammed
            if (DesignerProperties.GetIsInDesignMode(this))
                return; // get out!

            // Setup the Hotkey command bindings
            _hotkey.SaveHotkeyCommand = new ExecutedRoutedEventHandler(HotkeySave_Execute);

            // Get reference to CollectionViewSources in Xaml
            _cvsPermission = (CollectionViewSource)this.FindResource("cvsPermission");
            _cvsReference = (CollectionViewSource)this.FindResource("cvsReference");

            _hotkey.BindCommands(new FrameworkElement[] { this });
        }
        #endregion Constructor

        #region UserControl Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true; // don't recurse!

            // set CVS current item based on part's assigned master-detail relationship
            DataSetHelper.SetPartView(this, _cvsPermission);

            // Get the payload property
            _payload = _manager.Payload;

            // Load Reference Data
            IPermission client = WCF.Create<IPermission>();
            // The reference data is fetched once per control, because the load guard stops later
            // loads.
            _refData = client.LoadReferenceData(Cache.SessionToken);
            DataSetHelper.SetDataSource(_cvsReference, _refData);

            // Any earlier tracker is disposed before a new one replaces it.
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();

            SetUserControlAccess();
        }

        private void SetUserControlAccess()
        {
            // Only the first Permission row in the payload is checked. A row still in the Added
            // state has not been stored, so its key can be typed; after that the key is locked.
            if (_payload.Data.Permission[0].RowState == System.Data.DataRowState.Added)
            {
                lblKey.IsEnabled = true;
                txtKey.IsReadOnly = false;
            }
            else
            {
                lblKey.IsEnabled = false;
                txtKey.IsReadOnly = true;
            }
        }

        public dsdPermission.PermissionRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdPermission.PermissionRow>(_cvsPermission);
        }
        #endregion

        #region IPart Implementation
        public event EventHandler PartTitleChanged;
        public String PartTitle
        {
            get { return _title; }
            set
            {
                // The event is raised on every set, even when the new title equals the old one.
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            // The cast means only a PermissionManager can be assigned; another manager type throws
            // InvalidCastException.
            set { _manager = (PermissionManager)value; }
            get { return _manager; }
        }

        public Boolean IsNewRow { get; set; }

        /// <summary>
        /// Always returns true, so closing is never refused.
        /// </summary>
        public Boolean ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        public void CancelPart()
        {
            // A new row is deleted, since it has no stored state to return to; an existing row is
            // restored by the tracker.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion

        #region Hotkey Handling
        private void HotkeySave_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SaveItem();
        }
        #endregion Hotkey Handling

        #region Methods
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            SaveItem();
        }

        private void cmdListSystemRoles_Click(object sender, RoutedEventArgs e)
        {
            _manager.ListSystemRoles();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The focused text box may still hold an edit that has not reached its bound row. Pushing
        /// it to the source first makes sure the save includes it. Its selection is restored
        /// afterwards.
        /// </summary>
        private void SaveItem()
        {
            // Update the binding source for the current textbox before saving.
            CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);
            _manager.Save(true);
            CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
        }
        #endregion Private Methods
    }
}
