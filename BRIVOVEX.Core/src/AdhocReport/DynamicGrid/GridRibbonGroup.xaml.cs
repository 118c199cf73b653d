using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
    /// <summary>
    /// The ribbon commands of the dynamic grid beside it in the same dashboard: the template to
    /// show, refresh, columns, sort, smart filters, save and export. The grid links itself to this
    /// group when it is placed in the dashboard (see Grid.OnVisualParentChanged).
    /// </summary>
    public partial class GridRibbonGroup : UserControl
    {
        private bool _settingTemplates = false;

        public GridRibbonGroup()
        {
            InitializeComponent();
        }

        /// <summary>The grid the commands act on.</summary>
        public Grid Grid { get; set; }

        /// <summary>Fills the template list and selects the template shown.</summary>
        internal void SetTemplates(List<TEMPLATEITEM> Templates, string CurrentName)
        {
            _settingTemplates = true;
            try
            {
                cboTemplates.ItemsSource = Templates;
                cboTemplates.SelectedItem = Templates.Where(x => x.Name == CurrentName).FirstOrDefault();
            }
            finally
            {
                _settingTemplates = false;
            }
        }

        private void cboTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TEMPLATEITEM item = cboTemplates.SelectedItem as TEMPLATEITEM;

            if (_settingTemplates || item == null || Grid == null)
                return;

            Grid.SelectTemplate(item.Name);
        }

        private void cmdRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (Grid != null)
                Grid.RefreshGrid(false);
        }

        private void cmdColumns_Click(object sender, RoutedEventArgs e)
        {
            if (Grid != null && Grid.TemplateRow != null)
                Grid.ChooseColumns();
        }

        private void cmdSort_Click(object sender, RoutedEventArgs e)
        {
            if (Grid != null && Grid.TemplateRow != null)
                Grid.ChooseSort();
        }

        /// <summary>
        /// Lists the template's smart filters in the drop-down before it opens: each one edits on a
        /// click and has a button that removes it; the last entry adds a filter.
        /// </summary>
        private void cmdFilters_Click(object sender, RoutedEventArgs e)
        {
            spFilters.Children.Clear();

            if (Grid == null || Grid.TemplateRow == null)
                return;

            foreach (dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow filter in Grid.GetFilters())
            {
                dsdAdhocReportTemplate.AdhocReportTemplateSmartFilterRow row = filter;
                DockPanel line = new DockPanel();

                Button delete = new Button { Content = "X", Width = 20 };
                delete.Click += (s, a) => Grid.DeleteFilter(row);
                DockPanel.SetDock(delete, Dock.Right);
                line.Children.Add(delete);

                Button edit = new Button { Content = row.InternalDescription, HorizontalContentAlignment = HorizontalAlignment.Left };
                edit.Click += (s, a) => Grid.EditFilter(row);
                line.Children.Add(edit);

                spFilters.Children.Add(line);
            }

            Button add = new Button { Content = "Add Filter..." };
            add.Click += (s, a) => Grid.EditFilter(null);
            spFilters.Children.Add(add);
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            if (Grid != null && Grid.TemplateRow != null)
                Grid.SaveTemplate(false);
        }

        private void cmdSaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (Grid != null && Grid.TemplateRow != null)
                Grid.SaveTemplate(true);
        }

        private void cmdExportExcel_Click(object sender, RoutedEventArgs e)
        {
            if (Grid != null)
                Grid.Export(true);
        }

        private void cmdExportCsv_Click(object sender, RoutedEventArgs e)
        {
            if (Grid != null)
                Grid.Export(false);
        }
    }
}
