// Stand-in for ICSharpCode.AvalonEdit, written from this program's calls: ppAutoReport.xaml,
// ccAutoReportQuery.xaml and ppModule.xaml use
// xmlns:avalonEdit="http://icsharpcode.net/sharpdevelop/avalonedit" for avalonEdit:TextEditor.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: XmlnsPrefix("http://icsharpcode.net/sharpdevelop/avalonedit", "avalonEdit")]
