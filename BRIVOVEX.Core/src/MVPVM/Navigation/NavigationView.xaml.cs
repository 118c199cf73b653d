/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent, which loads
 * the layout compiled from the paired XAML, so all visual content and bindings are defined in that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Controls.Primitives;
using BRIVOVEX.Core.MVPVM.Searches.Utilities;
using BRIVOVEX.Core.MVPVM.Searches.DataTypes;


namespace BRIVOVEX.Core.MVPVM.Navigation
{
    /// <summary>
    /// Interaction logic for NavigationView.xaml
    /// </summary>
    public partial class NavigationView : UserControl
    {
        
        public NavigationView()
        {
            InitializeComponent();
        }
    }
}
