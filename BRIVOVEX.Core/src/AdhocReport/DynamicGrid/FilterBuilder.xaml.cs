using System.Windows;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
    /// <summary>
    /// Asks for the formula of a smart filter value (Value1Formula or Value2Formula, used when the
    /// filter's UseFormula is set). OK hands the text back through SelectedFilter.
    /// </summary>
    public partial class FilterBuilder : Window
    {
        public FilterBuilder()
        {
            InitializeComponent();
        }

        /// <summary>The formula typed, read by the caller after ShowDialog returns true.</summary>
        public string SelectedFilter
        {
            get { return txtFormula.Text; }
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
