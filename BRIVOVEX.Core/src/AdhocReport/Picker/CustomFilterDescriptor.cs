using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace BRIVOVEX.Core.AdhocReport.Picker
{
    /// <summary>
    /// The picker grid's search as you type: a row passes when any of the given columns contains
    /// FilterValue, whatever the letter case. An empty FilterValue lets every row pass.
    /// </summary>
    public class CustomFilterDescriptor : FilterDescriptorBase
    {
        private readonly List<GridViewDataColumn> _columns;
        private string _filterValue = "";

        public CustomFilterDescriptor(IEnumerable<GridViewDataColumn> columns)
        {
            _columns = columns.ToList();
        }

        public string FilterValue
        {
            get { return _filterValue; }
            set
            {
                _filterValue = value ?? "";
                OnPropertyChanged("FilterValue");
            }
        }

        /// <summary>
        /// "(CONVERT([A], 'System.String') LIKE '%x%') OR ..." over the bound member of each column.
        /// </summary>
        public override string RowFilter
        {
            get
            {
                if (_filterValue == "")
                    return "";

                string value = DynamicPicker.EscapeLikeValue(_filterValue);

                return string.Join(" OR ", _columns
                    .Where(x => x.DataMemberBinding != null && x.DataMemberBinding.Path != null)
                    .Select(x => string.Format("(CONVERT([{0}], 'System.String') LIKE '%{1}%')", x.DataMemberBinding.Path.Path, value)));
            }
        }
    }
}
