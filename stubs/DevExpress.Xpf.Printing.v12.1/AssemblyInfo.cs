// Stand-in for DevExpress.Xpf.Printing, written from this program's calls: PreviewReport.xaml uses
// xmlns:dxp="http://schemas.devexpress.com/winfx/2008/xaml/printing" for dxp:DocumentPreviewControl.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/printing", "DevExpress.Xpf.Printing")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/printing", "dxp")]
