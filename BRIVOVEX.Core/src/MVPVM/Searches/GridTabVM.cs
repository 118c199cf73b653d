using System.Collections.ObjectModel;
using System.Linq;
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.MVPVM.Searches.DataTypes;
using BRIVOVEX.Core.MVPVM.Searches.Utilities;
using GalaSoft.MvvmLight;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// One open search tab: the report and template it shows, the template data set it shares with
    /// the other tabs of its menu item, and the grid columns of its template. It is the DataContext
    /// of the tab's AdhocGrid.
    /// </summary>
    public class GridTabVM : ViewModelBase
    {
        private GridSearchViewModel _gridSearchVM;
        private GroupVM _group;
        private string _adhocTemplateName;
        private bool _isSelected;
        private ObservableCollection<ColumnDefinition> _columns = new ObservableCollection<ColumnDefinition>();

        public void Init(GridSearchViewModel gridSearchVM, GroupVM group, string reportName, string templateName, GridEnumerations.TabType tabType, string header)
        {
            _gridSearchVM = gridSearchVM;
            _group = group;
            AdhocReportName = reportName;
            _adhocTemplateName = templateName;
            TabType = tabType;
            Header = header;
        }

        public string AdhocReportName { get; private set; }
        public GridEnumerations.TabType TabType { get; private set; }
        public string Header { get; private set; }
        public dsdAdhocReportTemplate TemplateDataSet { get; set; }

        /// <summary>
        /// The grid the docking pane shows this tab in.
        /// </summary>
        public AdhocGrid ParentGrid { get; set; }

        public string AdhocTemplateName
        {
            get { return _adhocTemplateName; }
            set
            {
                _adhocTemplateName = value;
                RaisePropertyChanged(() => AdhocTemplateName);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// The grid's columns, which RadGridViewColumnsBinding keeps in the tab's grid.
        /// </summary>
        public ObservableCollection<ColumnDefinition> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Makes the template's columns, in their field order, the grid's columns.
        /// </summary>
        public void InitGridColumns(dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow)
        {
            _columns.Clear();
            foreach (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow column in templateRow.GetAdhocReportTemplateColumnRows().OrderBy(x => x.FieldOrder))
                _columns.Add(new ColumnDefinition { UniqueName = column.FieldName, Header = column.FieldName });
        }
    }
}
