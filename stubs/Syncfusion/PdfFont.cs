// Stand-in for Syncfusion.Pdf.Graphics' standard fonts and string formats (Syncfusion is not served
// by the registry). The standard font Helvetica is drawn with Liberation Sans (Debian's
// fonts-liberation; Arial on Windows), embedded with Unicode encoding so that umlauts print and the
// text can be read back from the file.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics;

public enum PdfFontFamily { Helvetica }

public enum PdfFontStyle { Regular, Bold }

public enum PdfTextAlignment { Left, Center, Right }

public enum PdfVerticalAlignment { Top, Middle }

public enum PdfWordWrapType { Word, None }

public class PdfStringFormat
{
    public PdfStringFormat() { }

    public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment)
    {
        Alignment = alignment;
        LineAlignment = lineAlignment;
    }

    public PdfTextAlignment Alignment { get; set; }
    public PdfVerticalAlignment LineAlignment { get; set; }
    public PdfWordWrapType WordWrap { get; set; }
}

public abstract class PdfFont
{
    // PDFsharp's font machinery is shared by every document, and pages are drawn from several
    // threads: every use of it goes through this lock.
    internal static readonly object Sync = new();
    private static XGraphics _measure;
    private readonly string _family;
    private readonly float _size;
    private readonly bool _bold;
    private XFont _x;

    static PdfFont() => GlobalFontSettings.FontResolver ??= new LiberationFontResolver();

    private protected PdfFont(string family, float size, bool bold)
    {
        _family = family;
        _size = size;
        _bold = bold;
    }

    internal XFont X
    {
        get
        {
            lock (Sync) return _x ??= new XFont(_family, _size, _bold ? XFontStyleEx.Bold : XFontStyleEx.Regular,
                new XPdfFontOptions(PdfFontEncoding.Unicode));
        }
    }

    internal float Height
    {
        get { lock (Sync) return (float)X.GetHeight(); }
    }

    public SizeF MeasureString(string text)
    {
        lock (Sync)
        {
            _measure ??= XGraphics.CreateMeasureContext(new XSize(1, 1), XGraphicsUnit.Point, XPageDirection.Downwards);
            return new SizeF((float)_measure.MeasureString(text, X).Width, Height);
        }
    }

    // Splits the text at its line breaks and, for a width above 0, wraps it at spaces (a word wider
    // than the width keeps a line of its own).
    internal List<string> Lines(string text, float width)
    {
        var lines = new List<string>();
        foreach (var paragraph in text.Replace("\r", "").Split('\n'))
        {
            if (width <= 0)
            {
                lines.Add(paragraph);
                continue;
            }
            var line = "";
            foreach (var word in paragraph.Split(' '))
            {
                var test = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && MeasureString(test).Width > width)
                {
                    lines.Add(line);
                    line = word;
                }
                else line = test;
            }
            lines.Add(line);
        }
        return lines;
    }
}

public class PdfStandardFont : PdfFont
{
    public PdfStandardFont(PdfFontFamily family, float size, PdfFontStyle style = PdfFontStyle.Regular)
        : base(family.ToString(), size, style == PdfFontStyle.Bold) { }
}

// Finds Helvetica's faces: Liberation Sans (same metrics) where fonts-liberation is installed,
// Arial in the Windows fonts folder.
internal sealed class LiberationFontResolver : IFontResolver
{
    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new(bold ? "Bold" : "Regular");

    public byte[] GetFont(string faceName) => File.ReadAllBytes(new[]
    {
        $"/usr/share/fonts/truetype/liberation/LiberationSans-{faceName}.ttf",
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), faceName == "Bold" ? "arialbd.ttf" : "arial.ttf"),
    }.FirstOrDefault(File.Exists) ?? throw new FileNotFoundException("Liberation Sans not found (install fonts-liberation)."));
}
