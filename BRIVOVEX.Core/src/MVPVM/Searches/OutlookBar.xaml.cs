/*
 * Code-behind for the OutlookBar control; its constructor only builds the content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using BRIVOVEX.Core.AdhocReport;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Interaction logic for OutlookBar.xaml
    /// </summary>
    public partial class OutlookBar : UserControl
    {
        public OutlookBar()
        {
            InitializeComponent();
        }
    }
}
