/*
 * Editor for one FTP entry bound to a DataRowView. Delete removes a newly added row or marks an
 * existing row deleted in its table.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.AutoReport
{
    /// <summary>
    /// Interaction logic for ucAutoReportFTP.xaml
    /// </summary>
    public partial class ucAutoReportFTP : UserControl
    {
        public ucAutoReportFTP()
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
