using System.Windows;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Class handlers for the ribbons: the portals show every ribbon without an application
    /// button, as the ribbons merged into them have no application menu.
    /// </summary>
    public static class RadRibbonViewHelper
    {
        public static void RadRibbonView_Loaded(object sender, RoutedEventArgs e)
        {
            RadRibbonView ribbon = sender as RadRibbonView;
            if (ribbon != null)
                ribbon.ApplicationButtonVisibility = Visibility.Collapsed;
        }
    }
}
