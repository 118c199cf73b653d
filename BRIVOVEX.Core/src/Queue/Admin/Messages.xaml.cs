/*
 * Window that lists one queue's messages through IQueueAdmin and lets the user reprocess a
 * selection. On load it asks the service whether reprocessing is allowed for the queue, enables
 * the button from that answer and fills the grid. Refresh and Reprocess both refill the grid
 * through LoadMessages, which reads the filter controls afresh on each call and uses the queue ID
 * kept from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Queue.Admin
{
    /// <summary>
    /// Lists the messages of one queue, filtered by a date range on their created or last processed
    /// time and by the text they start with, and sends the selected ones back to be processed again
    /// where the queue allows it.
    /// </summary>
    public partial class Messages : Window
    {
        private long _queueID;

        public Messages(long queueID)
        {
            InitializeComponent();

            _queueID = queueID;
            Title = String.Format("Queue Messages  -  Queue ID: {0}", queueID);
            // The start is today at midnight and the end is midnight a day later, so by default
            // the range covers the current day.
            dtStart.SelectedDate = DateTime.Today;
            dtEnd.SelectedDate = DateTime.Today.AddDays(1);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The finally block restores the cursor even when a service call throws.
                Mouse.OverrideCursor = Cursors.Wait;

                cmdReprocess.IsEnabled = WCF.Create<IQueueAdmin>().AllowMessageReprocessing(Cache.SessionToken, _queueID);
                LoadMessages();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void cmdRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                LoadMessages();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void cmdReprocess_Click(object sender, RoutedEventArgs e)
        {
            // The grid is bound to the DefaultView set in LoadMessages, so each selected item is a
            // DataRowView over a Q_MessageRow.
            List<long> messageIDs = grdMessages.SelectedItems.Cast<DataRowView>()
                .Select(x => ((dsdMessageAdmin.Q_MessageRow)x.Row).MessageID).ToList();
            if (messageIDs.Count == 0)
                return;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                IQueueAdmin proxy = WCF.Create<IQueueAdmin>();
                // ToList makes one service call per selected ID, in selection order, before the
                // reload. A false answer puts the ID in the failed list, and an exception ends the
                // loop with no reload. With 5, 8 and 9 selected and 8 refused, the box lists just
                // 8.
                List<long> failed = messageIDs.Where(id => !proxy.ReprocessMessage(Cache.SessionToken, id)).ToList();

                LoadMessages();

                if (failed.Count > 0)
                {
                    // The wait cursor is cleared before the modal box so it is not showing while
                    // the user answers.
                    Mouse.OverrideCursor = null;
                    MsgBox.Show(this, String.Format("These messages could not be reprocessed: {0}", String.Join(", ", failed)),
                        "Reprocess Messages", MessageBoxButton.OK);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LoadMessages()
        {
            dsdMessageAdmin data = WCF.Create<IQueueAdmin>().LoadQueueMessages(Cache.SessionToken, _queueID,
                chkUseDateFilter.IsChecked == true, rdoCreatedOn.IsChecked == true,
                dtStart.SelectedDate ?? DateTime.Today, dtEnd.SelectedDate ?? DateTime.Today.AddDays(1),
                txtSearch.Text);

            // A new view replaces the old one, so the grid's selection starts empty after each
            // load.
            grdMessages.ItemsSource = data.Q_Message.DefaultView;
        }
    }
}
