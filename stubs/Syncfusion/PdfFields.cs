// Stand-in for Syncfusion.Pdf.Graphics' automatic fields (Syncfusion is not served by the registry):
// page number and page count, filled in for each page when the document is saved.
using PdfSharp.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics;

public abstract class PdfAutomaticField
{
    private protected readonly PdfFont Font;
    private protected readonly PdfBrush Brush;

    private protected PdfAutomaticField(PdfFont font, PdfBrush brush)
    {
        Font = font;
        Brush = brush;
    }

    public RectangleF Bounds { get; set; }

    internal abstract string Text(int page, int count);
}

public class PdfPageNumberField : PdfAutomaticField
{
    public PdfPageNumberField(PdfFont font, PdfBrush brush) : base(font, brush) { }

    internal override string Text(int page, int count) => page.ToString();
}

public class PdfPageCountField : PdfAutomaticField
{
    public PdfPageCountField(PdfFont font, PdfBrush brush) : base(font, brush) { }

    internal override string Text(int page, int count) => count.ToString();
}

// Fills {0}, {1}, ... of its text with its fields.
public class PdfCompositeField : PdfAutomaticField
{
    private readonly string _text;
    private readonly PdfAutomaticField[] _fields;

    public PdfCompositeField(PdfFont font, PdfBrush brush, string text, params PdfAutomaticField[] fields) : base(font, brush)
    {
        _text = text;
        _fields = fields;
    }

    internal override string Text(int page, int count) =>
        string.Format(_text, Array.ConvertAll(_fields, f => (object)f.Text(page, count)));

    public void Draw(PdfGraphics graphics, PointF location) => graphics.Add((g, page, count) =>
        g.DrawString(Text(page, count), Font.X, Brush.X, location.X, location.Y, XStringFormats.TopLeft));
}
