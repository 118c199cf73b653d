/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent, loading
 * everything from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM.Searches.Templates
{
    /// <summary>
    /// Interaction logic for SmartFilterBoolTemplate.xaml
    /// </summary>
    public partial class SmartFilterBoolTemplate : UserControl
    {
        public SmartFilterBoolTemplate()
        {
            InitializeComponent();
        }
    }
}
