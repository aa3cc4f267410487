// Stand-in for the DevExpress PDF viewer's XAML namespace (DevExpress is not served by the registry):
// maps http://schemas.devexpress.com/winfx/2008/xaml/pdf to the stand-in's PdfViewerControl.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/pdf", "DevExpress.Xpf.PdfViewer")]
