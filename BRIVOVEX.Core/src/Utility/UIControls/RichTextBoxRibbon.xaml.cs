/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content. No other
 * members are declared in this class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.Rtf;

namespace BRIVOVEX.Core.Utility.UIControls
{
    public partial class RichTextBoxRibbon : UserControl
    {
        public RichTextBoxRibbon()
        {
            InitializeComponent();
        }
    }
}
