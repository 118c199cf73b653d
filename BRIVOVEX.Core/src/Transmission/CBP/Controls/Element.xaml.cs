/*
 * Two WPF controls each show one field of a record. Element shows the field text with a tooltip
 * built from a title and description. MetaElement also shows the field's metadata and colours its
 * border to flag text whose length breaks that metadata. Both expose Text as a dependency property
 * for callers to bind. Once loaded, each text box fixes MaxLength to the initial text length, so
 * edits cannot make a field longer. MetaElement checks the text again on every change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BRIVOVEX.Core.Transmission.CBP.Controls
{
    /// <summary>
    /// Interaction logic for Element.xaml
    /// </summary>
    public partial class Element : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback.
        /// </summary>
        static public readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Element));

        public Element(string title = "", string description = "")
        {
            InitializeComponent();

            // An empty title and description give a tooltip whose content is just "".
            this.ToolTip = CreateToolTip(title, description);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private void txtElement_Loaded(object sender, RoutedEventArgs e)
        {
            //the initial element size is set by the text length
            //so after the xaml is loaded, we remove the Loaded event handler,
            //set the MinWidth and MaxWidth to current width and then adjust to
            //MaxLength to actual Text length

            txtElement.Loaded -= txtElement_Loaded;
            // Pinning both widths to the measured width keeps the box at the size of its first
            // text.
            txtElement.MinWidth = txtElement.ActualWidth;
            txtElement.MaxWidth = txtElement.ActualWidth;
            // If the text is empty this sets MaxLength to 0, which a WPF TextBox treats as no
            // limit.
            txtElement.MaxLength = txtElement.Text.Length;
        }

        private ToolTip CreateToolTip(string title, string description)
        {
            var tt = new ToolTip();
            // Only an exact "" gives the plain tooltip; a null description takes the two-block
            // layout with an empty second line.
            if (description == "")
            {
                tt.Content = title;
            }
            else
            {
                var tb1 = new TextBlock();
                tb1.FontFamily = new FontFamily("Segoe UI");
                tb1.FontWeight = FontWeights.SemiBold;
                tb1.FontSize = 12;
                tb1.Text = title;

                var tb2 = new TextBlock();
                tb2.FontFamily = new FontFamily("Segoe UI");
                tb2.FontWeight = FontWeights.Normal;
                tb2.FontSize = 12;
                // Indents the description 10 units and places it 5 below the title.
                tb2.Margin = new Thickness(10, 5, 0, 0);
                tb2.TextWrapping = TextWrapping.Wrap;
                tb2.Text = description;

                var sp = new StackPanel();
                // With TextWrapping.Wrap on the description, this width cap makes long
                // descriptions wrap.
                sp.MaxWidth = 400;
                sp.Children.Add(tb1);
                sp.Children.Add(tb2);

                tt.Content = sp;
            }
            return tt;
        }
    }

    public partial class MetaElement : UserControl
    {
        static public readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MetaElement));
        /// <summary>
        /// These brushes are looked up once, when the class is first used, so Application.Current
        /// and its resources must already exist.
        /// </summary>
        private static Brush _errBackground = (Brush)Application.Current.Resources["ErrorRedGradient"];
        private static Brush _unknownBackground = (Brush)Application.Current.Resources["MandatoryFieldYellowGradient"];
        private static Brush _disabledBackground = (Brush)Application.Current.Resources["Skin_TransmissionViewer_DisabledBackground"];
        /// <summary>
        /// True only when the metadata gives both a minimum and a maximum data length.
        /// </summary>
        private bool _validateMinMax = false;

        private ElementMetadata _metadata;

        public MetaElement(ElementMetadata metadata)
        {
            InitializeComponent();
            _metadata = metadata;

            // if we are doing constant held MAX and MIN lengths we return
            // those only when they are defined
            if (metadata.DataMinLen.HasValue && metadata.DataMaxLen.HasValue)
            {
                // Also makes ValidateActualtDataLength check the trimmed text against the bounds.
                _validateMinMax = true;
                tbDataMinLen.Visibility = Visibility.Visible;
                tbLenSlash.Visibility = Visibility.Visible;
                tbDataMaxLen.Visibility = Visibility.Visible;
                tbTextLength.Visibility = Visibility.Visible;
            }

            tbStatus.Text = metadata.Status;
            tbPosition.Text = metadata.Position;
            tbLength.Text = metadata.Length.ToString();
            tbDataType.Text = metadata.DataType;
            // A nullable with no value gives "" here.
            tbDataMinLen.Text = metadata.DataMinLen.ToString();
            tbDataMaxLen.Text = metadata.DataMaxLen.ToString();
            this.ToolTip = CreateToolTip(metadata.DataElement, metadata.Description);

            //itially set the backgroud of the text box to correct value
            ValidateActualtDataLength();

            // Crossed and Unknown are applied after the first validation, so at construction they
            // replace any error colour. Unknown is applied last, so it wins when both are set.
            if (metadata.Crossed)
            {
                tbStatus.TextDecorations.Add(TextDecorations.Strikethrough);
                tbPosition.TextDecorations.Add(TextDecorations.Strikethrough);
                tbLength.TextDecorations.Add(TextDecorations.Strikethrough);
                tbDataType.TextDecorations.Add(TextDecorations.Strikethrough);
                tbDataMinLen.TextDecorations.Add(TextDecorations.Strikethrough);
                tbDataMaxLen.TextDecorations.Add(TextDecorations.Strikethrough);
                txtElement.TextDecorations.Add(TextDecorations.Strikethrough);

                brdElement.Background = _disabledBackground;
            }

            if (metadata.Unknown)
            {
                brdElement.Background = _unknownBackground;
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private void txtElement_Loaded(object sender, RoutedEventArgs e)
        {
            //after the xaml is loaded, we remove the Loaded event handler
            //and adjust MaxLength to actual Text length
            txtElement.Loaded -= txtElement_Loaded;
            // Unlike Element, the width is not pinned. An empty text gives MaxLength 0, which
            // means no limit.
            txtElement.MaxLength = txtElement.Text.Length;
        }

        private void txtElement_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Also runs when a binding pushes a new value, not only when the user types.
            ValidateActualtDataLength();
        }

        private void ValidateActualtDataLength()
        {
            // The raw length, including padding spaces, is shown and checked against the fixed
            // field length.
            var actualLength = txtElement.Text.Length;
            tbTextLength.Text = actualLength.ToString();

            // if the element is unkown we return
            //this will allow us to see the trasmission with unknown elements
            if (_metadata.Unknown) return;

            // Length is the field's full width. For example, Length 10 with text "ABC" gives 3 and
            // an error, even for a Crossed field.
            if (actualLength != _metadata.Length)
            {
                brdElement.Background = _errBackground;
            }
            else if (_metadata.Crossed)
            {
                brdElement.Background = _disabledBackground;
            }
            else
            {
                if (_validateMinMax)
                {
                    // some fields may be right alligned so to
                    // clean the insert of whitespaces on both sides we use Trim() here
                    var actulDataLen = txtElement.Text.Trim().Length;
                    tbActDataLength.Text = actulDataLen.ToString();

                    // Any Status containing "M" counts as mandatory. Mandatory fields fail when
                    // empty or outside the bounds, and optional fields fail only when non-empty
                    // and outside them. For example, with min 2, max 5 and Length 6, "  A   "
                    // trims to 1 and fails. An optional "      " trims to 0 and passes.
                    if ((_metadata.Status.Contains("M")
                        && (actulDataLen < _metadata.DataMinLen
                        || actulDataLen > _metadata.DataMaxLen))
                        || ((_metadata.Status.Contains("M") && actulDataLen == 0)
                        || (actulDataLen > 0
                        && (actulDataLen  < _metadata.DataMinLen
                        || actulDataLen > _metadata.DataMaxLen)))
                        )
                    {
                        brdElement.Background = _errBackground;
                        return;
                    }
                }                
                // Reached when the lengths match and the bounds pass or are not checked.
                brdElement.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Same layout as Element.CreateToolTip: a plain title, or title and description stacked.
        /// </summary>
        private ToolTip CreateToolTip(string title, string description)
        {
            var tt = new ToolTip();
            if (description == "")
            {
                tt.Content = title;
            }
            else
            {
                var tb1 = new TextBlock();
                tb1.FontFamily = new FontFamily("Segoe UI");
                tb1.FontWeight = FontWeights.SemiBold;
                tb1.FontSize = 12;
                tb1.Text = title;

                var tb2 = new TextBlock();
                tb2.FontFamily = new FontFamily("Segoe UI");
                tb2.FontWeight = FontWeights.Normal;
                tb2.FontSize = 12;
                tb2.Margin = new Thickness(10, 5, 0, 0);
                tb2.TextWrapping = TextWrapping.Wrap;
                tb2.Text = description;

                var sp = new StackPanel();
                sp.MaxWidth = 400;
                sp.Children.Add(tb1);
                sp.Children.Add(tb2);

                tt.Content = sp;
            }
            return tt;
        }
    }
}
