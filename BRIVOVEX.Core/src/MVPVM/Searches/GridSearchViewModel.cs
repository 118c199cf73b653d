using BRIVOVEX.Core.AdhocReport;
using BRIVOVEX.Core.MVPVM.Searches.Utilities;
using BRIVOVEX.Core.Plugin;
using BRIVOVEX.Core.Utility;
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// A view model class to display an aggregate grid search window
    /// </summary>
    public class GridSearchViewModel :ViewModelBase
    {
        //declarations
        private ObservableCollection<GroupVM> _groups;
        private ObservableCollection<MenuItemVM> _allMenuItems;
        private GroupVM _selectedGroup;
        private MenuItemVM _selectedSectionItem;        
        
        /// <summary>
        /// Source of every template and report-details lookup; each call passes Cache.SessionToken.
        /// </summary>
        private IAdhocReport _adhocService;

        public GridSearchViewModel(IAdhocReport adhocService)
        {
            _adhocService = adhocService;
        }

        /// <summary>
        /// the menu groups
        /// </summary>
        public ObservableCollection<GroupVM> Groups
        {
            get { return _groups; }
            set
            {
                _groups = value;
                RaisePropertyChanged(() => Groups);
            }
        }

        /// <summary>
        /// the super-set collection of menu items; the items of a group are those whose Module matches its GroupName
        /// </summary>
        public ObservableCollection<MenuItemVM> AllMenuItems
        {
            get { return _allMenuItems; }
            set
            {
                _allMenuItems = value;
                RaisePropertyChanged(() => AllMenuItems);
            }
        }

        /// <summary>
        /// the selected group; switching groups clears the tabs of the previous group and loads the templates
        /// of the menu items of the new one
        /// </summary>
        public GroupVM SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // Tabs are cleared only on an actual change; setting the same group again skips
                // the clearing but still runs the loading below.
                if (_selectedGroup != value)
                {
                    if (_selectedGroup != null)
                    {
                        _selectedGroup.Tabs.Clear();
                        foreach (var item in _selectedGroup.MenuItems)
                        {
                            item.SelectedTab = null;
                            item.Tabs.Clear();
                        }
                    }
                }
                _selectedGroup = value;
                // value must not be null, since it is dereferenced here.
                _selectedGroup.GridSearchVM = this;

                if (_selectedGroup.MenuItems == null)
                    _selectedGroup.MenuItems = new ObservableCollection<MenuItemVM>();
                else
                {
                    // Restores the first menu item whose tree has an expanded node, writing the
                    // backing field directly so no search view is loaded.
                    MenuItemVM selected = _selectedGroup.MenuItems.SelectMany(x => x.Items, (x, y) => new { x, y }).Where(a => a.y.IsExpanded).Select(a => a.x).FirstOrDefault();

                    if (selected != null)
                        _selectedSectionItem = selected;
                }

                // AllMenuItems must be set before any group is selected; a group's items are those
                // whose Module equals its GroupName.
                foreach(MenuItemVM item in _allMenuItems.Where(x => x.Module == _selectedGroup.GroupName))
                {
                    // The first call per menu item fetches templates from the service; later calls
                    // only open tabs.
                    GetAdhocTemplates(item);

                }

                RaisePropertyChanged(() => SelectedGroup);
            }
        }

        /// <summary>
        /// the selected menu item; setting it loads its search view
        /// </summary>
        public MenuItemVM SelectedSectionItem
        {
            get { return _selectedSectionItem; }
            set
            {
                if (_selectedSectionItem != value)
                {

                    // Reassigning the current item does nothing.
                    LoadSearchView(value);
                }
            }
        }

        public void ShowSection(String adhocReportName)
        {

        }

        //get datasets from adhoc service layer

        private  async void LoadSearchView(MenuItemVM item)
        {
            // Set before the await so the getter returns the new item at once; the change
            // notification follows the queued work.
            _selectedSectionItem = item;



            // Because LoadView returns void, this await ends once LoadView has started its own
            // task, not after the templates are loaded.
            await

                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            if (item != null)
                                this.LoadView(item);

                        }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

            RaisePropertyChanged(() => SelectedSectionItem);
        }

        private  async void LoadView(MenuItemVM item)
        {
            try
            {
            await

                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                     
                            GetAdhocTemplates(item);

                        }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception)
            {
                // A first load that failed before its report node was added is retried on the next call.
                if (item.Items != null && item.Items.Count == 0)
                    item.Items = null;
            }
        }

        private void GetAdhocTemplates(MenuItemVM menuItem)
        {
            // A null Items marks a menu item whose templates have not been fetched yet.
            if (menuItem.Items == null)
            {
                menuItem.Items = new MTObservableCollection<TreeViewVM>();


                // One root node per report, with one child node per template row.
                TreeViewVM parentItem = ViewModelLocator.TreeView;
                parentItem.Init(this, this._selectedGroup, menuItem.AdhocReportName, menuItem.Header, false, false, true, menuItem.Header, menuItem.ImageSourcePath);
                menuItem.Templates = _adhocService.GetAllSearchTemplates(Cache.SessionToken, menuItem.AdhocReportName);
                menuItem.ReportDetails = _adhocService.GetReportDetailsByName(Cache.SessionToken, menuItem.AdhocReportName);

                foreach (dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow in menuItem.Templates.AdhocReportTemplate)
                {
                    TreeViewVM childItem = ViewModelLocator.TreeView;
                    childItem.Init(this, this._selectedGroup, menuItem.AdhocReportName, templateRow.Name, false, false, false, menuItem.Header, "");
                    parentItem.Items.Add(childItem);
                }

                menuItem.Items.Add(parentItem);

                // Runs only on the first load, so repeated calls add the menu item to the group
                // once.
                _selectedGroup.MenuItems.Add(menuItem);

                //the parent tree item of each menu item is also kept on the group
                if (_selectedGroup.ParentTreeItems == null)
                    _selectedGroup.ParentTreeItems = new ObservableCollection<TreeViewVM>();

                _selectedGroup.ParentTreeItems.Add(parentItem);
            }
            else
            {
                // Reads only the first root, which the first-load branch makes the report node.
                foreach (TreeViewVM item in menuItem.Items[0].Items)
                {
                        // Opens a tab for each template node that is loaded but not selected.
                        if (item.IsLoaded && !item.IsSelected)
                        {
                            // Skips templates that already have a tab, so repeated calls add no
                            // duplicates.
                            if (menuItem.Tabs.Where(x => x.AdhocTemplateName == item.AdhocTemplateName).Count() == 0)
                            {
                                GridTabVM t = ViewModelLocator.GridTab;
                                t.Init(this, this._selectedGroup, item.AdhocReportName, item.AdhocTemplateName, DataTypes.GridEnumerations.TabType.Grid, menuItem.Header);
                                t.TemplateDataSet = menuItem.Templates;
                                menuItem.Tabs.Add(t);
                                // The tab is kept on both the menu item and the group; switching
                                // groups clears both.
                                this._selectedGroup.Tabs.Add(t);

                                // FirstOrDefault yields null when no template row has this name.
                                dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow =
                                    menuItem.Templates.AdhocReportTemplate.Where(x => x.Name == item.AdhocTemplateName).FirstOrDefault();

                             

                                // The name check above makes this the tab just added.
                                GridTabVM tab = menuItem.Tabs.Where(x => x.AdhocTemplateName == item.AdhocTemplateName).FirstOrDefault();

                                //get list of columns from db when tab is selected
                                tab.InitGridColumns(templateRow);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Our implementation of adding a new tab; the GridSearchVM instance is expecting this method as an API.
        /// </summary>
        /// <param name="reportName">this is the AdhocReport actually handled by a given search control; although the template is new, it
        /// will share its dataset with the existing tabs</param>
        /// <param name="templateName">this is the AdhocReportTemplate that is the user's "start" for displaying predefined Columns</param>
        /// <param name="header">this is the tab header to display</param>
        /// <param name="setIsSelected">true to switch display automatically to the tab</param>
        public void AddTab(String reportName, String templateName, String header, bool setIsSelected)
        {
            GridTabVM newTab = ViewModelLocator.GridTab;
            newTab.Init(this, this._selectedGroup, reportName, templateName, DataTypes.GridEnumerations.TabType.Grid, header);
            // SelectedSectionItem must be set before a tab is added.
            newTab.TemplateDataSet = SelectedSectionItem.Templates;  //this is the main adhoc template root point; the templates for the new tab will share this dataset
            if (setIsSelected)
                newTab.IsSelected = true;


            // The tab joins the menu item only when the header matches its Header; it always joins
            // the group.
            if (this._selectedSectionItem.Header == header)
                this._selectedSectionItem.Tabs.Add(newTab);

            this._selectedGroup.Tabs.Add(newTab);
        }
    }
}
