/*
 * A WPF window whose constructor only loads its XAML layout through InitializeComponent, adding no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Interaction logic for EditSmartFilter.xaml
    /// </summary>
    public partial class EditSmartFilter : Window
    {
        public EditSmartFilter()
        {
            InitializeComponent();
        }
    }
}
