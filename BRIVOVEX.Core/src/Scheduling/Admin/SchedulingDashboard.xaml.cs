/*
 * Shows the schedule list with a ribbon for creating and opening schedules, and acts as a
 * dashboard part whose ribbon is lifted out for the host's header. New, Open and double-click each
 * build a fresh SchedulingManager, so every schedule gets its own manager and viewer. GetContent
 * calls GetHeaderContent first, which takes the ribbon out of the control's own layout before the
 * control is handed over.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using BRIVOVEX.Core.Portal;
using Telerik.Windows.Controls;
using BRIVOVEX.Core.Utility;
using System.Windows.Input;

namespace BRIVOVEX.Core.Scheduling.Admin
{
    public partial class SchedulingDashboard : UserControl, IDashboard
    {
        private FrameworkElement _header = null;

        private HotkeyCommands _hotkey = new HotkeyCommands();

        public SchedulingDashboard()
        {
            InitializeComponent();
        }

        #region IDashboard Interface

        public HotkeyCommands HotKeys
        {
            get
            {
                return _hotkey;
            }
        }

        #endregion HotKeys

        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            CreateSchedule();
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            EditSchedule();
        }

        private void grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Redraws the grid's cells on every visibility change, whether the dashboard is being
            // shown or hidden.
            grid.RefreshCells(sender);
        }

        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditSchedule();
        }

        #region Methods
        private static void CreateSchedule()
        {
            try
            {
                // The wait cursor is set inside the try, so the finally restores the default
                // cursor even when creating the schedule throws.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                new SchedulingManager().Create();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void EditSchedule()
        {
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                DataRow[] Rows = grid.GetSelectedRows();

                // An empty selection returns at once, and the finally still clears the wait
                // cursor.
                if (Rows == null || Rows.Length == 0) 
                    return;

                // Each selected row opens as editable in its own manager and viewer, keyed by its
                // schedule ID, so selecting three rows opens three editors.
                foreach(DataRow Row in Rows)
                    new SchedulingManager().Open(false, Convert.ToInt64(Row["NFY_Schedule_ScheduleID"]));
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion Methods		

        #region IPart Interface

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
            get
            {
                return 999;
            }
        }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }


        #endregion IPart Interface
    }
}
