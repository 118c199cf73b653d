// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.
//
// How BRIVOVEX uses the ribbon: every dashboard declares RadRibbonView > RadRibbonTab (Header) >
// RadRibbonGroup (x:Name, Header) > RadRibbonButton (Text, Size, Click). The portal controllers
// take the dashboard's ribbon, move its groups into their own tabs (tab.Items Remove/Add), and
// later cast group.Parent back to RadRibbonTab to show, hide or select the tab. So a group's
// logical parent must be its RadRibbonTab: the tab is the ItemsControl that holds the groups.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A TabControl whose items are RadRibbonTabs. Each tab gets a TabItem container whose header,
    /// visibility and selection follow the RadRibbonTab, and whose content is the tab itself.
    /// </summary>
    public class RadRibbonView : TabControl
    {
        public static readonly DependencyProperty ApplicationButtonVisibilityProperty =
            DependencyProperty.Register("ApplicationButtonVisibility", typeof(Visibility), typeof(RadRibbonView), new PropertyMetadata(Visibility.Visible));

        /// <summary>Set to Collapsed in XAML. The stand-in has no application button, so the value is only stored.</summary>
        public Visibility ApplicationButtonVisibility
        {
            get { return (Visibility)GetValue(ApplicationButtonVisibilityProperty); }
            set { SetValue(ApplicationButtonVisibilityProperty, value); }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = element as TabItem;
            var tab = item as RadRibbonTab;
            if (container == null || tab == null)
                return;
            container.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Header") { Source = tab });
            container.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = tab });
            container.SetBinding(TabItem.IsSelectedProperty, new Binding("IsSelected") { Source = tab, Mode = BindingMode.TwoWay });
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            BindingOperations.ClearAllBindings(element);
            base.ClearContainerForItemOverride(element, item);
        }
    }

    /// <summary>Header, Name, Items (the groups), IsSelected and Visibility.</summary>
    public class RadRibbonTab : HeaderedItemsControl
    {
        private static readonly ControlTemplate DefaultTemplate = StubTemplates.ItemsOnly(typeof(RadRibbonTab));
        private static readonly ItemsPanelTemplate DefaultPanel = StubTemplates.StackPanel(Orientation.Horizontal);

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(RadRibbonTab),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public RadRibbonTab()
        {
            Template = DefaultTemplate;
            ItemsPanel = DefaultPanel;
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }

    /// <summary>x:Name, Header, child buttons; code uses Parent, Visibility and IsEnabled.</summary>
    public class RadRibbonGroup : HeaderedItemsControl
    {
        private static readonly ControlTemplate DefaultTemplate = StubTemplates.HeaderedItems(typeof(RadRibbonGroup), Dock.Bottom);
        private static readonly ItemsPanelTemplate DefaultPanel = StubTemplates.StackPanel(Orientation.Horizontal);

        public RadRibbonGroup()
        {
            Template = DefaultTemplate;
            ItemsPanel = DefaultPanel;
            Margin = new Thickness(2, 0, 2, 0);
        }
    }

    /// <summary>The two sizes the XAML sets on RadRibbonButton.Size.</summary>
    public enum ButtonSize
    {
        Medium,
        Large
    }

    /// <summary>
    /// XAML: x:Name, Text, Size, IsEnabled, Click; code: IsEnabled and Tag. The button shows
    /// <see cref="Text"/> as its content unless content was set otherwise.
    /// </summary>
    public class RadRibbonButton : Button
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RadRibbonButton), new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(ButtonSize), typeof(RadRibbonButton), new PropertyMetadata(ButtonSize.Medium));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>Stored only; the stand-in draws every size alike.</summary>
        public ButtonSize Size
        {
            get { return (ButtonSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadRibbonButton)d;
            if (button.Content == null || Equals(button.Content, e.OldValue))
                button.Content = e.NewValue;
        }
    }

    /// <summary>SelectionChanged and SelectedIndex, from ComboBox.</summary>
    public class RadRibbonComboBox : RadComboBox
    {
    }

    /// <summary>Content and Tag.</summary>
    public class RadRibbonComboBoxItem : RadComboBoxItem
    {
    }
}
