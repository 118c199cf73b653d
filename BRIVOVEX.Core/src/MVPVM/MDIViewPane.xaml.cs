/*
 * RadPane subclass that MDIView uses to recognise its document panes; its constructor only loads
 * the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace BRIVOVEX.Core.MVPVM
{
    /// <summary>
    /// MDIViewPane.xaml 的交互逻辑
    /// </summary>
    public partial class MDIViewPane : RadPane
    {


        public MDIViewPane()
        {
            InitializeComponent();
        }
    }
}
