using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.BIE
{
    /// <summary>
    /// The BIE home screen: the flowcharts listed by the ad hoc grid (report
    /// "BRIVOVEX.Core.BIE.BIEDashboard", key column BIEFlowchart_BIEFlowchartKey), with New and Open
    /// handing over to a BIEManager each.
    /// </summary>
    public partial class BIEDashboard : UserControl, IDashboard
    {
        private FrameworkElement _header = null;

        private HotkeyCommands _hotkey = new HotkeyCommands();

        public BIEDashboard()
        {
            InitializeComponent();
        }

        public HotkeyCommands HotKeys
        {
            get { return _hotkey; }
        }

        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            // A fresh manager each time: a manager holds one flowchart at a time.
            new BIEManager().Create();
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFlowcharts();
        }

        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            OpenFlowcharts();
        }

        private void grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            grid.RefreshCells(sender);
        }

        /// <summary>
        /// Opens each selected flowchart, editable, in its own manager and viewer.
        /// </summary>
        private void OpenFlowcharts()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                DataRow[] rows = grid.GetSelectedRows();
                if (rows == null || rows.Length == 0)
                    return;

                foreach (DataRow row in rows)
                    new BIEManager().Open(false, Convert.ToString(row["BIEFlowchart_BIEFlowchartKey"]));
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// On the first call the ribbon is taken out of the control so the portal can show it as
        /// its header; later calls return the same ribbon.
        /// </summary>
        public FrameworkElement GetHeaderContent()
        {
            if (_header == null)
            {
                _header = ribbonView;
                grd.Children.Remove(ribbonView);
            }
            return _header;
        }

        public FrameworkElement GetContent()
        {
            GetHeaderContent();
            return this;
        }

        public int DisplayOrder
        {
            get { return 999; }
        }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }
    }
}
