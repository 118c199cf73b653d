using System.Windows.Controls;

namespace BRIVOVEX.Core.Portal
{
    /// <summary>
    /// Interaction logic for MultiPassPortal.xaml
    /// </summary>
    public partial class MultiPassPortal : UserControl
    {
        /// <summary>
        /// Placeholder view whose XAML holds only an empty Grid.
        /// </summary>
        public MultiPassPortal()
        {
            InitializeComponent();
        }
    }
}
