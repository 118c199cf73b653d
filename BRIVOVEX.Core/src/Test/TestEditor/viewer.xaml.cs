/*
 * A window whose constructor only loads its markup; it has no other behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Test.TestEditor
{
    public partial class Viewer : Window
    {
        public Viewer()
        {
            this.InitializeComponent();
        }
    }
}
