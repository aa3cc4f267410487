// Stand-in for the XAML namespace of Microsoft.Xaml.Behaviors (the library is not served by the
// registry): maps http://schemas.microsoft.com/xaml/behaviors to the stand-in's namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
