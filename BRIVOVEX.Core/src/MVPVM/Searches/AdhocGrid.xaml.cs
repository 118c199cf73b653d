/*
 * Code-behind for the adhoc grid control; the constructor only loads its XAML, and
 * CustomDockingPanesFactory creates one per grid tab.
 */
using BRIVOVEX.Core.MVPVM.ViewModels;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Interaction logic for AdhocGrid.xaml
    /// </summary>
    public partial class AdhocGrid
    {
        public AdhocGrid()
        {
            InitializeComponent();
        }



    }
}
