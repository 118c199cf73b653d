/*
 * A user control whose constructor only loads its markup and adds no other behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Test.TestEditor
{
    public partial class Dashboard : UserControl
    {
        public Dashboard()
        {
            this.InitializeComponent();
        }
    }
}
