// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>XAML: x:Name, DockPanel.Dock, RadMenuItem children; code: Items (Insert, Count, enumeration).</summary>
    public class RadMenu : Menu
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }
    }

    /// <summary>
    /// Click here is typed RadRoutedEventHandler (the viewer's handlers take RadRoutedEventArgs and
    /// read e.Source), so it hides MenuItem.Click. It is raised after MenuItem's own click handling
    /// (which runs the item's Command) and goes to the clicked item only.
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        public static new readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Direct, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }
    }

    /// <summary>Code adds, removes and enumerates its toolbars through Items.</summary>
    public class RadToolBarTray : ToolBarTray
    {
        public Collection<System.Windows.Controls.ToolBar> Items
        {
            get { return ToolBars; }
        }
    }

    /// <summary>Name, Band, BandIndex and Items, all from ToolBar.</summary>
    public class RadToolBar : System.Windows.Controls.ToolBar
    {
    }

    public class RadToolBarSeparator : Separator
    {
    }

    /// <summary>x:Name and RadTabItem children.</summary>
    public class RadTabControl : TabControl
    {
    }

    /// <summary>x:Name, Header.</summary>
    public class RadTabItem : TabItem
    {
    }

    /// <summary>Header (property element), content, IsExpanded.</summary>
    public class RadExpander : Expander
    {
    }

    /// <summary>Declared in XAML with x:Name and DockPanel.Dock only.</summary>
    public class RadOutlookBar : TabControl
    {
    }

    /// <summary>
    /// A hierarchical list (HierarchicalDataTemplate items) with multiple selection. XAML: SelectionMode,
    /// ItemsSource, ItemTemplate, ItemContainerStyle (TargetType RadPanelBarItem), ItemDoubleClick.
    /// Code: ItemContainerGenerator.ContainerFromItem as RadPanelBarItem, SelectedItems (LINQ, Clear).
    /// Selecting an item with Ctrl held adds it to SelectedItems in Multiple/Extended mode; a plain
    /// click makes it the only selected item.
    /// </summary>
    public class RadPanelBar : System.Windows.Controls.TreeView
    {
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(RadPanelBar), new PropertyMetadata(SelectionMode.Single));

        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private bool _syncing;

        public RadPanelBar()
        {
            _selectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        public event RadRoutedEventHandler ItemDoubleClick;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadPanelBarItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadPanelBarItem;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            if (_syncing || e.NewValue == null)
                return;
            _syncing = true;
            bool add = SelectionMode != SelectionMode.Single && (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (!add)
                _selectedItems.Clear();
            if (!_selectedItems.Contains(e.NewValue))
                _selectedItems.Add(e.NewValue);
            _syncing = false;
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncing || e.Action != NotifyCollectionChangedAction.Reset)
                return;
            // Clear() from code: drop the tree's own selection too.
            var selected = FindContainer(this, SelectedItem);
            if (selected != null)
                selected.IsSelected = false;
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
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

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var item = FindAncestor<RadPanelBarItem>(e.OriginalSource as DependencyObject);
            var handler = ItemDoubleClick;
            if (item != null && handler != null)
                handler(this, new RadRoutedEventArgs(null, item));
        }

        internal static T FindAncestor<T>(DependencyObject d) where T : DependencyObject
        {
            while (d != null && !(d is T))
                d = d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            return (T)d;
        }
    }

    /// <summary>IsExpanded; also the TargetType of the panel bar's item container styles.</summary>
    public class RadPanelBarItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadPanelBarItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadPanelBarItem;
        }
    }

    /// <summary>Event data of RadWindow.PreviewClosed; setting Cancel keeps the window open.</summary>
    public class WindowPreviewClosedEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The MDI presenter finds its enclosing RadWindow and hooks PreviewClosed to ask each open
    /// screen before the window closes. PreviewClosed is raised from Window.OnClosing.
    /// </summary>
    public class RadWindow : Window
    {
        public event EventHandler<WindowPreviewClosedEventArgs> PreviewClosed;

        protected override void OnClosing(CancelEventArgs e)
        {
            var handler = PreviewClosed;
            if (handler != null)
            {
                var args = new WindowPreviewClosedEventArgs();
                handler(this, args);
                if (args.Cancel)
                    e.Cancel = true;
            }
            base.OnClosing(e);
        }
    }
}

namespace Telerik.Windows.Controls.Animation
{
    /// <summary>
    /// The light popup viewer switches animation off on RadExpander and RadPanelBarItem elements.
    /// The stand-in controls do not animate, so the value is only stored.
    /// </summary>
    public static class AnimationManager
    {
        public static readonly DependencyProperty IsAnimationEnabledProperty =
            DependencyProperty.RegisterAttached("IsAnimationEnabled", typeof(bool), typeof(AnimationManager), new PropertyMetadata(true));

        public static void SetIsAnimationEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsAnimationEnabledProperty, value);
        }
    }
}
