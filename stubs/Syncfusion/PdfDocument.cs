// Stand-in for Syncfusion.Pdf's document, pages, page settings and templates (Syncfusion is not
// served by the registry). Drawing is recorded per page; Save lays the pages out with their margins
// and the document's top/bottom templates and writes them through PDFsharp.
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf;

public enum PdfPageOrientation { Portrait, Landscape }

public enum PdfLayoutType { Paginate }

public enum PdfLayoutBreakType { FitElement }

public static class PdfPageSize
{
    public static readonly SizeF A4 = new(595.2756f, 841.8898f);
}

public class PdfMargins
{
    public float Left { get; set; }
    public float Top { get; set; }
    public float Right { get; set; }
    public float Bottom { get; set; }
}

public class PdfPageSettings
{
    public SizeF Size { get; set; } = PdfPageSize.A4;
    public PdfPageOrientation Orientation { get; set; }
    public PdfMargins Margins { get; } = new();

    // The orientation turns the size whichever of the two was set first.
    internal SizeF ActualSize => (Orientation == PdfPageOrientation.Landscape) == (Size.Width > Size.Height)
        ? Size : new(Size.Height, Size.Width);
}

public class PdfPageTemplateElement
{
    public PdfPageTemplateElement(RectangleF bounds)
    {
        Bounds = bounds;
        Graphics = new PdfGraphics(() => new SizeF(bounds.Width, bounds.Height));
    }

    public RectangleF Bounds { get; }
    public PdfGraphics Graphics { get; }
}

public class PdfDocumentTemplate
{
    public PdfPageTemplateElement Top { get; set; }
    public PdfPageTemplateElement Bottom { get; set; }
}

public class PdfPage
{
    internal PdfPage(PdfDocument document)
    {
        Document = document;
        Graphics = new PdfGraphics(() =>
        {
            var s = document.PageSettings;
            var m = s.Margins;
            return new SizeF(s.ActualSize.Width - m.Left - m.Right,
                s.ActualSize.Height - m.Top - m.Bottom - (document.Template.Top?.Bounds.Height ?? 0) - (document.Template.Bottom?.Bounds.Height ?? 0));
        });
    }

    internal PdfDocument Document { get; }
    public PdfGraphics Graphics { get; }

    public SizeF GetClientSize() => Graphics.ClientSize;
}

public class PdfPageCollection
{
    private readonly PdfDocument _document;
    internal readonly List<PdfPage> List = new();

    internal PdfPageCollection(PdfDocument document) => _document = document;

    public PdfPage Add()
    {
        var page = new PdfPage(_document);
        List.Add(page);
        return page;
    }
}

public class PdfDocument
{
    public PdfDocument() => Pages = new PdfPageCollection(this);

    public PdfPageSettings PageSettings { get; } = new();
    public PdfDocumentTemplate Template { get; } = new();
    public PdfPageCollection Pages { get; }

    public void Save(string fileName)
    {
        var size = PageSettings.ActualSize;
        var m = PageSettings.Margins;
        float top = Template.Top?.Bounds.Height ?? 0, bottom = Template.Bottom?.Bounds.Height ?? 0;
        lock (PdfFont.Sync)
        {
            using var document = new PdfSharp.Pdf.PdfDocument();
            var pages = Pages.List;
            for (var i = 0; i < pages.Count; i++)
            {
                var page = document.AddPage();
                page.Width = XUnit.FromPoint(size.Width);
                page.Height = XUnit.FromPoint(size.Height);
                using var g = XGraphics.FromPdfPage(page);
                Template.Top?.Graphics.Render(g, m.Left, m.Top, i + 1, pages.Count);
                pages[i].Graphics.Render(g, m.Left, m.Top + top, i + 1, pages.Count);
                Template.Bottom?.Graphics.Render(g, m.Left, size.Height - m.Bottom - bottom, i + 1, pages.Count);
            }
            // A document without pages is written with one empty page.
            if (document.PageCount == 0) document.AddPage();
            document.Save(fileName);
        }
    }
}
