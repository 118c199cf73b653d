/*
 * A user control that shows one element's text and publishes the rendered width of that text as
 * the read-only dependency property TextSize. Whenever the inner text box txtElement changes, its
 * handler measures the text and writes the width through the property key, so bindings on TextSize
 * follow edits. Description only feeds the tooltip. CreateAsterix builds a separate star glyph
 * block of fixed width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BRIVOVEX.Core.Transmission.X12.Controls
{
    /// <summary>
    /// Interaction logic for Element.xaml
    /// </summary>
    public partial class Element : UserControl
    {
        #region Dependency Properties

        // TextProperty
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text",
            typeof(String),
            typeof(Element),
            new PropertyMetadata(null));

        // TextSizeProperty
        public static readonly DependencyPropertyKey TextSizePropertyKey =
            DependencyProperty.RegisterReadOnly("TextSize",
                typeof(double),
                typeof(Element),
                new UIPropertyMetadata(0.0d));
        /// <summary>
        /// Bindings read TextSize through this identifier, but the value is written through
        /// TextSizePropertyKey, as txtElement_TextChanged does.
        /// </summary>
        public static DependencyProperty TextSizeProperty = TextSizePropertyKey.DependencyProperty;

        #endregion //Dependency Properties

        #region Properties

        /// <summary>
        /// Write-only: the value becomes the control's ToolTip, so it shows on hover and cannot be
        /// read back here.
        /// </summary>
        public String Description { set { ToolTip = value; } }

        #endregion //Properties

        #region Constructor

        public Element()
        {
            InitializeComponent();
        }

        #endregion //Constructor

        #region Private Methods
        /// <summary>
        /// The fixed 8-unit width and the monospace Courier New font give every star the same
        /// footprint.
        /// </summary>
        public TextBlock CreateAsterix()
        {
            TextBlock tb = new TextBlock();
            tb.FontFamily = new FontFamily("Courier New");
            tb.FontWeight = FontWeights.ExtraLight;
            tb.Width = 8;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Center;
            tb.Text = "*";
            return tb;
        }
        #endregion //Private Methods

        #region Public Methods

        // Text Property
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // TextSize ReadOnly Property
        public double TextSize
        {
            // Stays at the default 0.0 until txtElement first raises TextChanged.
            get { return (double)GetValue(TextSizeProperty); }
        }

        #endregion //Public Methods

        private void txtElement_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The rectangle at index Text.Length is the caret position after the last character,
            // so its Right edge is the width of the whole rendered text.
            Rect rect = txtElement.GetRectFromCharacterIndex(txtElement.Text.Length);
            SetValue(TextSizePropertyKey, rect.Right);
        }


    }
}
