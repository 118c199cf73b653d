/*
 * Code-behind for the WPF editor of one system role. SystemRoleManager creates it, sets Manager,
 * IsNewRow and DataContext, then shows it. On the first Loaded the control binds its view source
 * and starts a CancelTracker on the current row, so a later cancel can restore that row. Saves
 * from the button or the save hotkey go through SaveItem to the manager, and ClosePart disposes
 * the tracker and drops the manager.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;

namespace BRIVOVEX.Core.SystemRole
{
    /// <summary>
    /// The system role editor SystemRoleManager shows: the role's name and description, its module
    /// and permissions, and the custom roles and users that hold it.
    /// </summary>
    public partial class ppSystemRole : UserControl, IPart
    {
        private string _title = "System Role";
        private SystemRoleManager _manager;
        private bool _isLoaded = false;
        private HotkeyCommands _hotkey = new HotkeyCommands();
        private CancelTracker _cancelTracker;
        private CollectionViewSource _cvsSystemRole;

        public ppSystemRole()
        {
            // InitializeComponent loads the XAML resources, so it must run before FindResource
            // looks up cvsSystemRole; a missing key makes FindResource throw.
            InitializeComponent();

            // The designer gets only the XAML; the hotkeys and the view source are set up only at
            // run time.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _hotkey.SaveHotkeyCommand = new ExecutedRoutedEventHandler(HotkeySave_Execute);
            _cvsSystemRole = (CollectionViewSource)this.FindResource("cvsSystemRole");
            _hotkey.BindCommands(new FrameworkElement[] { this });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added to the visual tree. The flag
            // keeps the view setup and the tracker snapshot to the first time, so a later Loaded
            // does not move the point that Rollback returns to.
            if (_isLoaded)
                return;
            _isLoaded = true;

            DataSetHelper.SetPartView(this, _cvsSystemRole);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        public dsdSystemRole.SystemRoleRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdSystemRole.SystemRoleRow>(_cvsSystemRole);
        }

        #region IPart Members
        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                // Raised on every set, even when the title does not change.
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            get { return _manager; }
            // Casts to SystemRoleManager, so assigning any other manager type throws
            // InvalidCastException; null is accepted.
            set { _manager = (SystemRoleManager)value; }
        }

        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            // Always returns true, so this part never refuses to close.
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        /// <summary>
        /// A new row is deleted; an existing one is rolled back to the state recorded in Loaded.
        /// </summary>
        public void CancelPart()
        {
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion

        /// <summary>
        /// The hotkey and the button both go through SaveItem, so both save in the same way.
        /// </summary>
        private void HotkeySave_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SaveItem();
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            SaveItem();
        }

        private void cmdListAssociations_Click(object sender, RoutedEventArgs e)
        {
            _manager.ListAssociations();
        }

        /// <summary>
        /// The pending text of the focused box goes into the row before the save.
        /// </summary>
        private void SaveItem()
        {
            CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);
            // Save returns false when the role is read-only or its validations stop the save. The
            // result is not checked here, so the editor stays open either way.
            _manager.Save(true);
            CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
        }
    }
}
