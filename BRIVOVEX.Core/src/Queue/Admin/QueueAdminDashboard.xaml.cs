using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Prop;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// Interaction logic for QueueAdminDashboard.xaml
    /// </summary>
    public partial class QueueAdminDashboard : UserControl, IDashboard
    {
        private FrameworkElement _header = null;
        private HotkeyCommands _hotkey = new HotkeyCommands();

        /// <summary>
        /// Constructor
        /// </summary>
        public QueueAdminDashboard()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Gets the hotkey commands.
        /// </summary>
        public HotkeyCommands HotKeys
        {
            get { return _hotkey; }
        }

        /// <summary>
        /// Gets the display order.
        /// </summary>
        public int DisplayOrder
        {
            get { return 1; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the cmdNew control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            Create();
        }

        /// <summary>
        /// Handles the Click event of the cmdOpen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            Open();
        }

        /// <summary>
        /// Handles the Click event of the cmdCopy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void cmdCopy_Click(object sender, RoutedEventArgs e)
        {
            Copy();
        }

        /// <summary>
        /// Handles the Click event of the cmdEnable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void cmdEnable_Click(object sender, RoutedEventArgs e)
        {
            this.EnableDisableQueues(true);
        }

        /// <summary>
        /// Handles the Click event of the cmdDisable control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void cmdDisable_Click(object sender, RoutedEventArgs e)
        {
            this.EnableDisableQueues(false);
        }

        /// <summary>
        /// Handles the Click event of the cmdMessages control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void cmdMessages_Click(object sender, RoutedEventArgs e)
        {
            OpenMessages();
        }

        /// <summary>
        /// Handles the Click event of the cmdCycleQueues control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void cmdCycleQueues_Click(object sender, RoutedEventArgs e)
        {
            CycleQueues();
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the grid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Open();
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the grid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private void grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.grid.RefreshCells(sender);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Creates this instance.
        /// </summary>
        private void Create()
        {
            try
            {
                // Reset in the finally block so an exception never leaves the wait cursor in
                // place.
                Mouse.OverrideCursor = Cursors.Wait;

                var _queueManager = new QueueAdminManager();
                _queueManager.Create();

            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        private void Open()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Each selected row opens its own editor, and with nothing selected nothing
                // happens. A DBNull ID makes Convert.ToInt64 throw.
                foreach (DataRow dr in this.grid.GetSelectedRows())
                {
                    var _queueManager = new QueueAdminManager();
                    _queueManager.Open(false, Convert.ToInt64(dr["Q_Queue_QueueID"]));
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        private void Copy()
        {
            try
            {
                // One copy call is made per selected row, each through its own manager. With no
                // selection nothing is copied.
                foreach (DataRow dr in this.grid.GetSelectedRows())
                {
                    var _queueManager = new QueueAdminManager();
                    _queueManager.Copy(Convert.ToInt64(dr["Q_Queue_QueueID"]));
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Opens the messages of the selected queues.
        /// </summary>
        private void OpenMessages()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                foreach (DataRow dr in this.grid.GetSelectedRows())
                {
                    // One non-modal window opens per selected queue. Show returns at once, so the
                    // wait cursor covers only the creation of the windows.
                    var _messages = new Messages(Convert.ToInt64(dr["Q_Queue_QueueID"]));
                    _messages.Show();
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Enables or disables the selected queues.
        /// </summary>
        private void EnableDisableQueues(bool Enable)
        {
            // Declared outside the try so the finally block can reselect these rows even when
            // loading or saving fails.
            var _queueIDs = new List<long>();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                foreach (DataRow dr in this.grid.GetSelectedRows())
                {
                    _queueIDs.Add(Convert.ToInt64(dr["Q_Queue_QueueID"]));
                }

                IQueueAdmin proxy = WCF.Create<IQueueAdmin>();
                try
                {
                    // All IDs go in one call, so the lock check below covers the selected queues
                    // together.
                    QueueAdminPayload payload = proxy.LoadQueueMulti(Cache.SessionToken, _queueIDs.ToArray(), false);

                    if (payload.ValidationList.ValidationItems.Count > 0)
                        foreach (Validations.ValidationPayload validation in payload.ValidationList.ValidationItems)
                        {
                            // A single locked queue aborts the whole batch before anything is
                            // changed or saved. The finally block still refreshes the grid.
                            if (validation.ValidationKey == "Locked")
                            {
                                MsgBox.Show(String.Format("The record requested is currently locked for editing.\n\n" +
                                    "You cannot {0} the queue from the dashboard while it is being edited.",
                                    Enable == true ? "enable" : "disable"),
                                    "Queue is Locked.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                        }

                    foreach (dsdQueueAdmin.Q_QueueRow queue in payload.QueueDataSet.Q_Queue)
                    {
                        queue.IsEnabled = Enable;
                    }

                    // The selected queues are saved in one payload, with every row given the same
                    // IsEnabled value.
                    proxy.SaveQueue(Cache.SessionToken, payload, true);

                    Trace.Trace.Record("Feature", "BRIVOVEX",
                        String.Format("{0} Queues", Enable ? "Enable" : "Disable"),
                        String.Format("The {0} Queues button has been clicked from Queue Admin Dashboard",
                                       Enable ? "Enable" : "Disable")
                        );
                }
                catch (Exception ex)
                {
                    MsgBox.Show(String.Format("The queues could not be {0}.\n\n{1}", Enable ? "enabled" : "disabled", ex.Message),
                        "Queue Update Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                this.grid.RefreshGrid(false);
                // Refreshing clears the grid selection, so the rows whose IDs were just changed
                // are selected again. An ID no longer in the grid is simply not reselected.
                foreach (DataRowView row in this.grid.grdData.Items)
                {
                    if (_queueIDs.Exists(i => i.Equals(Convert.ToInt64(row["Q_Queue_QueueID"]))))
                        this.grid.grdData.SelectedItems.Add(row);
                }
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Disables all enabled queues, then enables them again.
        /// </summary>
        private void CycleQueues()
        {
            if (MsgBox.Show(
                "This action will disable all currently enabled queues then re-enable them. Are you sure you want to continue?",
                "Confirm Disable/Re-enable Queues", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            var _queueIDs = new List<long>();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Works on every row loaded in the grid, not on the selection, and only on rows
                // shown as enabled, so queues that are already disabled stay disabled afterwards.
                // The grid holds the state from its last refresh.
                foreach (DataRowView row in this.grid.grdData.Items)
                {
                    if (Convert.ToBoolean(row["Q_Queue_IsEnabled"]) == true)
                    {
                        _queueIDs.Add(Convert.ToInt64(row["Q_Queue_QueueID"]));
                    }
                }

                IQueueAdmin proxy = WCF.Create<IQueueAdmin>();
                try
                {
                    QueueAdminPayload payload = proxy.LoadQueueMulti(Cache.SessionToken, _queueIDs.ToArray(), false);
                    if (payload.ValidationList.ValidationItems.Count > 0)
                        foreach (Validations.ValidationPayload validation in payload.ValidationList.ValidationItems)
                        {
                            // Any locked queue stops the cycle before the first save, so this
                            // check never leaves a queue disabled.
                            if (validation.ValidationKey == "Locked")
                            {
                                MsgBox.Show(String.Format("{0}" + "{1}{1}" +
                                    "You cannot cycle queues while any queue is being edited.",
                                    validation.ValidationText, Environment.NewLine),
                                    "Queue is Locked.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                        }

                    foreach (dsdQueueAdmin.Q_QueueRow queue in payload.QueueDataSet.Q_Queue)
                    {
                        queue.IsEnabled = false;
                    }
                    // Disable all queues first
                    var payload1 = proxy.SaveQueue(Cache.SessionToken, payload, false);

                    // Refresh grid to make sure not locked anymore
                    this.grid.RefreshGrid(false);

                    // Now we reenable them
                    foreach (dsdQueueAdmin.Q_QueueRow queue in payload1.QueueDataSet.Q_Queue)
                    {
                        // Re-enables the rows returned by the disable save rather than the
                        // original payload, so the second save works on what the server sent back.
                        queue.IsEnabled = true;
                    }

                    proxy.SaveQueue(Cache.SessionToken, payload1, true);

                    Trace.Trace.Record("Feature", "BRIVOVEX",
                        "Cycle Queues",
                        "The Cycle Queues button has been clicked from Queue Admin Dashboard"
                        );
                }
                catch (Exception)
                {
                    throw;
                }
            }
            finally
            {
                // Runs on success, on the locked return and on exceptions, so the grid always
                // shows the states left by whatever saves went through.
                this.grid.RefreshGrid(false);
                Mouse.OverrideCursor = null;
            }
        }


        #endregion Actions

        #region IDashboard Methods

        public FrameworkElement GetHeaderContent()
        {
            if (_header == null)
            {
                _header = this.ribbonView;
                // A WPF element can have only one logical parent, so the ribbon is taken out of
                // grd before the host places it in the header. _header stays set, so later calls
                // skip the removal.
                grd.Children.Remove(this.ribbonView);
            }

            return _header;
        }

        public FrameworkElement GetContent()
        {
            // This call is made for its side effect: the ribbon is detached before this control is
            // handed out, so the content never carries the ribbon with it.
            GetHeaderContent();
            return this;
        }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }

        #endregion IDashboard Methods

        #region Queue Service restart handlers

        private void RestartQueueService(string service)
        {
            var msgResult = MsgBox.Show(string.Format("Are you sure you want to restart the {0} Queue Service?", service), "Restart Queue Service?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (msgResult == MessageBoxResult.No)
                return;

            // The profile property must hold "servicename|servername". With no '|', reading
            // propParts[1] throws IndexOutOfRangeException.
            var propValue = PropCache.GetProfileProperty("QueueService_" + service);
            var propParts = propValue.Split('|');
            var servicename = propParts[0];
            var servername = propParts[1];

            var ctrl = new ServiceController(servicename, servername);
            try
            {
                ctrl.Stop();
                // Start throws InvalidOperationException unless the service is stopped, so the
                // wait comes first. It has no timeout and blocks the UI thread until the service
                // reports Stopped.
                ctrl.WaitForStatus(ServiceControllerStatus.Stopped);
                ctrl.Start();
                // Recorded only after Start has returned without error.
                Trace.Trace.Record("SystemAdmin", "BRIVOVEX", string.Format("Restart {0} QueueService", service), string.Format("Remote Restart of {0} QueueService from Queue Admin Dashboard", service));
            } catch(InvalidOperationException e)
            {
                // Rethrown with the service name in the message so the user can tell which of the
                // three services failed.
                throw new InvalidOperationException(
                    string.Format("Error encountered stopping/starting the {0} Queue Service: {1}", service, e.Message));
            }
        }

        private void cmdRestartQueueServiceVB6_Click(object sender, RoutedEventArgs e)
        {
            this.RestartQueueService("VB6");
        }

        private void cmdRestartQueueServiceISF_Click(object sender, RoutedEventArgs e)
        {
            this.RestartQueueService("ISF");
        }

        private void cmdRestartQueueServiceSBNET_Click(object sender, RoutedEventArgs e)
        {
            this.RestartQueueService("SBNET");
        }

        #endregion
    }
}
