// Stand-in for ICSharpCode.AvalonEdit (TextEditor), written from this program's calls: the XAML
// sets x:Name, FontFamily, ShowLineNumbers, IsEnabled, Horizontal/VerticalScrollBarVisibility,
// MinHeight, TextChanged and MouseLeftButtonUp; the code uses Text, SyntaxHighlighting,
// SelectionStart, Focus() and TextChanged as an EventHandler event (ppModule, ccAutoReportQuery,
// ppAutoReport); the MouseLeftButtonUp handlers focus the editor and put the caret at the end.
// That event is the TextBox's own, which a click that places the caret or selects text marks
// handled, so those handlers run only for other clicks. It is a multi-line WPF TextBox;
// SyntaxHighlighting and ShowLineNumbers are kept but not drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public static readonly DependencyProperty ShowLineNumbersProperty =
            DependencyProperty.Register("ShowLineNumbers", typeof(bool), typeof(TextEditor), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor), new FrameworkPropertyMetadata(null));

        public TextEditor()
        {
            // A code editor: several lines, Tab and Enter typed into the text, no wrapping.
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = TextWrapping.NoWrap;
            FontFamily = new FontFamily("Consolas, Courier New, Monospace");
        }

        /// <summary>Kept for the XAML; this stand-in draws no line-number margin.</summary>
        public bool ShowLineNumbers
        {
            get { return (bool)GetValue(ShowLineNumbersProperty); }
            set { SetValue(ShowLineNumbersProperty, value); }
        }

        /// <summary>The definition loaded from an .xshd file; kept, but the text is not coloured.</summary>
        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        /// <summary>
        /// Raised after every change of Text, typed or set from code. (The TextBox routed event
        /// of the same name is still raised as well, through TextBox.TextChangedEvent.)
        /// </summary>
        public new event EventHandler TextChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            EventHandler handler = TextChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
