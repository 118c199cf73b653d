/*
 * Editor for one email entry bound to a DataRowView. Delete removes a newly added row or marks an
 * existing row deleted in its table.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// Interaction logic for ucAutoReportEmail.xaml
    /// </summary>
    public partial class ucAutoReportEmail : UserControl
    {
        public ucAutoReportEmail()
        {
            InitializeComponent();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var vw = (System.Data.DataRowView)this.DataContext;
            vw.Row.Delete();
        }
    }
}
