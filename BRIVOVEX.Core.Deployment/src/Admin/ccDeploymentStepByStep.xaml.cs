/*
 * A WPF user control whose code-behind builds its XAML-declared layout on construction and holds
 * the click handlers btnDrainStop_Click, btnCompare_Click and btnRetart_Click.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.Administration;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for ccDeploymentStepByStep.xaml
    /// </summary>
    public partial class ccDeploymentStepByStep : UserControl
    {
        public ccDeploymentStepByStep()
        {
            // Loads the layout from the matching XAML, so named elements declared there can only
            // be used after this call returns.
            InitializeComponent();
        }
        
        private void btnDrainStop_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnCompare_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnRetart_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
