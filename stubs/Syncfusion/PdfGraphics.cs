// Stand-in for Syncfusion.Pdf.Graphics' drawing surface (Syncfusion is not served by the registry).
// Pages may be drawn from several threads at once, so each PdfGraphics only records its drawing in
// its own coordinates; PdfDocument.Save replays it through PDFsharp on one thread.
using PdfSharp.Drawing;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics;

public enum PdfGraphicsUnit { Centimeter, Point }

public class PdfUnitConverter
{
    public float ConvertUnits(float value, PdfGraphicsUnit from, PdfGraphicsUnit to) => value * Points(from) / Points(to);

    private static float Points(PdfGraphicsUnit unit) => unit == PdfGraphicsUnit.Centimeter ? 72 / 2.54f : 1;
}

// The other spelling of the converter, as one renderer calls it.
public class PdfUnitConvertor : PdfUnitConverter { }

public class PdfLayoutResult
{
    internal PdfLayoutResult(RectangleF bounds) => Bounds = bounds;

    public RectangleF Bounds { get; }
}

public class PdfImage
{
    internal readonly byte[] Data;

    private PdfImage(byte[] data) => Data = data;

    // Reads the whole image (PNG, JPEG or BMP) from the start of the stream, wherever it stands.
    public static PdfImage FromStream(Stream stream)
    {
        if (stream.CanSeek) stream.Position = 0;
        var copy = new MemoryStream();
        stream.CopyTo(copy);
        return new PdfImage(copy.ToArray());
    }
}

public class PdfGraphics
{
    private readonly Func<SizeF> _size;
    private readonly List<Action<XGraphics, int, int>> _ops = new();

    internal PdfGraphics(Func<SizeF> size) => _size = size;

    public SizeF ClientSize => _size();

    // Adds a drawing step; it gets PDFsharp's graphics, the page number and the page count.
    internal void Add(Action<XGraphics, int, int> op) => _ops.Add(op);

    internal void Render(XGraphics g, float x, float y, int page, int count)
    {
        var state = g.Save();
        g.TranslateTransform(x, y);
        foreach (var op in _ops) op(g, page, count);
        g.Restore(state);
    }

    // Clips what draw adds to the rectangle.
    internal void Clip(RectangleF r, Action draw)
    {
        XGraphicsState state = null;
        Add((g, _, _) =>
        {
            state = g.Save();
            g.IntersectClip(new XRect(r.X, r.Y, r.Width, r.Height));
        });
        draw();
        Add((g, _, _) => g.Restore(state));
    }

    public void DrawString(string s, PdfFont font, PdfBrush brush, float x, float y) =>
        DrawLines(font.Lines(s, 0), font, brush, new RectangleF(x, y, 0, 0), null);

    // Draws lines of text in a rectangle, aligned as the format says (left and top without one).
    internal void DrawLines(List<string> lines, PdfFont font, PdfBrush brush, RectangleF r, PdfStringFormat format)
    {
        var y = r.Y + (format?.LineAlignment == PdfVerticalAlignment.Middle ? (r.Height - lines.Count * font.Height) / 2 : 0);
        foreach (var line in lines)
        {
            var space = format == null || format.Alignment == PdfTextAlignment.Left ? 0 : r.Width - font.MeasureString(line).Width;
            var x = r.X + (format?.Alignment == PdfTextAlignment.Center ? space / 2 : space);
            var top = y;
            if (line.Length > 0 && brush.Visible)
                Add((g, _, _) => g.DrawString(line, font.X, brush.X, x, top, XStringFormats.TopLeft));
            y += font.Height;
        }
    }

    public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2)
    {
        if (pen.Visible) Add((g, _, _) => g.DrawLine(pen.X, x1, y1, x2, y2));
    }

    public void DrawRectangle(PdfPen pen, PdfBrush brush, float x, float y, float width, float height) => Add((g, _, _) =>
    {
        if (brush?.Visible == true) g.DrawRectangle(brush.X, x, y, width, height);
        if (pen?.Visible == true) g.DrawRectangle(pen.X, x, y, width, height);
    });

    public void DrawImage(PdfImage image, float x, float y, float width, float height) =>
        Add((g, _, _) => g.DrawImage(XImage.FromStream(new MemoryStream(image.Data)), x, y, width, height));
}
