/*
 * Edits one deployment property row from the cvsDeploymentProperty view source, following the same
 * lifecycle as the other editor parts. The first Loaded event binds the part view and reads the
 * DeploymentProperty table from the Manager, which must already be set. It then hooks that table's
 * row changes and starts a CancelTracker on the current row. CancelPart deletes a new row or
 * restores a tracked one, and ClosePart unhooks the handler and clears the manager, table and
 * tracker.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Part;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for ccDeploymentProperty.xaml
    /// </summary>
    public partial class ccDeploymentProperty : UserControl, IPart
    {
        #region [ Custom Code ]
        private DeploymentManager _manager;
        private CancelTracker _cancelTracker;
        private dsdDeployment3.DeploymentPropertyDataTable _data;
        /// <summary>
        /// Makes the Loaded setup run once, because Loaded can be raised again whenever the control
        /// is re-added to the visual tree.
        /// </summary>
        private bool _isLoaded = false;
        #endregion

        /// <summary>
        /// Clean up the part right before it is device is closed
        /// </summary>
        /// <returns>Return false if you want to cancel closing of part</returns>
        public bool ClosePart()
        {
            // _data is null until the control has loaded, so this assumes a prior Loaded event.
            _data.RowChanged -= DeploymentProperty_RowChanged;
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
            _data = null;
            return true;
        }

        public ccDeploymentProperty()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ccDeploymentProperty_Loaded);
        }

        void ccDeploymentProperty_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;
            // Comes before GetCurrentRow, which reads the selected row from this same view source.
            DataSetHelper.SetPartView(this, FindResource("cvsDeploymentProperty"));

            // A Manager left unset before loading makes this line throw.
            _data = _manager.Data.DeploymentProperty;
            _data.RowChanged += DeploymentProperty_RowChanged;

            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        private void DeploymentProperty_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Resets the view only when the shown row's changes are accepted, comparing rows by
            // reference.
            if (e.Action == DataRowAction.Commit && (DataRow)e.Row == ((DataRow)GetCurrentRow()))
                DataSetHelper.ResetViewSource(FindResource("cvsDeploymentProperty"));
        }
        public dsdDeployment3.DeploymentPropertyRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDeployment3.DeploymentPropertyRow>(FindResource("cvsDeploymentProperty"));
        }


        #region [ Required code - part details ]
        private string _title = "Deployment Properties";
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
                // Raised on each set, whether or not the title changed.
                if (PartTitleChanged != null) PartTitleChanged(this, new EventArgs());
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
                // A manager of any other type fails this cast with InvalidCastException.
                _manager = (DeploymentManager)value;
            }
        }

        /// <summary>
        /// Set to true when we are in a new Row mode, used for cancel logic
        /// </summary>
        public bool IsNewRow { get; set; }

        /// <summary>
        /// Called when cancel button is clicked. This method will rollback the data record.
        /// </summary>
        public void CancelPart()
        {
            // New rows are deleted, and existing rows roll back to the snapshot taken when
            // tracking started.
            if (IsNewRow) GetCurrentRow().Delete(); else _cancelTracker.Rollback();
        }
        #endregion
    }
}
