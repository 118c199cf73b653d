/*
 * A window that closes itself as soon as WPF has finished loading it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core
{
    public partial class PreloadedControls : Window
    {
        public PreloadedControls()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PreloadedControls_Loaded);
        }

        void PreloadedControls_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first stops the handler from running again for this instance.
            this.Loaded -= new RoutedEventHandler(PreloadedControls_Loaded);
            Close();
        }
    }
}
