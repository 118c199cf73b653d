/*
 * Code-behind whose constructor only calls InitializeComponent, so all layout and bindings come
 * from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM.Searches.Templates
{
    /// <summary>
    /// Interaction logic for SmartFilterTextTemplate.xaml
    /// </summary>
    public partial class SmartFilterTextTemplate : UserControl
    {
        public SmartFilterTextTemplate()
        {
            InitializeComponent();
        }
    }
}
