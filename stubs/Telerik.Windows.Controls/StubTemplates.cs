// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Small templates, built in code, for the stand-in controls whose WPF base has no look of its own.

using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    internal static class StubTemplates
    {
        /// <summary>The header docked on one side of the items, as a ribbon group or a gallery shows them.</summary>
        internal static ControlTemplate HeaderedItems(Type owner, Dock headerDock)
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(DockPanel.DockProperty, headerDock);
            header.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            header.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderedItemsControl.HeaderProperty));
            root.AppendChild(header);
            root.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var template = new ControlTemplate(owner) { VisualTree = root };
            template.Seal();
            return template;
        }

        /// <summary>Only the items, with no chrome.</summary>
        internal static ControlTemplate ItemsOnly(Type owner)
        {
            var template = new ControlTemplate(owner) { VisualTree = new FrameworkElementFactory(typeof(ItemsPresenter)) };
            template.Seal();
            return template;
        }

        internal static ItemsPanelTemplate StackPanel(Orientation orientation)
        {
            var panel = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
            panel.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, orientation);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            return template;
        }

        internal static ItemsPanelTemplate Panel(Type panelType)
        {
            var template = new ItemsPanelTemplate(new FrameworkElementFactory(panelType));
            template.Seal();
            return template;
        }
    }
}
