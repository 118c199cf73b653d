using System;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Describes a column for a generic grid.
    /// </summary>
    public class GenericGridColumn
    {
        /// <summary>
        /// Binding path for cell values, kept separate from UniqueName.
        /// </summary>
        public string DataMemberBinding { get; set; }
        /// <summary>
        /// Tag and DataContext are untyped slots for caller data; nothing here reads them.
        /// </summary>
        public object Tag { get; set; }
        //our unique identifier
        public String UniqueName { get; set; }
        //The caption of the column header.
        public String Header { get; set; }

        public string ToolTip { get; set; }

        public Object DataContext { get; set; }

        /// <summary>
        /// whether filterable
        /// </summary>
        public Boolean IsFilterable { get; set; }

        /// <summary>
        /// whether visible
        /// </summary>
        public Boolean IsVisible { get; set; }

        /// <summary>
        /// This is the display position of this column.
        /// </summary>
        public int DisplayIndex { get; set; }
    }
}
