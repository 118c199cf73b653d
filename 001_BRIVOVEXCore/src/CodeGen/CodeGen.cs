using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.CodeGen
{
    /// <summary>
    /// The code generation dashboard that the administration portal's Code Gen button shows
    /// (PortalController.cmdCodeGen_Click). It holds no commands, so it brings no ribbon.
    /// </summary>
    public class CodeGen : UserControl, IDashboard
    {
        private HotkeyCommands _hotkey = new HotkeyCommands();

        public FrameworkElement GetHeaderContent()
        {
            return null;
        }

        public FrameworkElement GetContent()
        {
            return this;
        }

        public int DisplayOrder { get { return 1; } }

        public HotkeyCommands HotKeys { get { return _hotkey; } }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }
    }
}
