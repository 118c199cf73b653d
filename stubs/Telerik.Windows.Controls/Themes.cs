// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

namespace Telerik.Windows.Controls
{
    /// <summary>ApplicationTheme is set once the user's skin is known. The stand-in only keeps the value.</summary>
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    /// <summary>Base of the theme classes, one per theme that ThemeHelper applies.</summary>
    public abstract class Theme
    {
    }

    public class Expression_DarkTheme : Theme { }
    public class Office_BlackTheme : Theme { }
    public class Office_BlueTheme : Theme { }
    public class Office_SilverTheme : Theme { }
    public class Office2013Theme : Theme { }
    public class SummerTheme : Theme { }
    public class TransparentTheme : Theme { }
    public class VistaTheme : Theme { }
    public class VisualStudio2013Theme : Theme { }
    public class Windows7Theme : Theme { }
    public class Windows8Theme : Theme { }
    public class Windows8TouchTheme : Theme { }
}
