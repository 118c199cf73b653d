/*
 * Modal prompt for one text value: the caller sets ItemLabel, calls ShowDialog, and reads
 * ItemValue, which holds the typed text after OK and an empty string after Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Deployment.Admin
{
    public partial class ccNewItem : System.Windows.Window
    {
        private String _value = "";

        public ccNewItem()
        {
            InitializeComponent();
        }

        public string ItemLabel
        {
            get { return lblItem.Content.ToString(); }
            set { lblItem.Content = value; }
        }

        public string ItemValue
        {
            get { return _value; }
            set { _value = value; txtValue.Text = _value; }
        }

        /// <summary>
        /// Setting DialogResult closes the window and makes ShowDialog return true; ItemValue takes
        /// the text box contents only here.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _value = txtValue.Text;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _value = "";
            DialogResult = false;
        }
    }
}
