// Stand-in for ICSharpCode.AvalonEdit (TextEditor), written from this program's calls: the XAML
// sets x:Name, FontFamily, ShowLineNumbers, IsEnabled, Horizontal/VerticalScrollBarVisibility,
// MinHeight, TextChanged and MouseLeftButtonUp; the code uses Text, SyntaxHighlighting,
// SelectionStart, Focus() and TextChanged as an EventHandler event (ppModule, ccAutoReportQuery,
// ppAutoReport); the MouseLeftButtonUp handlers focus the editor and put the caret at the end
// when a click is not taken by the text. It is a multi-line WPF TextBox; SyntaxHighlighting and
// ShowLineNumbers are kept but not drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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

        /// <summary>
        /// Raised when the left mouse button is released over the editor and the text did not
        /// take the click. A click that places the caret or selects text is marked handled by the
        /// TextBox, so the callers' handlers (which move the caret to the end) leave it alone.
        /// </summary>
        public new event MouseButtonEventHandler MouseLeftButtonUp
        {
            add { AddHandler(MouseLeftButtonUpEvent, value, false); }
            remove { RemoveHandler(MouseLeftButtonUpEvent, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            EventHandler handler = TextChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
