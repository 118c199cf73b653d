// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>XAML: Content, Click, Command, IsDefault, IsCancel, Tag, ToolTip. Code: Name, Tag, Content, ToolTip, Click.</summary>
    public class RadButton : Button
    {
    }

    /// <summary>
    /// The viewer's toolbar builds nested buttons into <see cref="DropDownContent"/> (a StackPanel).
    /// Here a click raises Click as usual and then opens the drop-down content in a popup.
    /// </summary>
    public class RadDropDownButton : RadButton
    {
        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register("DropDownContent", typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null));

        private Popup _popup;

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (DropDownContent == null)
                return;
            if (_popup == null)
                _popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            var element = DropDownContent as UIElement;
            if (_popup.Child == null || (element != null && _popup.Child != element))
                _popup.Child = element ?? new ContentControl { Content = DropDownContent };
            _popup.IsOpen = true;
        }
    }

    /// <summary>Used in code with Content, FontSize, FontWeight (BRIVOVEX names it Telerik.Windows.Controls.Label).</summary>
    public class Label : System.Windows.Controls.Label
    {
    }
}
