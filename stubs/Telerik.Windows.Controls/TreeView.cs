// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A TreeView. XAML: ItemsSource, ItemTemplate, SelectionMode, Selected, PreviewSelectionChanged,
    /// Loaded. Code: SelectedItem (read and set), SelectedItems.Count, IsVirtualizing,
    /// GetItemByPath(string).
    /// PreviewSelectionChanged is raised when the selection moves; a handler that sets Handled puts
    /// the selection back where it was, and then Selected is not raised.
    /// </summary>
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(RadTreeView), new PropertyMetadata(SelectionMode.Single));

        public static readonly RoutedEvent PreviewSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("PreviewSelectionChanged", RoutingStrategy.Direct, typeof(SelectionChangedEventHandler), typeof(RadTreeView));

        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private bool _reverting;

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>Unlike TreeView.SelectedItem this can be set: the item's container is selected.</summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                if (value == null)
                {
                    var current = FindContainer(this, base.SelectedItem);
                    if (current != null)
                        current.IsSelected = false;
                    return;
                }
                var container = FindContainer(this, value);
                if (container != null)
                    container.IsSelected = true;
            }
        }

        public bool IsVirtualizing
        {
            get { return VirtualizingStackPanel.GetIsVirtualizing(this); }
            set { VirtualizingStackPanel.SetIsVirtualizing(this, value); }
        }

        public event RadRoutedEventHandler Selected;

        public event SelectionChangedEventHandler PreviewSelectionChanged
        {
            add { AddHandler(PreviewSelectionChangedEvent, value); }
            remove { RemoveHandler(PreviewSelectionChangedEvent, value); }
        }

        /// <summary>
        /// Finds an item by a path of '\'-separated segments, one per level, each matched against
        /// the item's TextSearch text, its header, or the data item's ToString().
        /// Only realised containers are searched.
        /// </summary>
        public RadTreeViewItem GetItemByPath(string path)
        {
            if (path == null)
                return null;
            ItemsControl level = this;
            RadTreeViewItem found = null;
            foreach (string segment in path.Split('\\'))
            {
                found = null;
                foreach (object item in level.Items)
                {
                    var container = level.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;
                    if (container != null && segment == TextOf(container, item))
                    {
                        found = container;
                        break;
                    }
                }
                if (found == null)
                    return null;
                level = found;
            }
            return found;
        }

        private static string TextOf(RadTreeViewItem container, object item)
        {
            string text = TextSearch.GetText(container);
            if (!string.IsNullOrEmpty(text))
                return text;
            if (container.Header != null && !(container.Header is DependencyObject) && container.Header != item)
                return container.Header.ToString();
            return item == null ? null : item.ToString();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            if (!_reverting)
            {
                var removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
                var added = e.NewValue == null ? new object[0] : new[] { e.NewValue };
                var preview = new SelectionChangedEventArgs(PreviewSelectionChangedEvent, removed, added);
                RaiseEvent(preview);
                if (preview.Handled && e.OldValue != null)
                {
                    var old = FindContainer(this, e.OldValue);
                    if (old != null)
                    {
                        _reverting = true;
                        old.IsSelected = true;
                        _reverting = false;
                        return;
                    }
                }
            }
            base.OnSelectedItemChanged(e);
            if (_reverting)
                return;
            _selectedItems.Clear();
            if (e.NewValue != null)
            {
                _selectedItems.Add(e.NewValue);
                var handler = Selected;
                if (handler != null)
                    handler(this, new RadRoutedEventArgs(null, FindContainer(this, e.NewValue) ?? (object)this));
            }
        }

        internal static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (item == null)
                return null;
            var direct = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (direct != null)
                return direct;
            foreach (object child in parent.Items)
            {
                var container = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                var found = container == null ? null : FindContainer(container, item);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>IsExpanded, IsSelected, DataContext; BRIVOVEX registers a class handler for Mouse.MouseDownEvent on it.</summary>
    public class RadTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    /// <summary>The value BRIVOVEX sets through TreeViewPanel.VirtualizationModeProperty.</summary>
    public enum VirtualizationMode
    {
        Recycling
    }

    /// <summary>
    /// BRIVOVEX sets the attached VirtualizationModeProperty on its trees. On the stand-in tree it
    /// sets WPF's own VirtualizingStackPanel.VirtualizationMode to Recycling.
    /// </summary>
    public class TreeViewPanel : VirtualizingStackPanel
    {
        public static readonly DependencyProperty VirtualizationModeProperty =
            DependencyProperty.RegisterAttached("VirtualizationMode", typeof(VirtualizationMode?), typeof(TreeViewPanel),
                new PropertyMetadata(null, OnVirtualizationModeChanged));

        private static void OnVirtualizationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemsControl && e.NewValue != null)
                VirtualizingStackPanel.SetVirtualizationMode(d, System.Windows.Controls.VirtualizationMode.Recycling);
        }
    }
}
