// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// BRIVOVEX's XAML names this assembly through clr-namespace:...;assembly=Telerik.Windows.Controls.Diagrams.Extensions;
// its one namespace is also mapped to the Telerik XAML schema.

using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Diagrams.Extensions")]
