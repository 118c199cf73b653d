// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Everything BRIVOVEX uses comes from ComboBox: ItemsSource, DisplayMemberPath, SelectedValuePath,
    /// SelectedValue, SelectedItem, SelectedIndex, Items, Text, IsEnabled and SelectionChanged
    /// (handled with SelectionChangedEventArgs).
    /// </summary>
    public class RadComboBox : ComboBox
    {
    }

    /// <summary>Content and Tag, both from ComboBoxItem.</summary>
    public class RadComboBoxItem : ComboBoxItem
    {
    }
}
