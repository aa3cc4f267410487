// Stand-in for DevExpress.Xpf.PdfViewer.PdfViewerControl (DevExpress is not served by the registry):
// a plain control that keeps the document it is given to open; it renders nothing.
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.PdfViewer;

public class PdfViewerControl : Control
{
    public PdfViewerControl() => CloseDocumentCommand = new Mvvm.DelegateCommand(() => DocumentSource = null);

    public string DocumentSource { get; private set; }

    public ICommand CloseDocumentCommand { get; }

    public void OpenDocument(string filePath) => DocumentSource = filePath;
}
