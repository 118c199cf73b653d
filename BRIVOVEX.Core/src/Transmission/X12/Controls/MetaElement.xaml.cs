/*
 * Shows one element's metadata next to its value and colours the border by whether the value's
 * length fits that metadata. The constructor fills the labels from an ElementMetadata, runs the
 * length check once, then applies crossed and unknown styling, which overrides the check's
 * background. The Text dependency property carries the value. Each change to txtElement updates
 * the read-only TextSize and reruns the check. CreateAsterix builds the "*" separator that callers
 * place before each element in a panel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace BRIVOVEX.Core.Transmission.X12.Controls
{
    /// <summary>
    /// Interaction logic for MetaElement.xaml
    /// </summary>
    public partial class MetaElement : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(MetaElement), new PropertyMetadata(null));

        /// <summary>
        /// Registered read-only, so only this class can set TextSize, through TextSizePropertyKey.
        /// </summary>
        public static readonly DependencyPropertyKey TextSizePropertyKey = DependencyProperty.RegisterReadOnly("TextSize", typeof(double), typeof(MetaElement), new UIPropertyMetadata(0.0));
        public static DependencyProperty TextSizeProperty = TextSizePropertyKey.DependencyProperty;

        /// <summary>
        /// Looked up once, when the type is first used, so the application and these resources must
        /// already exist by then.
        /// </summary>
        static Brush _errBackground = (Brush)Application.Current.Resources["ErrorRedGradient"];
        static Brush _unknownBackground = (Brush)Application.Current.Resources["MandatoryFieldYellowGradient"];
        static Brush _disabledBackground = (Brush)Application.Current.Resources["Skin_TransmissionViewer_DisabledBackground"];

        ElementMetadata _metadata;

        public MetaElement(ElementMetadata metadata)
        {
            InitializeComponent();
            this._metadata = metadata;

            // Show data length valid range if applicable
            if (metadata.DataMinLen.HasValue && metadata.DataMaxLen.HasValue)
            {
                // This needs to be set here because it is hidden in XAML
                tbDataMinLen.Visibility = Visibility.Visible;
                tbLenSlash.Visibility = Visibility.Visible;
                tbDataMaxLen.Visibility = Visibility.Visible;
            }

            // Set all the data
            tbRefDesignator.Text = metadata.RefDesignator;
            tbRefNumber.Text = metadata.RefNumber;
            tbConDesignator.Text = metadata.ConDesignator;
            tbDataType.Text = metadata.DataType;
            // A missing length gives an empty string here.
            tbDataMinLen.Text = metadata.DataMinLen.ToString();
            tbDataMaxLen.Text = metadata.DataMaxLen.ToString();
            ToolTip = metadata.Description;

            // Runs before the crossed and unknown blocks below, so their backgrounds replace
            // whatever this sets.
            ValidateActualtDataLength();

            // Crossed Elements
            if (metadata.Crossed == true)
            {
                tbRefDesignator.TextDecorations.Add(TextDecorations.Strikethrough);
                tbRefNumber.TextDecorations.Add(TextDecorations.Strikethrough);
                tbConDesignator.TextDecorations.Add(TextDecorations.Strikethrough);
                tbDataType.TextDecorations.Add(TextDecorations.Strikethrough);
                tbDataMinLen.TextDecorations.Add(TextDecorations.Strikethrough);
                tbDataMaxLen.TextDecorations.Add(TextDecorations.Strikethrough);
                txtElement.TextDecorations.Add(TextDecorations.Strikethrough);

                brdElement.Background = _disabledBackground;
            }

            // Unknown Elements
            if (metadata.Unknown == true)
            {
                brdElement.Background = _unknownBackground;
            }
        }

        /// <summary>
        /// Creates the asterix text block that separates elements in a panel.
        /// </summary>
        /// <returns></returns>
        public TextBlock CreateAsterix()
        {
            TextBlock seperator = new TextBlock();
            seperator.FontFamily = new FontFamily("Courier New");
            seperator.FontWeight = FontWeights.ExtraLight;
            seperator.VerticalAlignment = VerticalAlignment.Center;
            seperator.HorizontalAlignment = HorizontalAlignment.Center;
            seperator.Text = "*";
            return seperator;
        }

        /// <summary>
        /// The text in the txtElement text box
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// The width of all of the text in the txtElement text box
        /// </summary>
        public double TextSize { get { return (double)GetValue(TextSizeProperty); } }

        private void txtElement_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The rectangle at index Text.Length is the edge after the last character, so its
            // Right is the rendered width of the text.
            Rect rect = txtElement.GetRectFromCharacterIndex(txtElement.Text.Length);
            SetValue(TextSizePropertyKey, rect.Right);
            ValidateActualtDataLength();
        }

        private void ValidateActualtDataLength()
        {
            int termLen = txtElement.Text.Length;
            tbActDataLength.Text = termLen.ToString();

            // Unknown elements keep the background set in the constructor and are never marked as
            // errors.
            if (_metadata.Unknown) return;

            // Comparisons with a missing minimum or maximum are false, so elements without limits
            // never fail here. A mandatory element, one whose ConDesignator contains "M", must fit
            // the range even when empty: with limits 2 and 5, both "" and "ABCDEF" turn red.
            if (!_metadata.Crossed && _metadata.ConDesignator.Contains("M") && (termLen < _metadata.DataMinLen || termLen > _metadata.DataMaxLen))
            {
                brdElement.Background = _errBackground;
            }
            else if (!_metadata.Crossed && termLen > 0 && (termLen < _metadata.DataMinLen || termLen > _metadata.DataMaxLen))
            {
                // Optional elements may be empty; only a non-empty value outside the range is an
                // error.
                brdElement.Background = _errBackground;
            }
            else if (_metadata.Crossed && termLen > 0)
            {
                // Any text in a crossed element is marked as an error.
                brdElement.Background = _errBackground;
            }
            else
            {
                // Valid values reset the background, so a value corrected after an error loses the
                // red.
                if (_metadata.Crossed)
                    brdElement.Background = _disabledBackground;
                else
                    brdElement.Background = Brushes.Transparent;
            }
        }
    }
}
