// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.
//
// How BRIVOVEX uses docking: RadDocking holds RadSplitContainers (Items, and DocumentHost), each
// holding RadPaneGroups holding RadPanes. Screens close a pane by setting IsHidden = true and read
// IsHidden back: PreviewClose may refuse (Handled = true) and IsHidden then stays false; otherwise
// Close follows. ActivePane and ActivePaneChanged follow the selected pane. pane.Parent is the group.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// XAML: x:Name, RadSplitContainer children, DocumentHost, ActivePaneChanged, Close, PreviewClose.
    /// Code: Items, Panes, ActivePane, PanesSource, DataContext, SetSerializationTag. Split containers
    /// are docked round the edges by their InitialPosition; the DocumentHost fills the middle.
    /// </summary>
    public class RadDocking : ItemsControl
    {
        private static readonly ItemsPanelTemplate DefaultPanel = StubTemplates.Panel(typeof(DockingPanel));

        public static readonly DependencyProperty DocumentHostProperty =
            DependencyProperty.Register("DocumentHost", typeof(object), typeof(RadDocking), new PropertyMetadata(null, OnDocumentHostChanged));

        public static readonly DependencyProperty PanesSourceProperty =
            DependencyProperty.Register("PanesSource", typeof(IEnumerable), typeof(RadDocking), new PropertyMetadata(null));

        public static readonly DependencyProperty SerializationTagProperty =
            DependencyProperty.RegisterAttached("SerializationTag", typeof(string), typeof(RadDocking), new PropertyMetadata(null));

        private RadPane _activePane;

        public RadDocking()
        {
            ItemsPanel = DefaultPanel;
        }

        public object DocumentHost
        {
            get { return GetValue(DocumentHostProperty); }
            set { SetValue(DocumentHostProperty, value); }
        }

        /// <summary>Stored; the stand-in builds no panes from it (BRIVOVEX reads it back in a converter).</summary>
        public IEnumerable PanesSource
        {
            get { return (IEnumerable)GetValue(PanesSourceProperty); }
            set { SetValue(PanesSourceProperty, value); }
        }

        /// <summary>Tags a pane for layout saving; stored only.</summary>
        public static void SetSerializationTag(DependencyObject element, string value)
        {
            element.SetValue(SerializationTagProperty, value);
        }

        /// <summary>Every pane in the split containers and the DocumentHost, hidden ones included (a snapshot).</summary>
        public IEnumerable<RadPane> Panes
        {
            get
            {
                var panes = new List<RadPane>();
                foreach (object item in Items)
                    CollectPanes(item, panes);
                CollectPanes(DocumentHost, panes);
                return panes;
            }
        }

        public RadPane ActivePane
        {
            get { return _activePane; }
            set
            {
                if (_activePane == value)
                    return;
                var old = _activePane;
                _activePane = value;
                if (old != null)
                    old.SetCurrentValue(RadPane.IsActiveProperty, false);
                if (value != null)
                    value.SetCurrentValue(RadPane.IsActiveProperty, true);
                var handler = ActivePaneChanged;
                if (handler != null)
                    handler(this, new ActivePangeChangedEventArgs(value));
            }
        }

        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;
        public event EventHandler<StateChangeEventArgs> PreviewClose;
        public event EventHandler<StateChangeEventArgs> Close;

        internal bool ConfirmClose(RadPane pane)
        {
            var handler = PreviewClose;
            if (handler == null)
                return true;
            var args = new StateChangeEventArgs(new[] { pane });
            handler(this, args);
            return !args.Handled;
        }

        internal void RaiseClose(RadPane pane)
        {
            var handler = Close;
            if (handler != null)
                handler(this, new StateChangeEventArgs(new[] { pane }));
        }

        internal static RadDocking FindDocking(DependencyObject element)
        {
            while (element != null && !(element is RadDocking))
                element = LogicalTreeHelper.GetParent(element) ?? (element is Visual ? VisualTreeHelper.GetParent(element) : null);
            return (RadDocking)element;
        }

        private static void CollectPanes(object node, List<RadPane> panes)
        {
            var pane = node as RadPane;
            if (pane != null)
            {
                panes.Add(pane);
                return;
            }
            if (node is RadSplitContainer || node is RadPaneGroup)
                foreach (object child in ((ItemsControl)node).Items)
                    CollectPanes(child, panes);
        }

        private static void OnDocumentHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var docking = (RadDocking)d;
            if (e.OldValue != null)
                docking.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null)
                docking.AddLogicalChild(e.NewValue);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new List<object>();
                var baseChildren = base.LogicalChildren;
                if (baseChildren != null)
                    while (baseChildren.MoveNext())
                        children.Add(baseChildren.Current);
                if (DocumentHost != null)
                    children.Add(DocumentHost);
                return children.GetEnumerator();
            }
        }

        /// <summary>Docks the split containers by InitialPosition and shows the DocumentHost in what is left.</summary>
        private sealed class DockingPanel : Panel
        {
            private readonly ContentPresenter _host = new ContentPresenter();
            private RadDocking _owner;

            public DockingPanel()
            {
                AddVisualChild(_host);
            }

            protected override int VisualChildrenCount
            {
                get { return base.VisualChildrenCount + 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return index < base.VisualChildrenCount ? base.GetVisualChild(index) : _host;
            }

            private void Attach()
            {
                if (_owner != null)
                    return;
                _owner = ItemsControl.GetItemsOwner(this) as RadDocking;
                if (_owner != null)
                    _host.SetBinding(ContentPresenter.ContentProperty, new Binding("DocumentHost") { Source = _owner });
            }

            private static DockState Position(UIElement child)
            {
                var container = child as RadSplitContainer;
                return container == null ? DockState.DockedLeft : container.InitialPosition;
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                Attach();
                double usedWidth = 0, usedHeight = 0, maxWidth = 0, maxHeight = 0;
                foreach (UIElement child in InternalChildren)
                {
                    // A side without an explicit size gets at most a third of the room.
                    var position = Position(child);
                    var element = child as FrameworkElement;
                    double width = Math.Max(0, availableSize.Width - usedWidth);
                    double height = Math.Max(0, availableSize.Height - usedHeight);
                    bool horizontal = position == DockState.DockedTop || position == DockState.DockedBottom;
                    if (horizontal && element != null && double.IsNaN(element.Height))
                        height = Math.Min(height, availableSize.Height / 3);
                    if (!horizontal && element != null && double.IsNaN(element.Width))
                        width = Math.Min(width, availableSize.Width / 3);
                    child.Measure(new Size(width, height));
                    var desired = child.DesiredSize;
                    if (position == DockState.DockedTop || position == DockState.DockedBottom)
                    {
                        maxWidth = Math.Max(maxWidth, usedWidth + desired.Width);
                        usedHeight += desired.Height;
                    }
                    else
                    {
                        maxHeight = Math.Max(maxHeight, usedHeight + desired.Height);
                        usedWidth += desired.Width;
                    }
                }
                _host.Measure(new Size(Math.Max(0, availableSize.Width - usedWidth), Math.Max(0, availableSize.Height - usedHeight)));
                maxWidth = Math.Max(maxWidth, usedWidth + _host.DesiredSize.Width);
                maxHeight = Math.Max(maxHeight, usedHeight + _host.DesiredSize.Height);
                return new Size(maxWidth, maxHeight);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                var rest = new Rect(finalSize);
                foreach (UIElement child in InternalChildren)
                {
                    var desired = child.DesiredSize;
                    switch (Position(child))
                    {
                        case DockState.DockedTop:
                            child.Arrange(new Rect(rest.X, rest.Y, rest.Width, Math.Min(desired.Height, rest.Height)));
                            rest = new Rect(rest.X, rest.Y + Math.Min(desired.Height, rest.Height), rest.Width, Math.Max(0, rest.Height - desired.Height));
                            break;
                        case DockState.DockedBottom:
                            double h = Math.Min(desired.Height, rest.Height);
                            child.Arrange(new Rect(rest.X, rest.Bottom - h, rest.Width, h));
                            rest = new Rect(rest.X, rest.Y, rest.Width, rest.Height - h);
                            break;
                        case DockState.DockedLeft:
                            child.Arrange(new Rect(rest.X, rest.Y, Math.Min(desired.Width, rest.Width), rest.Height));
                            rest = new Rect(rest.X + Math.Min(desired.Width, rest.Width), rest.Y, Math.Max(0, rest.Width - desired.Width), rest.Height);
                            break;
                        default: // DockedRight, FloatingOnly
                            double w = Math.Min(desired.Width, rest.Width);
                            child.Arrange(new Rect(rest.Right - w, rest.Y, w, rest.Height));
                            rest = new Rect(rest.X, rest.Y, rest.Width - w, rest.Height);
                            break;
                    }
                }
                _host.Arrange(rest);
                return finalSize;
            }
        }
    }

    /// <summary>Items (RadPaneGroups), InitialPosition, Width/Height. Its groups are stacked.</summary>
    public class RadSplitContainer : ItemsControl
    {
        private static readonly ItemsPanelTemplate DefaultPanel = StubTemplates.Panel(typeof(UniformGrid));

        public static readonly DependencyProperty InitialPositionProperty =
            DependencyProperty.Register("InitialPosition", typeof(DockState), typeof(RadSplitContainer),
                new FrameworkPropertyMetadata(DockState.DockedLeft, FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public RadSplitContainer()
        {
            ItemsPanel = DefaultPanel;
        }

        public DockState InitialPosition
        {
            get { return (DockState)GetValue(InitialPositionProperty); }
            set { SetValue(InitialPositionProperty, value); }
        }
    }

    /// <summary>
    /// A TabControl of RadPanes: Items, SelectedItem, Focus(), AddItem(pane, DockPosition). Selecting
    /// a pane makes it the docking's ActivePane.
    /// </summary>
    public class RadPaneGroup : TabControl
    {
        /// <summary>Adds the pane to this group and selects it (Center is the only position BRIVOVEX passes).</summary>
        public void AddItem(RadPane pane, DockPosition dockPosition)
        {
            Items.Add(pane);
            pane.IsSelected = true;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadPane;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadPane();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var pane = SelectedItem as RadPane;
            var docking = RadDocking.FindDocking(this);
            if (pane != null && docking != null)
                docking.ActivePane = pane;
        }
    }

    /// <summary>
    /// A TabItem. Header, Content, IsSelected (and the static HeaderProperty/IsSelectedProperty) come
    /// from TabItem; added: Title, IsHidden, IsPinned, IsActive, CanUserClose, CanUserPin, CanFloat,
    /// CanDockInDocumentHost, RemoveFromParent(). The Can* flags are stored only.
    /// </summary>
    public class RadPane : TabItem
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(RadPane), new PropertyMetadata(null));

        public static readonly DependencyProperty IsHiddenProperty =
            DependencyProperty.Register("IsHidden", typeof(bool), typeof(RadPane), new PropertyMetadata(false, OnIsHiddenChanged, CoerceIsHidden));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(RadPane), new PropertyMetadata(false, OnIsActiveChanged));

        public static readonly DependencyProperty IsPinnedProperty =
            DependencyProperty.Register("IsPinned", typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        public RadPane()
        {
            CanUserClose = true;
            CanUserPin = true;
            CanFloat = true;
            CanDockInDocumentHost = true;
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Setting it to true closes the pane: the docking's PreviewClose is raised first and, if a
        /// handler sets Handled, the value stays false. Otherwise the pane collapses and Close follows.
        /// </summary>
        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>Stored only.</summary>
        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        public bool CanUserClose { get; set; }
        public bool CanUserPin { get; set; }
        public bool CanFloat { get; set; }
        public bool CanDockInDocumentHost { get; set; }

        /// <summary>Takes the pane out of its group.</summary>
        public void RemoveFromParent()
        {
            var group = Parent as ItemsControl ?? ItemsControl.ItemsControlFromItemContainer(this);
            if (group != null)
                group.Items.Remove(this);
        }

        private static object CoerceIsHidden(DependencyObject d, object value)
        {
            var pane = (RadPane)d;
            if ((bool)value && !pane.IsHidden)
            {
                var docking = RadDocking.FindDocking(pane);
                if (docking != null && !docking.ConfirmClose(pane))
                    return false;
            }
            return value;
        }

        private static void OnIsHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = (RadPane)d;
            bool hidden = (bool)e.NewValue;
            pane.Visibility = hidden ? Visibility.Collapsed : Visibility.Visible;
            if (!hidden)
                return;
            var group = ItemsControl.ItemsControlFromItemContainer(pane) as Selector;
            if (pane.IsSelected && group != null)
            {
                var next = group.Items.OfType<RadPane>().FirstOrDefault(p => p != pane && !p.IsHidden);
                if (next != null)
                    next.IsSelected = true;
                else
                    group.SelectedIndex = -1;
            }
            var docking = RadDocking.FindDocking(pane);
            if (docking != null)
                docking.RaiseClose(pane);
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = (RadPane)d;
            if (!(bool)e.NewValue)
                return;
            var docking = RadDocking.FindDocking(pane);
            if (docking != null)
                docking.ActivePane = pane;
        }
    }

    /// <summary>A pane of the document host (XAML: x:Name, CanUserClose, CanFloat).</summary>
    public class RadDocumentPane : RadPane
    {
    }
}

namespace Telerik.Windows.Controls.Docking
{
    /// <summary>Where a split container docks (RadSplitContainer.InitialPosition; BRIVOVEX's DOCKINFO.DockPosition).</summary>
    public enum DockState
    {
        DockedLeft,
        DockedRight,
        DockedTop,
        DockedBottom,
        FloatingOnly
    }

    /// <summary>Position argument of RadPaneGroup.AddItem.</summary>
    public enum DockPosition
    {
        Center
    }

    /// <summary>Event data of PreviewClose and Close: the panes; Handled (on PreviewClose) refuses the close.</summary>
    public class StateChangeEventArgs : RadRoutedEventArgs
    {
        internal StateChangeEventArgs(IEnumerable<RadPane> panes)
        {
            Panes = panes;
        }

        public IEnumerable<RadPane> Panes { get; private set; }
    }

    /// <summary>Event data of ActivePaneChanged (the type name is spelt as BRIVOVEX spells it).</summary>
    public class ActivePangeChangedEventArgs : EventArgs
    {
        internal ActivePangeChangedEventArgs(RadPane newPane)
        {
            NewPane = newPane;
        }

        public RadPane NewPane { get; private set; }
    }

    /// <summary>
    /// Builds panes for the items of RadDocking.PanesSource. BRIVOVEX overrides the three methods
    /// and calls the base versions. (Nothing in BRIVOVEX's code or XAML attaches a factory to a
    /// docking, so the stand-in docking does not call them itself.)
    /// </summary>
    public class DockingPanesFactory
    {
        /// <summary>The item itself when it is a pane, else a new pane holding it.</summary>
        protected virtual RadPane CreatePaneForItem(object item)
        {
            return item as RadPane ?? new RadPane { DataContext = item, Content = item };
        }

        /// <summary>The pane that is the item or has it as DataContext.</summary>
        protected virtual RadPane GetPaneFromItem(RadDocking radDocking, object item)
        {
            return radDocking.Panes.FirstOrDefault(p => p == item || p.DataContext == item);
        }

        protected virtual void RemovePane(RadPane pane)
        {
            pane.RemoveFromParent();
        }
    }
}
