/*
 * Lists templates of the ManagementPicker report type and offers the same create, open, copy,
 * delete and refresh actions as the Dashboard control, handing its ribbon to the host through
 * IDashboard. The constructor loads the list through SetData, and the Refresh button loads it
 * again. Handlers take IDs from the clicked element's Tag or its bound DataRowView row and pass
 * them to ReportManager or to the adhoc report service. Unlike Dashboard, SetData here does not
 * refresh the collection view after binding, and opening a template shows no wait cursor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BRIVOVEX.Core.AdhocReport.SOA;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls;


namespace BRIVOVEX.Core.AdhocReport.Report
{
    /// <summary>
    /// Interaction logic for DashboardPickers.xaml
    /// </summary>
    public partial class DashBoardPickers : UserControl, IDashboard
    {

        #region "Constructors"
        public DashBoardPickers()
        {
            InitializeComponent();
            // Called after InitializeComponent so the XAML resource that SetData looks up already
            // exists.
            this.SetData();
        }

        #endregion

        #region "Properties"

        private HotkeyCommands _hotkey = new HotkeyCommands();
        public HotkeyCommands HotKeys { get { return _hotkey; } }

        #endregion
        #region "Main Methods"


        private void SetData()
        {
            var adReport = WCF.Create<IAdhocReport>();
            // Binds the ManagementPicker templates for the cached session token to
            // cvsAdhocReportTemplate; no explicit View.Refresh follows the binding.
            DataSetHelper.SetDataSource(this.FindResource("cvsAdhocReportTemplate"), adReport.GetTemplateListAll(Cache.SessionToken, (long)ReportType.ManagementPicker).AdhocReport);
        }

        /// <summary>
        /// Create new Report via ReportManager Class
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdAddReport_Click(object sender, RoutedEventArgs e)
        {
            // Tag must hold a boxed long for this unboxing cast to succeed; any other boxed type
            // throws InvalidCastException.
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

            // No try/finally or cursor change surrounds this handler, so an exception from Open
            // leaves it directly.
            var adhocReportTemplateID = (long)((TextBlock)sender).Tag;
            var RM = new ReportManager();
            RM.Open(false, adhocReportTemplateID);
        }

        /// <summary>
        /// Refreshes the grids control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Fetches the whole picker list from the service again instead of updating single
            // rows.
            this.SetData();
        }

        /// <summary>
        /// Delete Current Template
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteReportTemplate_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult myBoxResult = Utility.MsgBox.MsgBox.Show("Are you sure you want to delete this report?", "Confirm Delete", MessageBoxButton.YesNo);
            // Only an explicit No cancels; any other dialog result continues to the delete.
            if (myBoxResult == MessageBoxResult.No) { return; }

            var myButton = ((Button)sender);
            var myData = (DataRowView)myButton.DataContext;
            // A DBNull value in AdhocReportTemplateID makes Convert.ToInt64 throw
            // InvalidCastException.
            long adhocReportTemplateID = Convert.ToInt64(myData["AdhocReportTemplateID"]);
            var adReport = WCF.Create<IAdhocReport>();
            // The bound list is not reloaded here; the deleted row stays listed until SetData runs
            // again.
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
            RM.CreateFromCopy(adhocReportTemplateID);
        }

        #endregion

        #region "IDashboard Implementation"
        /// <summary>
        /// Null until GetHeaderContent first runs; afterwards it keeps the ribbon removed from grd.
        /// </summary>
        private FrameworkElement _header = null;
        public System.Windows.FrameworkElement GetHeaderContent()
        {
            // Removes ribbonView from grd only once, so the host can give it a new parent;
            // repeated calls just return the cached element.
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

            // The host receives this control, without its ribbon, as the page body.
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
            // The same HotkeyCommands instance is reused for every bind and unbind.
            this.HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            this.HotKeys.UnbindCommands();
        }

        #endregion
    }
}
