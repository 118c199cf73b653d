/*
 * Declares a dashboard that supplies header and body WPF content, a display order, and hotkeys it
 * binds to or unbinds from a parent element.
 */
using System.Windows;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Portal
{
    public interface IDashboard
    {
        FrameworkElement GetHeaderContent();
        FrameworkElement GetContent();
        int DisplayOrder { get; }
        HotkeyCommands HotKeys { get; }
        void BindHotkeys(FrameworkElement parent);
        void UnbindHotkeys();
    }
}
