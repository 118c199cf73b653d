// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.
//
// How BRIVOVEX uses it: the BIE editor builds one Gallery (Header, Items) of GalleryItem(name,
// shape) entries and adds it to the RadDiagramToolbox declared in XAML. Dragging an entry onto the
// RadDiagram drops a new shape of the entry's type.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    /// <summary>One toolbox entry: new GalleryItem(header, shape). Shown as its header.</summary>
    public class GalleryItem
    {
        public GalleryItem(string header, RadDiagramShape shape)
        {
            Header = header;
            Shape = shape;
        }

        internal string Header { get; private set; }
        internal RadDiagramShape Shape { get; private set; }

        public override string ToString()
        {
            return Header;
        }
    }

    /// <summary>A titled list of GalleryItems (Header, Items).</summary>
    public class Gallery : HeaderedItemsControl
    {
        private static readonly ControlTemplate DefaultTemplate = BuildTemplate();
        private Point? _pressedAt;

        public Gallery()
        {
            Template = DefaultTemplate;
        }

        private static ControlTemplate BuildTemplate()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 2, 4));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderedItemsControl.HeaderProperty));
            root.AppendChild(header);
            root.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var template = new ControlTemplate(typeof(Gallery)) { VisualTree = root };
            template.Seal();
            return template;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _pressedAt = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_pressedAt == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var moved = e.GetPosition(this) - _pressedAt.Value;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            _pressedAt = null;
            var element = e.OriginalSource as FrameworkElement;
            var entry = element == null ? null : element.DataContext as GalleryItem;
            if (entry != null && entry.Shape != null)
                DragDrop.DoDragDrop(this, new DataObject(typeof(RadDiagramShape).FullName, entry.Shape), DragDropEffects.Copy);
        }
    }

    /// <summary>Declared in XAML (x:Name, Width, Grid.Column); the editor adds its Gallery to Items.</summary>
    public class RadDiagramToolbox : ItemsControl
    {
    }
}
