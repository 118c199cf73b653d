/*
 * Named toolbar whose item list is created with the object and returned by reference, so callers
 * add items to it directly.
 */
using System.Collections.Generic;

namespace BRIVOVEX.Core.Manager
{
    public class ToolBarInfo
    {
        List<ToolBarItem> _toolBarItems = new List<ToolBarItem>();

        #region Constructor

        public ToolBarInfo(string name)
        {
            this.Name = name;
        }
        #endregion

        public List<ToolBarItem> ToolBarItems { get { return _toolBarItems; } }
        public string Name { get; set; }
    }
}
