using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Works on the text box that has the keyboard focus: pushes its text to its binding before a
    /// save or close, then gives it back its focus and selection; selects all text on focus.
    /// </summary>
    public static class CurrentTextBoxHelper
    {
        private static TextBox _textBox;
        private static int _selectionStart;
        private static int _selectionLength;

        /// <summary>
        /// Writes the focused text box's text to its binding source. With loseFocus the box also
        /// loses the keyboard focus, so that its LostFocus handlers run; RestoreCurrentTextBoxSelection
        /// gives it back.
        /// </summary>
        public static void UpdateCurrentTextBoxSource(bool loseFocus = false)
        {
            _textBox = Keyboard.FocusedElement as TextBox;
            if (_textBox == null)
                return;
            _selectionStart = _textBox.SelectionStart;
            _selectionLength = _textBox.SelectionLength;
            var binding = _textBox.GetBindingExpression(TextBox.TextProperty);
            if (binding != null)
                binding.UpdateSource();
            if (loseFocus)
                Keyboard.ClearFocus();
        }

        /// <summary>Gives the text box of the last UpdateCurrentTextBoxSource its focus and selection back.</summary>
        public static void RestoreCurrentTextBoxSelection()
        {
            if (_textBox == null)
                return;
            TextBox textBox = _textBox;
            _textBox = null;
            if (!textBox.IsKeyboardFocused)
                textBox.Focus();
            textBox.Select(_selectionStart, _selectionLength);
        }

        /// <summary>Class handler for GotKeyboardFocus: selects the whole text of the text box.</summary>
        public static void SelectAllText(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }
    }
}
