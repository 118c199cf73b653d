using System.Data;
using System.Windows;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
    /// <summary>
    /// Asks for the values of a template's smart filters that are marked IsPrompt, in PromptOrder.
    /// The DataContext is the dsdAdhocReportTemplate to run; the values typed go straight into
    /// Value1 and Value2 of its smart filter rows. OK closes with DialogResult true.
    /// </summary>
    public partial class PromptUser : Window
    {
        public PromptUser()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dsdAdhocReportTemplate template = (dsdAdhocReportTemplate)DataContext;

            lstPrompts.ItemsSource = new DataView(template.AdhocReportTemplateSmartFilter, "IsPrompt = true", "PromptOrder ASC", DataViewRowState.CurrentRows);
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
