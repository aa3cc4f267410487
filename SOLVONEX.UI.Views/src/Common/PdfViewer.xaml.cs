/*
 * Wraps the DevExpress PDF viewer in a control whose PdfFile dependency property can be bound to a
 * file path. Each change of the path opens the file if it exists on disk and otherwise closes the
 * shown document. The document is also closed when the control is unloaded.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.PdfViewer;

namespace SOLVONEX.UI.Views.Common
{
    public partial class PdfViewer : UserControl
    {
        /// <summary>
        /// Registered with a null default, so nothing is loaded until a path is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty PdfFileProperty = DependencyProperty.Register("PdfFile",
            typeof(string), typeof(PdfViewer),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                OnPdfFilePropertyChanged));

        public PdfViewer()
        {
            InitializeComponent();

            Unloaded += PdfViewer_Unloaded;
        }

        public string PdfFile
        {
            get => (string)GetValue(PdfFileProperty);

            set => SetValue(PdfFileProperty, value);
        }

        private void PdfViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null-conditional, so no exception is raised if the viewer exposes no close command.
            pdfViewer.CloseDocumentCommand?.Execute(null);
        }

        private static void OnPdfFilePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (PdfViewer)d;

            // Only an existing file is opened; null, an empty string or a path such as
            // "C:\missing.pdf" all fall to the else branch and clear the viewer.
            if (e.NewValue is string path && File.Exists(path))
                viewer.pdfViewer.OpenDocument(path);
            else
                viewer.pdfViewer.CloseDocumentCommand?.Execute(null);
        }
    }
}
