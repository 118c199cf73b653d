/*
 * A user control that TestManager shows as dock window content; its constructor only loads markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Test.TestEditor
{
    public partial class DockControlTest : UserControl
    {
        public DockControlTest()
        {
            this.InitializeComponent();
        }
    }
}
