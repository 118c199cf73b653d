/*
 * Sets up the root search view. It creates the Groups and AllMenuItems collections, exposes them
 * as dependency properties, and hands the same instances to the shared GridSearchViewModel, which
 * becomes the DataContext. Because the instances are shared, items added on either side show on
 * both; assigning a new collection to either property later does not reach the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls;
using gv = Telerik.Windows.Controls.GridView;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.AdhocReport;

using BRIVOVEX.Core.MVPVM.Searches.Utilities;
using System.Collections.ObjectModel;

namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Interaction logic for SearchesV.xaml
    /// </summary>
    public partial class SearchesV : UserControl
    {
        public SearchesV()
        {
            // The collections are set before InitializeComponent, so they already exist while the
            // XAML content is built.
            Groups = new ObservableCollection<GroupVM>();
            AllMenuItems = new ObservableCollection<MenuItemVM>();
            InitializeComponent();
            _vm = ViewModelLocator.GridSearch;
            _vm.Groups = Groups;
            _vm.AllMenuItems = AllMenuItems;
            this.DataContext = _vm;
        }
        /// <summary>
        /// Picks the first group if none is selected yet, so Groups must hold at least one item
        /// when the control loads without a selection.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_vm.SelectedGroup == null)
                _vm.SelectedGroup = _vm.Groups[0];

        }
        GridSearchViewModel _vm = null;
        public GridSearchViewModel GSVM { get { return _vm; } }


        #region Groups Dependency Property

        public ObservableCollection<GroupVM> Groups
        {
            get { return (ObservableCollection<GroupVM>)GetValue(GroupsProperty); }
            set { SetValue(GroupsProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback; the
        /// constructor supplies the starting collection.
        /// </summary>
        public static readonly DependencyProperty GroupsProperty =
                     DependencyProperty.Register("Groups",
                     typeof(ObservableCollection<GroupVM>),
                     typeof(SearchesV)
         );

        #endregion

        #region AllMenuItems Dependency Property

        public ObservableCollection<MenuItemVM> AllMenuItems
        {
            get { return (ObservableCollection<MenuItemVM>)GetValue(AllMenuItemsProperty); }
            set { SetValue(AllMenuItemsProperty, value); }
        }

        public static readonly DependencyProperty AllMenuItemsProperty =
                     DependencyProperty.Register("AllMenuItems",
                     typeof(ObservableCollection<MenuItemVM>),
                     typeof(SearchesV)
         );

        #endregion 

    }
}
