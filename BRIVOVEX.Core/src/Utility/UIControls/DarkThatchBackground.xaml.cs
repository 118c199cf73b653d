/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BRIVOVEX.Core.Utility.UIControls
{
    public partial class DarkThatchBackground : UserControl
    {
        public DarkThatchBackground()
        {
            InitializeComponent();
        }
    }
}
