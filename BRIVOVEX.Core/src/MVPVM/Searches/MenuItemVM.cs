/*
 * Holds the data for one report entry within a group: display header, the report name used to
 * match edit messages, image path, module, its search templates as tree items, and the template
 * and detail datasets. Templates, SelectedTab and Tabs raise change notifications when set; the
 * other setters just store the value.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.MVPVM.Searches.Utilities;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    public class MenuItemVM : ViewModelBase
    {
        public string Header { get; set; }
        /// <summary>
        /// GroupTreeView compares an EditSearchVM's AdhocReportName with this value to find the
        /// Header shown in dialog captions.
        /// </summary>
        public string AdhocReportName { get; set; }
        public string ImageSourcePath { get; set; }
        public string Module { get; set; }

        /// <summary>
        /// Search templates
        /// </summary>
        public MTObservableCollection<TreeViewVM> Items { get; set; }

        ObservableCollection<GridTabVM> _tabs;

        dsdAdhocReportTemplate _templates;
        public dsdAdhocReportTemplate Templates
        {
            get { return _templates; }
            set { _templates = value; RaisePropertyChanged(() => Templates); }
        }

        /// <summary>
        /// Adhoc Report Details (i.e. ColumnDetails, Grouping, Member Formulas, etc)
        /// </summary>
        public dsdAdhocReportDetails ReportDetails { get; set; }

        GridTabVM _selectedTab = null;
        public GridTabVM SelectedTab { get { return _selectedTab; } set { _selectedTab = value; RaisePropertyChanged(() => SelectedTab); } }

        /// <summary>
        /// Created empty on first read, so callers can add tabs without a null check unless null is
        /// assigned.
        /// </summary>
        public ObservableCollection<GridTabVM> Tabs
        {
            get
            {
                if (_tabs == null)
                    _tabs = new ObservableCollection<GridTabVM>();
                return _tabs;

            }
            set
            {
                _tabs = value;
                RaisePropertyChanged(() => Tabs);
            }
        }
    }
}
