using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Part;



namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for ccDeploymentScript.xaml
    /// </summary>
    public partial class ccDeploymentScript : Grid, IPart
    {
        #region [ Custom Code ]
        /// <summary>
        /// Derives from Grid rather than UserControl, and never subscribes to table row changes, so
        /// commits do not reset its view.
        /// </summary>
        private CancelTracker _cancelTracker;
        private bool _isLoaded = false;
        private string _partTitle = "Deployment Script Editor";
        private DeploymentManager _manager = null;
        #endregion

        public ccDeploymentScript()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ccDeploymentScript_Loaded);
        }

        /// <summary>
        /// Guarded by the flag and also unhooked, so it runs once. In the designer it skips binding
        /// and leaves the tracker null.
        /// </summary>
        void ccDeploymentScript_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;
            this.Loaded -= new RoutedEventHandler(ccDeploymentScript_Loaded);
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DataSetHelper.SetPartView(this, FindResource("cvsDeploymentScript"));

                if (_cancelTracker != null) _cancelTracker.Dispose();
                // Snapshots the script row at load time for rollback on cancel.
                _cancelTracker = new CancelTracker(GetCurrentRow());
                _cancelTracker.StartTracking();
            }
        }

        public dsdDeployment3.DeploymentScriptRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDeployment3.DeploymentScriptRow>(FindResource("cvsDeploymentScript"));
        }

        #region [ Required code - part details ]
        /// <summary>
        /// A event that triggers when a title changes.
        /// No need to implement in this control, uses string instead.
        /// </summary>
        public event EventHandler PartTitleChanged
        {
            // Subscribing to this event always throws NotSupportedException. Hosts must not attach
            // to it, and title changes raise no notification.
            add { throw new NotSupportedException(); }
            remove { }
        }
        /// <summary>
        /// String containing the part title. This value is displayed on tab headers.
        /// </summary>
        public string PartTitle
        {
            get
            {
                return _partTitle;
            }
            set
            {
                _partTitle = value;
            }
        }
        /// <summary>
        /// Sets the manager for this part. The manager should be of the defined type
        /// for all parts that work together.
        /// </summary>
        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                _manager = (DeploymentManager)value;
            }
        }

        /// <summary>
        /// Set to true when we are in a new Row mode, used for cancel logic
        /// </summary>
        public bool IsNewRow { get; set; }

        /// <summary>
        /// Clean up the part right before it is device is closed
        /// </summary>
        /// <returns>Return false if you want to cancel closing of part</returns>
        public bool ClosePart()
        {
            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        /// <summary>
        /// Called when cancel button is clicked. This method will rollback the data record.
        /// </summary>
        public void CancelPart()
        {
            // Throws if Loaded never ran outside the designer, because _cancelTracker would still
            // be null.
            if (IsNewRow) GetCurrentRow().Delete(); else _cancelTracker.Rollback();
        }
        #endregion
        #region [ Event Handlers ]
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the shown script row at once, with no confirmation. A later cancel cannot
            // restore a deleted new row.
            GetCurrentRow().Delete();
        }
        #endregion



    }
}
