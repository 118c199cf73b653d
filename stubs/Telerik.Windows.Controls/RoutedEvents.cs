// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

using System.Windows;

namespace Telerik.Windows
{
    /// <summary>Event data of the Telerik-typed events (menu Click, tree Selected, panel bar ItemDoubleClick).</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        internal RadRoutedEventArgs() { }
        internal RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}
