// Stand-in for the namespace Syncfusion.Pdf.Security (Syncfusion is not served by the registry): the
// project imports it but uses none of its types, so it only has to exist.
namespace Syncfusion.Pdf.Security;

internal static class Namespace { }
