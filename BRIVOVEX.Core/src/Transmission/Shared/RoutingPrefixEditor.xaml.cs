/*
 * A window for editing a routing prefix. The caller reads RoutingPrefix after it closes. The text
 * box cannot grow past the initial length, and the Space key is blocked. Cancel restores the
 * original value; OK keeps the edited text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIVOVEX.Core.Transmission.Shared
{
    /// <summary>
    /// Interaction logic for RoutingPrefixEditor.xaml
    /// </summary>
    public partial class RoutingPrefixEditor : Window
    {
        private string _origRoutingPrefix = "";
        private string _routingPrefix;

        public RoutingPrefixEditor(string routingPrefix)
        {
            InitializeComponent();

            // The original value is kept so that Cancel can restore it. A null argument throws on
            // the Length read below.
            _origRoutingPrefix = _routingPrefix = routingPrefix;

            txtRoutingPrefix.Text = routingPrefix;
            // An empty starting prefix gives MaxLength 0, which the TextBox treats as no limit.
            txtRoutingPrefix.MaxLength = routingPrefix.Length;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtRoutingPrefix);
            txtRoutingPrefix.Focus();
            txtRoutingPrefix.SelectAll();
        }

        public string RoutingPrefix { get { return _routingPrefix; } }

        private void txtRoutingPrefix_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the preview event so the space never reaches the text box.
            if (e.Key == Key.Space) e.Handled = true;
        }

        private void txtRoutingPrefix_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each edit is stored at once, so any close other than Cancel leaves the edited text
            // in RoutingPrefix.
            _routingPrefix = txtRoutingPrefix.Text;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // The original is restored before closing, so the caller sees the prefix unchanged.
            _routingPrefix = _origRoutingPrefix;
            this.Close();
        }
    }
}
