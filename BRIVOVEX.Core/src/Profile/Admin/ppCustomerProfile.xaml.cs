/*
 * Edits a single Profile row taken from its ProfileManager's dsdProfile data. Manager must be set
 * before the Loaded event, which reads the manager's data, subscribes to row changes and starts a
 * CancelTracker on the current row. Cancel either deletes a new row or rolls back the tracked
 * edits. Save checks the name, pushes the bound values and asks the manager to save. ClosePart
 * unhooks the event and disposes the tracker. The header host takes the ribbon out of this
 * control's grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Profile.Admin
{
    /// <summary>
    /// Interaction logic for ppCustomerProfile.xaml
    /// </summary>
    public partial class ppCustomerProfile : UserControl, IPart, ISupportHeader
    {
        private string _title = "Profile Editor";
        private ProfileManager _manager;
        private Utility.Undo.CancelTracker _cancelTracker;
        private dsdProfile _data;
        private bool _isLoaded = false;

        public ppCustomerProfile()
        {
            InitializeComponent();
        }

        #region Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is set before the design-mode check, so in the designer the handler does
            // nothing, now and on later loads.
            if (_isLoaded) return;

            _isLoaded = true;

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Loaded -= UserControl_Loaded;

            DataSetHelper.SetPartView(this, this.FindResource("cvsProfile"));

            // Throws if Manager was not assigned before the control loaded.
            _data = _manager.Data;
            _data.Profile.RowChanged += Profile_RowChanged;

            // Disposes any earlier tracker before creating a new one, so only one tracker follows
            // the row.
            if (_cancelTracker != null) _cancelTracker.Dispose();
            // The tracker follows the row that is current at load time. Rollback in CancelPart
            // returns it to the values captured here.
            _cancelTracker = new Utility.Undo.CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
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
                _manager = (ProfileManager)value;
            }
        }

        public bool IsNewRow
        {
            get;
            set;
        }

        public bool ClosePart()
        {
            if (_data != null)
            {
                _data.Profile.RowChanged -= Profile_RowChanged;
            }

            // Setting the fields to null after disposing means a second ClosePart call does
            // nothing.
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            _data = null;

            return true;
        }

        public void CancelPart()
        {
            // A new row is deleted outright rather than rolled back. For an existing row, the
            // tracker must still exist, so this only works after load and before ClosePart.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();

        }
        #endregion

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            // A name that is empty or only whitespace stops the save before any binding is pushed.
            if (txtName.Text.Trim() == "")
            {
                MsgBox.Show("A Name is Required!");
                return;
            }

            // Need to trigger updates done through binding.
            txtName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            chkDeleted.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            chkEnabled.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();

            _manager.Save(false);
        }

        #region Internal Methods

        public dsdProfile.ProfileRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdProfile.ProfileRow>(this.FindResource("cvsProfile"));
        }

        
        #endregion

        #region Item Events
        private void Profile_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Only a commit of the row being edited resets the view, for example after its changes
            // are accepted. Changes to other rows, and other actions, are ignored.
            if (e.Action == DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsProfile"));
        }


        #endregion

        #region ISupportHeader Members

        public FrameworkElement GetHeaderContent()
        {
            // The ribbon is detached from grd before it is returned, because a WPF element can
            // belong to only one parent when the host puts it in its header.
            grd.Children.Remove(ribbonView);
            return ribbonView;
        }
        #endregion
    }
}
