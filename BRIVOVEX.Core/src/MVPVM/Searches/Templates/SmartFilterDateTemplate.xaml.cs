/*
 * Code-behind whose constructor only runs InitializeComponent, so the control's content comes
 * entirely from the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM.Searches.Templates
{
    /// <summary>
    /// Interaction logic for SmartFilterDateTemplate.xaml
    /// </summary>
    public partial class SmartFilterDateTemplate : UserControl
    {
        public SmartFilterDateTemplate()
        {
            InitializeComponent();
        }
    }
}
