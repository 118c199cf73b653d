/*
 * Supplies a WPF element to show as header content.
 */
using System.Windows;

namespace BRIVOVEX.Core.Part
{
    public interface ISupportHeader
    {
        FrameworkElement GetHeaderContent();
    }
}
