/*
 * Supplies a Telerik grid keyboard command provider that keeps the default commands for every key
 * except Return. For Return it provides no commands, so pressing Enter does nothing in the grid.
 */
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

namespace BRIVOVEX.Core.Utility
{
    public static class RadGridViewHelper
    {
        public class DiregardEnterCustomKeyboardCommandProvider : DefaultKeyboardCommandProvider
        {
            private GridViewDataControl parentGrid;
            public DiregardEnterCustomKeyboardCommandProvider(GridViewDataControl grid) : base(grid)
            {
                parentGrid = grid;
            }

            public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
            {
                // The base commands are copied into a list so the Return case can clear it. Other
                // keys get the base commands unchanged.
                var cmds = base.ProvideCommandsForKey(key).ToList();
                if (key == Key.Return)
                {
                    cmds.Clear();
                }
                return cmds;
            }
        }
    }
}
