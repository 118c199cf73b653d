// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A DatePicker. XAML binds SelectedValue (DateTime?) and wires SelectionChanged; code reads
    /// and writes SelectedDate and SelectedValue. SelectedValue and SelectedDate stay equal, and
    /// SelectionChanged is raised whenever the date changes.
    /// </summary>
    public class RadDatePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadDatePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDatePicker)d;
            if (picker.SelectedDate != (DateTime?)e.NewValue)
                picker.SetCurrentValue(SelectedDateProperty, (DateTime?)e.NewValue);
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (SelectedValue != SelectedDate)
                SetCurrentValue(SelectedValueProperty, SelectedDate);
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>The two values of RadDateTimePicker.InputMode that the XAML sets.</summary>
    public enum InputMode
    {
        /// <summary>
        /// Only two input modes are defined here, and the picker's default below is DatePicker.
        /// Telerik's InputMode also has DateTimePicker, the default of its RadDateTimePicker, so a
        /// picker that sets no mode shows only the date in this stub.
        /// </summary>
        DatePicker,
        TimePicker
    }

    /// <summary>
    /// XAML: InputMode (DatePicker or TimePicker) and SelectedValue (two-way binding). Shown as a
    /// text box holding the date or the time of SelectedValue; typing a valid value updates it,
    /// keeping the other part of the DateTime.
    /// </summary>
    public class RadDateTimePicker : TextBox
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDisplayChanged));

        public static readonly DependencyProperty InputModeProperty =
            DependencyProperty.Register("InputMode", typeof(InputMode), typeof(RadDateTimePicker), new PropertyMetadata(InputMode.DatePicker, OnDisplayChanged));

        private bool _updatingText;

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public InputMode InputMode
        {
            get { return (InputMode)GetValue(InputModeProperty); }
            set { SetValue(InputModeProperty, value); }
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            DateTime? value = picker.SelectedValue;
            picker._updatingText = true;
            picker.Text = value == null ? "" : value.Value.ToString(picker.InputMode == InputMode.TimePicker ? "t" : "d", CultureInfo.CurrentCulture);
            picker._updatingText = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updatingText)
                return;
            if (string.IsNullOrWhiteSpace(Text))
            {
                SetCurrentValue(SelectedValueProperty, null);
                return;
            }
            DateTime parsed;
            if (!DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
                return;
            DateTime old = SelectedValue ?? DateTime.Today;
            DateTime value = InputMode == InputMode.TimePicker ? old.Date + parsed.TimeOfDay : parsed.Date + old.TimeOfDay;
            _updatingText = true;
            SetCurrentValue(SelectedValueProperty, value);
            _updatingText = false;
        }
    }

    /// <summary>
    /// A RadDateTimePicker in time mode. XAML binds SelectedTime (TimeSpan?); it stays equal to the
    /// time of SelectedValue, and setting it keeps SelectedValue's date (today when empty).
    /// </summary>
    public class RadTimePicker : RadDateTimePicker
    {
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(TimeSpan?), typeof(RadTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTimeChanged));

        public RadTimePicker()
        {
            InputMode = InputMode.TimePicker;
        }

        public TimeSpan? SelectedTime
        {
            get { return (TimeSpan?)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadTimePicker)d;
            var time = (TimeSpan?)e.NewValue;
            DateTime? value = time == null ? (DateTime?)null : (picker.SelectedValue ?? DateTime.Today).Date + time.Value;
            if (picker.SelectedValue != value)
                picker.SetCurrentValue(SelectedValueProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property != SelectedValueProperty)
                return;
            TimeSpan? time = SelectedValue == null ? (TimeSpan?)null : SelectedValue.Value.TimeOfDay;
            if (SelectedTime != time)
                SetCurrentValue(SelectedTimeProperty, time);
        }
    }

    /// <summary>Event data of RadNumericUpDown.ValueChanged; BRIVOVEX reads nothing from it.</summary>
    public class RadRangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        internal RadRangeBaseValueChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }

    /// <summary>
    /// A text box holding a number. XAML: Value (binding), Minimum, NumberDecimalDigits; code: Value
    /// (double?, set to null or a number), IsInteger, ValueChanged. Up and Down keys step by 1.
    /// </summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty NumberDecimalDigitsProperty =
            DependencyProperty.Register("NumberDecimalDigits", typeof(int), typeof(RadNumericUpDown), new PropertyMetadata(-1, OnFormatChanged));

        public static readonly DependencyProperty IsIntegerProperty =
            DependencyProperty.Register("IsInteger", typeof(bool), typeof(RadNumericUpDown), new PropertyMetadata(false, OnFormatChanged));

        private bool _updatingText;

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        public bool IsInteger
        {
            get { return (bool)GetValue(IsIntegerProperty); }
            set { SetValue(IsIntegerProperty, value); }
        }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged;

        private int Digits
        {
            get { return IsInteger ? 0 : NumberDecimalDigits; }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var box = (RadNumericUpDown)d;
            var value = (double?)baseValue;
            if (value == null)
                return null;
            // This stub clamps only at Minimum and has no Maximum. Telerik's RadNumericUpDown also
            // has a Maximum and keeps Value between the two.
            double v = Math.Max(value.Value, box.Minimum);
            if (box.Digits >= 0)
                v = Math.Round(v, box.Digits);
            return v;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
            ((RadNumericUpDown)d).ShowValue();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadNumericUpDown)d;
            box.ShowValue();
            var handler = box.ValueChanged;
            if (handler != null)
                handler(box, new RadRangeBaseValueChangedEventArgs(null, box));
        }

        private void ShowValue()
        {
            if (_updatingText)
                return;
            _updatingText = true;
            Text = Value == null ? "" : (Digits >= 0 ? Value.Value.ToString("F" + Digits, CultureInfo.CurrentCulture) : Value.Value.ToString(CultureInfo.CurrentCulture));
            _updatingText = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updatingText)
                return;
            double parsed;
            _updatingText = true;
            if (string.IsNullOrWhiteSpace(Text))
                SetCurrentValue(ValueProperty, null);
            else if (double.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed))
                SetCurrentValue(ValueProperty, parsed);
            _updatingText = false;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            ShowValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled || (e.Key != Key.Up && e.Key != Key.Down))
                return;
            // The step is a fixed 1 in this stub. Telerik's control steps by its SmallChange
            // property, which this stub does not have.
            SetCurrentValue(ValueProperty, (Value ?? 0) + (e.Key == Key.Up ? 1 : -1));
            e.Handled = true;
        }
    }

    /// <summary>XAML: WatermarkContent, TextChanged, KeyUp, PreviewKeyDown; code: WatermarkContent, Text, selection.</summary>
    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register("WatermarkContent", typeof(object), typeof(RadWatermarkTextBox), new PropertyMetadata(null));

        /// <summary>Stored; the stand-in does not draw the watermark.</summary>
        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }
    }

    /// <summary>
    /// The BIE expression dialog sets and reads ExpressionText and sets Item (a sample row). The
    /// stand-in is a text box editing ExpressionText; Item is stored only.
    /// </summary>
    public class RadExpressionEditor : TextBox
    {
        public static readonly DependencyProperty ExpressionTextProperty =
            DependencyProperty.Register("ExpressionText", typeof(string), typeof(RadExpressionEditor),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnExpressionTextChanged));

        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.Register("Item", typeof(object), typeof(RadExpressionEditor), new PropertyMetadata(null));

        public RadExpressionEditor()
        {
            AcceptsReturn = true;
            TextWrapping = TextWrapping.Wrap;
        }

        public string ExpressionText
        {
            get { return (string)GetValue(ExpressionTextProperty); }
            set { SetValue(ExpressionTextProperty, value); }
        }

        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        private static void OnExpressionTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (RadExpressionEditor)d;
            var text = (string)e.NewValue ?? "";
            if (editor.Text != text)
                editor.Text = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (ExpressionText != Text)
                SetCurrentValue(ExpressionTextProperty, Text);
        }
    }
}

namespace Telerik.Windows.Controls.Calendar
{
    /// <summary>The kind of calendar button; BRIVOVEX's day-button style selector tests for Date.</summary>
    public enum CalendarButtonType
    {
        Date
    }

    /// <summary>The data item of a calendar button, as tested by RadCalendarDayButtonStyleSelector (ButtonType).</summary>
    public class CalendarButtonContent
    {
        public CalendarButtonType ButtonType { get; set; }
    }
}
