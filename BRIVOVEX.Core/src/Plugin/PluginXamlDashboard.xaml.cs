/*
 * Lists plugin XAML profile properties in a grid and opens an editor for each selected row, on
 * double-click or on the Open command. The grid is filled once, on the first Loaded event. Opening
 * creates a separate PluginXamlManager for each selected row and passes it that row's property
 * name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace BRIVOVEX.Core.Plugin
{
    /// <summary>
    /// Interaction logic for PluginXamlDashboard.xaml
    /// </summary>
    public partial class PluginXamlDashboard : UserControl
    {
        /// <summary>
        /// Stops the grid from being refilled when Loaded fires again, which WPF does whenever the
        /// control is re-attached to the visual tree.
        /// </summary>
        private bool _isLoaded = false;
        public PluginXamlDashboard()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(UserControl_Loaded);
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;

            grid.RefreshGrid(false);

            _isLoaded = true;
        }

        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            OpenPluginXaml();
        }

        private void cmdOpen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenPluginXaml();
        }

        private void OpenPluginXaml()
        {
            try
            {
                // The wait cursor is reset in finally, so it is cleared even on the early return
                // when nothing is selected and when Open throws.
                Mouse.OverrideCursor = Cursors.Wait;
                System.Data.DataRow[] selectedRows = grid.GetSelectedRows();

                // No selection -> no dialog
                if (selectedRows.Length == 0)
                    return;

                foreach (System.Data.DataRow row in selectedRows)
                {
                    PluginXamlManager pm = new PluginXamlManager();
                    pm.Open(false, row["viewPluginProfileProperties_PropertyName"]);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
