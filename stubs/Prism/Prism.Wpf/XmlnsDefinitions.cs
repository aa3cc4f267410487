// Stand-in for Prism's XAML namespace (Prism is not served by the registry): maps
// http://prismlibrary.com/ to the stand-in's PrismApplication and RegionManager.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Navigation.Regions")]
