/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent to load the
 * paired XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM.Searches.Templates
{
    /// <summary>
    /// Interaction logic for SmartFilterNumberTemplate.xaml
    /// </summary>
    public partial class SmartFilterNumberTemplate : UserControl
    {
        public SmartFilterNumberTemplate()
        {
            InitializeComponent();
        }
    }
}
