/*
 * Exposes HotkeyCommands and binds them to, or unbinds them from, a parent FrameworkElement.
 */
using System.Windows;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.MVPVM;

namespace BRIVOVEX.Core.Part
{
    public interface ISupportKeyboardShortcuts
    {
        HotkeyCommands HotKeys { get;  }
        void BindHotkeys(FrameworkElement parent);
        void UnbindHotkeys();
    }
}
