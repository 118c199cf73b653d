/*
 * Converters that turn WPF and Telerik values into plain objects for view models. The
 * IValueConverter types map a bool to a grid scroll mode and an operator string to a visibility,
 * and their ConvertBack throws. The IEventArgsConverter types take the RadGridView or RadDocking
 * as the converter parameter and return snapshots of its columns, group or sort descriptors, or
 * its data context. TabClosedConverter instead edits the view models directly when a docked pane
 * closes and always returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using System.Data;
using System.Windows;
using Telerik.Windows.Data;
using System.Security.Cryptography;
using BRIVOVEX.Core.MVPVM.Searches.DataTypes;

namespace BRIVOVEX.Core.MVPVM.Searches.Utilities.Converters 
{
    public class BoolToTelerikDeferredScrolling : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                // True maps to Immediate; false, null or any non-bool falls through to Deferred.
                return ((bool)value == true ? ScrollUpdateMode.Immediate : ScrollUpdateMode.Deferred);
            }
            return ScrollUpdateMode.Deferred;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class CmdParameterPassthroughConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The shallow copy hands the command its own array; the elements themselves are shared
            // with the binding.
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    public class GridColumnReorderedConverter : IEventArgsConverter
    {
        public object Convert(object value, object parameter)
        {
            // The parameter must be the grid: another type throws InvalidCastException, null
            // yields an empty collection, and the event args in value are ignored.
            RadGridView grid = (RadGridView)parameter;
            ObservableCollection<ColumnDefinition> cols = new ObservableCollection<ColumnDefinition>();
            if (grid != null)
            {
                foreach (var col in grid.Columns)
                {
                    // Each definition snapshots the column at this moment, including its current
                    // DisplayIndex; a column whose Header is null makes this throw.
                    ColumnDefinition def = new ColumnDefinition()
                    {
                        Header = col.Header.ToString(),
                        IsVisible = col.IsVisible,
                        UniqueName = col.UniqueName,
                        Tag = col.Tag,
                        DisplayIndex = col.DisplayIndex
                    };
                    cols.Add(def);
                }
            }
            return cols;
        }
    }
    public class GridGroupedConverter : IEventArgsConverter
    {
        public object Convert(object value, object parameter)
        {
            RadGridView grid = (RadGridView)parameter;
            ObservableCollection<GroupDefinition> groups = new ObservableCollection<GroupDefinition>();
            if (grid != null)
            {
                // The foreach casts every descriptor, so any group descriptor that is not a
                // ColumnGroupDescriptor throws InvalidCastException.
                foreach (ColumnGroupDescriptor group in grid.GroupDescriptors)
                {
                    GroupDefinition def = new GroupDefinition()
                    {
                        SortDirection = group.SortDirection,
                        Column = new ColumnDefinition() { UniqueName = group.Column.UniqueName },
                        DisplayContent = ((GroupDescriptorBase)group).DisplayContent
                    };
                    groups.Add(def);
                }
            }
            return groups;
        }
    }
    public class GridMouseDoubleClickConverter : IEventArgsConverter
    {
        public object Convert(object value, object parameter)
        {
            RadGridView grid = (RadGridView)parameter;
            // Requires a non-null grid whose DataContext is a GridTabVM; that view model itself is
            // returned.
            var obj = (GridTabVM)grid.DataContext;
            return obj;
        }
    }
    public class GridSortedConverter : IEventArgsConverter
    {
        public object Convert(object value, object parameter)
        {
            RadGridView grid = (RadGridView)parameter;
            ObservableCollection<SortDefinition> sortDef = new ObservableCollection<SortDefinition>();
            if (grid != null)
            {
                // With no sort descriptors the result is an empty collection, meaning the grid is
                // unsorted.
                if (grid.SortDescriptors.Count > 0)
                {
                    foreach (ColumnSortDescriptor sort in grid.SortDescriptors)
                    {
                        SortDefinition def = new SortDefinition()
                        {
                            SortDirection = sort.SortDirection,
                            Column = new ColumnDefinition() { UniqueName = sort.Column.UniqueName },

                        };
                        sortDef.Add(def);
                    }
                }
                else
                {
                    sortDef.Clear();
                }
            }
            return sortDef;
        }
    }

    public class SmartFilterValueVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                string strVal = value.ToString();
                // Only the text "between" in any casing shows the element; every other operator,
                // including null, collapses it.
                if (strVal.ToLower() == "between") return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TabClosedConverter : IEventArgsConverter
    {
        public object Convert(object value, object parameter)
        {
            // The parameter must be the RadDocking and value its StateChangeEventArgs; only the
            // first pane in the args is handled.
            RadDocking dock = (RadDocking)parameter;
            Telerik.Windows.Controls.Docking.StateChangeEventArgs args = (Telerik.Windows.Controls.Docking.StateChangeEventArgs)value;
            var pane = args.Panes.FirstOrDefault();
            if (dock != null && pane != null)
            {
                var panes = (ObservableCollection<GridTabVM>)dock.PanesSource;
                // The tab view model is matched by AdhocTemplateName equal to the pane's header
                // text.
                GridTabVM paneToRemove = panes.Where(p => p.AdhocTemplateName == pane.Header.ToString()).FirstOrDefault();             
                GroupVM group = (GroupVM)dock.DataContext;
                MenuItemVM menu = group.MenuItems.Where(x => x.Tabs.Contains(paneToRemove)).FirstOrDefault();
                // Without both the tab and the menu item owning it there is nothing to update.
                if (paneToRemove == null || menu == null)
                    return null;
                // Requires menu.Items to have at least one entry; the matching tree node under its
                // first entry is cleared of selection and loaded state.
                TreeViewVM tree = menu.Items[0].Items.Where(x => x.AdhocTemplateName == paneToRemove.AdhocTemplateName).FirstOrDefault();
                if (tree != null)
                {
                    tree.IsSelected = false;
                    tree.IsLoaded = false;
                }
                if (paneToRemove != null)
                {
                    try
                    {
                        // The tab is removed both from its menu item's list and from the docking's
                        // pane source.
                        menu.Tabs.Remove(paneToRemove);
                        panes.Remove(paneToRemove);
                        // Once no child under the first entry is both loaded and selected, that
                        // entry is collapsed.
                        if (menu.Items[0].Items.Where(x => x.IsLoaded == true && x.IsSelected == true).Count() == 0)
                        {
                            menu.Items[0].IsExpanded = false;
                        }
                        int cnt = group.Tabs.Where(x => x.IsSelected == true).Count();
                        // Clearing SelectedTab when no tab in the group is selected leaves no
                        // stale selection; any exception in these steps is discarded.
                        if (cnt == 0)
                            group.SelectedTab = null;
                    }
                    catch(Exception)
                    {
                    }
                }
            }
            return null;
        }
    }
}
