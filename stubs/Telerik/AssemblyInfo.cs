// Stand-in for the Telerik UI for WPF libraries (not served here; compile-only, WPF does not run here): maps the
// Telerik XAML schema to the stand-in namespaces, as 006's ChatWindow.xaml names that schema.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ConversationalUI")]
