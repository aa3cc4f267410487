// Stand-in for Syncfusion.Pdf.Graphics' colours, brushes and pens (Syncfusion is not served by the
// registry).
using PdfSharp.Drawing;

namespace Syncfusion.Pdf.Graphics;

public struct PdfColor
{
    internal readonly XColor X;

    public PdfColor(byte r, byte g, byte b) => X = XColor.FromArgb(r, g, b);

    internal PdfColor(XColor color) => X = color;
}

public abstract class PdfBrush
{
    internal abstract XColor Color { get; }
    internal bool Visible => Color.A > 0;
    internal XBrush X => new XSolidBrush(Color);
}

public class PdfSolidBrush : PdfBrush
{
    private readonly PdfColor _color;

    public PdfSolidBrush(PdfColor color) => _color = color;

    internal override XColor Color => _color.X;
}

public static class PdfBrushes
{
    public static readonly PdfBrush Black = new PdfSolidBrush(new PdfColor(0, 0, 0));
    public static readonly PdfBrush White = new PdfSolidBrush(new PdfColor(255, 255, 255));
    public static readonly PdfBrush Red = new PdfSolidBrush(new PdfColor(255, 0, 0));
    public static readonly PdfBrush Yellow = new PdfSolidBrush(new PdfColor(255, 255, 0));
    public static readonly PdfBrush LightGray = new PdfSolidBrush(new PdfColor(211, 211, 211));
    public static readonly PdfBrush Transparent = new PdfSolidBrush(new PdfColor(XColors.Transparent));
}

public class PdfPen
{
    private readonly PdfBrush _brush;
    private readonly float _width;

    public PdfPen(PdfBrush brush, float width)
    {
        _brush = brush;
        _width = width;
    }

    internal bool Visible => _brush.Visible && _width > 0;
    internal XPen X => new(_brush.Color, _width);
}

public static class PdfPens
{
    public static readonly PdfPen Transparent = new(PdfBrushes.Transparent, 1);
}
