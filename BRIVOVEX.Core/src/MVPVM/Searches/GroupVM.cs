/*
 * Holds the data for one search group: its name, display order, menu items, tree items and grid
 * tabs, plus a link back to the grid search view model. Only ParentTreeItems, Tabs and SelectedTab
 * raise change notifications when set; the other setters just store the value.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    public class GroupVM : ViewModelBase
    {
        public string GroupName { get; set; }
        public int DisplayOrder { get; set; }

        GridSearchViewModel _gsvm;
        public GridSearchViewModel GridSearchVM { get { return _gsvm; } set { _gsvm = value; } }

        ObservableCollection<MenuItemVM> _menuItems;
        /// <summary>
        /// GroupTreeView registers for messages from the items in this collection when the group
        /// becomes its DataContext, so items added later are not registered.
        /// </summary>
        public ObservableCollection<MenuItemVM> MenuItems { get { return _menuItems; } set { _menuItems = value; } }

        ObservableCollection<TreeViewVM> _parentTreeItems;

        public ObservableCollection<TreeViewVM> ParentTreeItems
        {
            get { return _parentTreeItems; }
            set
            {
                _parentTreeItems = value;
                RaisePropertyChanged(() => ParentTreeItems);
            }
        }

        ObservableCollection<GridTabVM> _tabs;
        /// <summary>
        /// Created empty on first read, so it returns null only if null is assigned.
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

        GridTabVM _selectedTab = null;
        public GridTabVM SelectedTab { get { return _selectedTab; } set { _selectedTab = value; RaisePropertyChanged(() => SelectedTab); } }
    }
}
