/*
 * Code-behind for a validation user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM
{
    public partial class ValidationControl : UserControl
    {
        public ValidationControl()
        {
            InitializeComponent();
        }
    }
}
