/*
 * Lists dashboard report templates fetched from the adhoc report service and lets the user create,
 * open, copy and delete them, while handing its ribbon to a host portal through IDashboard. The
 * constructor loads the list at once through SetData, which binds the service result to the
 * cvsAdhocReportTemplate resource and refreshes its view; the Refresh button repeats that load.
 * The button and text handlers read a report or template ID from the clicked element's Tag or from
 * its bound DataRowView row, then pass it to ReportManager or to the service. A host should call
 * GetHeaderContent or GetContent before showing the control, since the first of these calls
 * detaches the ribbon from the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BRIVOVEX.Core.AdhocReport.SOA;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;
namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : UserControl, IDashboard
    {
        /// <summary>
        /// Holds the ribbon once GetHeaderContent has detached it; null means it still sits inside
        /// grd.
        /// </summary>
        private FrameworkElement _header = null;

        #region "Constructors"
        public Dashboard()
        {
            InitializeComponent();
            // Runs after InitializeComponent because SetData looks up the collection view resource
            // that the XAML declares.
            this.SetData();
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Hotkey set that BindHotkeys attaches to a host element and UnbindHotkeys detaches.
        /// </summary>
        private HotkeyCommands _hotkey = new HotkeyCommands();
        public HotkeyCommands HotKeys { get { return _hotkey; } }

        #endregion

        #region "Main Methods"


        /// <summary>
        /// Populates the grids listing
        /// </summary>
        private void SetData()
        {
            var adReport = WCF.Create<IAdhocReport>();
            // Requests every template of the Dashboard report type for the cached session token
            // and binds the returned AdhocReport table to the collection view source.
            DataSetHelper.SetDataSource(this.FindResource("cvsAdhocReportTemplate"), adReport.GetTemplateListAll(Cache.SessionToken, (long)ReportType.Dashboard).AdhocReport);
            (this.FindResource("cvsAdhocReportTemplate") as System.Windows.Data.CollectionViewSource).View.Refresh();
        }

        /// <summary>
        /// Create new Report via ReportManager Class
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdAddReport_Click(object sender, RoutedEventArgs e)
        {
            // The unboxing cast needs Tag to hold a boxed long; a boxed int there would throw
            // InvalidCastException.
            var adhocReportID = (long)((Button)sender).Tag;
            var RM = new ReportManager();
            RM.AdhocReportID = adhocReportID;
            RM.Create();
        }

        /// <summary>
        /// Edit Report via ReportManager Class
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The finally block clears the wait cursor even when opening the template throws.
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var adhocReportTemplateID = (long)((TextBlock)sender).Tag;
                var RM = new ReportManager();
                RM.Open(false, adhocReportTemplateID);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Delete Current Template
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteReportTemplate_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult myBoxResult = Utility.MsgBox.MsgBox.Show("Are you sure you want to delete this report?", "Confirm Delete", MessageBoxButton.YesNo);
            // Only an explicit No cancels; any other result from the dialog goes on to the delete.
            if (myBoxResult == MessageBoxResult.No) { return; }

            var myButton = ((Button)sender);
            var myData = (DataRowView)myButton.DataContext;
            // Convert.ToInt64 accepts any numeric column type, but a DBNull value in the column
            // throws InvalidCastException.
            long adhocReportTemplateID = Convert.ToInt64(myData["AdhocReportTemplateID"]);
            var adReport = WCF.Create<IAdhocReport>();
            // Nothing here reloads the list; it changes only when SetData runs again, for example
            // from the Refresh button.
            adReport.DeleteTemplate(Cache.SessionToken, adhocReportTemplateID);
        }

        /// <summary>
        /// Create new copy of selected template
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdCopyTemplate_Click(object sender, RoutedEventArgs e)
        {
            var myButton = ((Button)sender);
            var myData = (DataRowView)myButton.DataContext;
            long adhocReportTemplateID = Convert.ToInt64(myData["AdhocReportTemplateID"]);
            var RM = new ReportManager();
            // The copy is built from the row's template ID, not from a report ID held in a Tag.
            RM.CreateFromCopy(adhocReportTemplateID);
        }

        /// <summary>
        /// Refreshes the grids control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.SetData();
        }

        #endregion

        #region "IDashboard Implementation"
        public System.Windows.FrameworkElement GetHeaderContent()
        {
            // The first call moves ribbonView out of grd so the host can parent it elsewhere,
            // since a WPF element can have only one logical parent; later calls return the cached
            // element without touching grd.
            if (_header == null)
            {
                _header = ribbonView;
                grd.Children.Remove(ribbonView);
            }

            return _header;
        }

        public System.Windows.FrameworkElement GetContent()
        {
            //Ensure Header is instantiated
            GetHeaderContent();

            // Returns the control itself, which by now no longer contains the ribbon, as the body
            // content.
            return this;
        }

        public int DisplayOrder
        {
            get { return 1; }
        }
        #endregion

        #region "IHotKey Implementation"

        public void BindHotkeys(FrameworkElement parent)
        {
            // Hotkeys stay attached to the given parent until UnbindHotkeys is called.
            this.HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            this.HotKeys.UnbindCommands();
        }

        #endregion

    }
}
