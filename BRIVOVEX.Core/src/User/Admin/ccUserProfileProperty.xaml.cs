/*
 * A part for editing a single profile-property row, with the same load, cancel and close sequence
 * as the profile editor but bound to the cvsUserProfileProperty view source. Its first Loaded
 * event binds the view, subscribes to commits on the property table and snapshots the current row
 * for rollback. Manager must be set before the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using System.Data;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility.Undo;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.User.Admin
{
	public partial class ccUserProfileProperty : UserControl, IPart
	{
        /// <summary>
        /// Set through the Manager setter's cast, which throws if the manager is not a UserManager.
        /// </summary>
        private UserManager _manager;
        private CancelTracker _cancelTracker;
        private dsdUser.UserProfilePropertyDataTable _data;
        private string _title = "Profile Properties";
        /// <summary>
        /// Keeps a repeated Loaded event from re-subscribing and from replacing the rollback
        /// snapshot.
        /// </summary>
        private bool _isLoaded = false;
        public ccUserProfileProperty()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ccUserProfileProperty_Loaded);
        }

        /// <summary>
        /// Must run only after Loaded has assigned _data; it detaches the table handler so the
        /// closed part no longer receives events.
        /// </summary>
        public bool ClosePart()
        {
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(UserProfileProperty_RowChanged);
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            _data = null;
            return true;
        }

        void ccUserProfileProperty_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;
            DataSetHelper.SetPartView(this, this.FindResource("cvsUserProfileProperty"));
            _data = _manager.Data.UserProfileProperty;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(UserProfileProperty_RowChanged);
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // Captures the property row as first shown, which CancelPart restores for an existing
            // row.
            _cancelTracker = new CancelTracker(this.GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        /// <summary>
        /// Refreshes the view only when the committed row is the one displayed here.
        /// </summary>
        void UserProfileProperty_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == this.GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsUserProfileProperty"));
        }

        public dsdUser.UserProfilePropertyRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdUser.UserProfilePropertyRow>(this.FindResource("cvsUserProfileProperty"));
        }

        #region IPart Members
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
                _manager = (UserManager)value;
            }
        }

        public bool IsNewRow { get; set; }
        /// <summary>
        /// A newly added property row, such as one created by the profile editor's add button, is
        /// deleted on cancel; other rows are rolled back.
        /// </summary>
        public void CancelPart()
        {
            if (IsNewRow)
                this.GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion
    }
}
