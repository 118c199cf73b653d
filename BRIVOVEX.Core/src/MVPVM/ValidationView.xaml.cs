/*
 * Code-behind for a validation view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM
{
    public partial class ValidationView : UserControl
    {
        public ValidationView()
        {
            InitializeComponent();
        }
    }
}
