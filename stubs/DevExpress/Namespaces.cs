// Stand-in for the DevExpress namespaces the project imports without using a type from them: each
// holds only an internal anchor so that the using directives resolve. DevExpress.Mvvm.UI must hold
// no DelegateCommand (its importer takes DelegateCommand from Prism.Commands).
namespace DevExpress.Mvvm.UI { internal static class Anchor { } }

namespace DevExpress.Mvvm.DataAnnotations { internal static class Anchor { } }

namespace DevExpress.Xpf.PdfViewer.Commands { internal static class Anchor { } }

namespace DevExpress.Xpf.PdfViewer.Model { internal static class Anchor { } }

namespace DevExpress.Xpf.DocumentViewer { internal static class Anchor { } }

namespace DevExpress.XtraPdfViewer.Forms { internal static class Anchor { } }

namespace DevExpress.Utils { internal static class Anchor { } }

namespace DevExpress.Xpf.Data { internal static class Anchor { } }

namespace DevExpress.Data.Filtering { internal static class Anchor { } }
