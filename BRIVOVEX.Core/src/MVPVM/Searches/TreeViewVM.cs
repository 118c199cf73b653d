using System.Collections.ObjectModel;
using System.Linq;
using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.Utility;
using GalaSoft.MvvmLight;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// A node of a menu item's search tree: the report node (IsParent) with one child node per saved
    /// search template. A template node is Loaded while its grid tab is open.
    /// </summary>
    public class TreeViewVM : ViewModelBase
    {
        private GridSearchViewModel _gridSearchVM;
        private GroupVM _group;
        private bool _isExpanded;
        private bool _isLoaded;
        private bool _isSelected;
        private ObservableCollection<TreeViewVM> _items = new ObservableCollection<TreeViewVM>();

        /// <summary>
        /// text is the node's template name (the menu item's header for the report node).
        /// </summary>
        public void Init(GridSearchViewModel gridSearchVM, GroupVM group, string reportName, string text, bool isExpanded, bool isSelected, bool isParent, string header, string imagePath)
        {
            _gridSearchVM = gridSearchVM;
            _group = group;
            AdhocReportName = reportName;
            AdhocTemplateName = text;
            _isExpanded = isExpanded;
            _isSelected = isSelected;
            IsParent = isParent;
            Header = header;
            ImagePath = imagePath;
        }

        public ObservableCollection<TreeViewVM> Items
        {
            get { return _items; }
        }

        public string AdhocReportName { get; private set; }
        public string AdhocTemplateName { get; private set; }
        public bool IsParent { get; private set; }
        public string Header { get; private set; }
        public string ImagePath { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(() => IsExpanded);
            }
        }

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set
            {
                _isLoaded = value;
                RaisePropertyChanged(() => IsLoaded);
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
        /// Deletes this node's search template on the server, then drops it from the menu item's
        /// templates and from the report node.
        /// </summary>
        public void DeleteSearchTemplate()
        {
            MenuItemVM menuItem = _group.MenuItems.First(x => x.AdhocReportName == AdhocReportName);
            dsdAdhocReportTemplate.AdhocReportTemplateRow template = menuItem.Templates.AdhocReportTemplate.First(x => x.Name == AdhocTemplateName);

            WCF.Create<IAdhocReport>().DeleteTemplate(Cache.SessionToken, template.AdhocReportTemplateID);

            template.Delete();
            menuItem.Templates.AcceptChanges();
            menuItem.Items[0].Items.Remove(this);
        }
    }
}
