// Stand-in for Syncfusion.Pdf.Grid (Syncfusion is not served by the registry): a table of columns
// and rows with cell styles, column spans, header rows and page breaks. A cell takes its font,
// brushes, borders and padding from its style (ApplyStyle gives every cell of a row the same style,
// row styles write into it), its format from the cell, its style or its column. Rows without a
// height are as high as their text and padding; text stays inside its cell.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Grid;

public class PdfPaddings
{
    public PdfPaddings(float left, float top, float right, float bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    public float Left { get; set; }
    /// <summary>
    /// Top and Bottom can only be set through the constructor in this stub, while Syncfusion's
    /// PdfPaddings lets all four sides be set.
    /// </summary>
    public float Top { get; }
    public float Right { get; set; }
    public float Bottom { get; }

    internal PdfPaddings Copy() => (PdfPaddings)MemberwiseClone();
}

public class PdfBorders
{
    private static readonly PdfPen Default = new(PdfBrushes.Black, 0.5f);

    public PdfPen Left { get; set; } = Default;
    public PdfPen Right { get; set; } = Default;
    public PdfPen Top { get; set; } = Default;
    public PdfPen Bottom { get; set; } = Default;

    public PdfPen All
    {
        set => Left = Right = Top = Bottom = value;
    }

    internal PdfBorders Copy() => (PdfBorders)MemberwiseClone();
}

public class PdfGridCellStyle
{
    public PdfFont Font { get; set; }
    public PdfBorders Borders { get; private set; } = new();
    public PdfBrush TextBrush { get; set; }
    public PdfBrush BackgroundBrush { get; set; }
    public PdfStringFormat StringFormat { get; set; }
    public PdfPaddings CellPadding { get; set; }

    public object Clone()
    {
        var clone = (PdfGridCellStyle)MemberwiseClone();
        clone.Borders = Borders.Copy();
        clone.CellPadding = CellPadding?.Copy();
        return clone;
    }
}

public class PdfGridStyle
{
    public PdfPaddings CellPadding { get; } = new(2, 1, 2, 1);
}

// Sets the value on the style of every cell of the row.
public class PdfGridRowStyle
{
    private readonly PdfGridRow _row;

    internal PdfGridRowStyle(PdfGridRow row) => _row = row;

    public PdfBrush BackgroundBrush
    {
        set => _row.Cells.ForEach(c => c.Style.BackgroundBrush = value);
    }

    public PdfFont Font
    {
        set => _row.Cells.ForEach(c => c.Style.Font = value);
    }
}

public class PdfGridCell
{
    private PdfGridCellStyle _style;

    public object Value { get; set; }
    public PdfGridCellStyle Style { get => _style ??= new(); set => _style = value; }
    public PdfStringFormat StringFormat { get; set; }
    public int ColumnSpan { get; set; } = 1;
}

public class PdfGridRow
{
    private readonly PdfGrid _grid;
    private readonly List<PdfGridCell> _cells = new();

    internal PdfGridRow(PdfGrid grid)
    {
        _grid = grid;
        Style = new PdfGridRowStyle(this);
    }

    // One cell per column of the grid.
    public List<PdfGridCell> Cells
    {
        get
        {
            while (_cells.Count < _grid.Columns.Count) _cells.Add(new());
            return _cells;
        }
    }

    public float Height { get; set; }
    public PdfGridRowStyle Style { get; }

    public void ApplyStyle(PdfGridCellStyle style) => Cells.ForEach(c => c.Style = style);
}

public class PdfGridRowCollection : List<PdfGridRow>
{
    private readonly PdfGrid _grid;

    internal PdfGridRowCollection(PdfGrid grid) => _grid = grid;

    public PdfGridRow Add()
    {
        var row = new PdfGridRow(_grid);
        Add(row);
        return row;
    }

    public PdfGridRow[] Add(int count) => Enumerable.Range(0, count).Select(_ => Add()).ToArray();
}

public class PdfGridColumn
{
    public float Width { get; set; }
    public PdfStringFormat Format { get; set; }
}

public class PdfGridColumnCollection : List<PdfGridColumn>
{
    public PdfGridColumn Add()
    {
        var column = new PdfGridColumn();
        Add(column);
        return column;
    }

    public void Add(int count)
    {
        for (var i = 0; i < count; i++) Add();
    }
}

public class PdfGridLayoutFormat
{
    public PdfLayoutBreakType Break { get; set; }
    public PdfLayoutType Layout { get; set; }
    public RectangleF PaginateBounds { get; set; }
}

public class PdfGrid
{
    private static readonly PdfFont DefaultFont = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

    public PdfGrid()
    {
        Rows = new PdfGridRowCollection(this);
        Headers = new PdfGridRowCollection(this);
    }

    public PdfGridColumnCollection Columns { get; } = new();
    public PdfGridRowCollection Rows { get; }
    public PdfGridRowCollection Headers { get; }
    public PdfGridStyle Style { get; } = new();
    public bool RepeatHeader { get; set; }
    public bool AllowRowBreakAcrossPages { get; set; }

    public void Draw(PdfGraphics graphics, float x, float y) => Layout(null, graphics, x, y, null);

    public PdfLayoutResult Draw(PdfPage page, float x, float y) => Layout(page, page.Graphics, x, y, null);

    // Breaks onto new pages of the document where a row would pass the bottom of the paginate
    // bounds; there the grid goes on at their top left, below the header rows if RepeatHeader.
    public PdfLayoutResult Draw(PdfPage page, PointF location, PdfGridLayoutFormat format) =>
        Layout(page, page.Graphics, location.X, location.Y, format);

    /// <summary>
    /// AllowRowBreakAcrossPages is never read here, so a row is never split across pages, while
    /// Syncfusion can split it when that property is true.
    /// </summary>
    private PdfLayoutResult Layout(PdfPage page, PdfGraphics g, float x, float y, PdfGridLayoutFormat format)
    {
        float top = y, bottom = format?.PaginateBounds.Bottom ?? float.MaxValue;
        foreach (var header in Headers) y = DrawRow(g, Cells(header), x, y);
        var empty = true;
        foreach (var row in Rows)
        {
            var cells = Cells(row);
            if (!empty && y + cells.Height > bottom)
            {
                page = page.Document.Pages.Add();
                g = page.Graphics;
                x = format.PaginateBounds.X;
                y = top = format.PaginateBounds.Y;
                if (RepeatHeader) foreach (var header in Headers) y = DrawRow(g, Cells(header), x, y);
            }
            y = DrawRow(g, cells, x, y);
            empty = false;
        }
        return new PdfLayoutResult(new RectangleF(x, top, Columns.Sum(c => c.Width), y - top));
    }

    private record Cell(float X, float Width, PdfGridCellStyle Style, PdfPaddings Padding, PdfFont Font, PdfStringFormat Format, List<string> Lines);

    private record RowCells(List<Cell> List, float Height);

    // Resolves the cells of a row (a spanning cell covers the cells after it) and its height.
    private RowCells Cells(PdfGridRow row)
    {
        var list = new List<Cell>();
        float x = 0;
        for (int i = 0, span; i < Columns.Count; i += span)
        {
            var cell = row.Cells[i];
            span = cell.ColumnSpan;
            var width = Columns.Skip(i).Take(span).Sum(c => c.Width);
            var style = cell.Style;
            var padding = style.CellPadding ?? Style.CellPadding;
            var font = style.Font ?? DefaultFont;
            var format = cell.StringFormat ?? style.StringFormat ?? Columns[i].Format;
            var wrap = format?.WordWrap == PdfWordWrapType.None ? 0 : width - padding.Left - padding.Right;
            list.Add(new Cell(x, width, style, padding, font, format, font.Lines(cell.Value?.ToString() ?? "", wrap)));
            x += width;
        }
        return new RowCells(list, row.Height > 0 ? row.Height
            : list.Max(c => c.Lines.Count * c.Font.Height + c.Padding.Top + c.Padding.Bottom));
    }

    private static float DrawRow(PdfGraphics g, RowCells row, float x, float y)
    {
        foreach (var c in row.List)
        {
            float left = x + c.X, right = left + c.Width, bottom = y + row.Height;
            if (c.Style.BackgroundBrush != null) g.DrawRectangle(null, c.Style.BackgroundBrush, left, y, c.Width, row.Height);
            var p = c.Padding;
            g.Clip(new RectangleF(left, y, c.Width, row.Height), () => g.DrawLines(c.Lines, c.Font, c.Style.TextBrush ?? PdfBrushes.Black,
                new RectangleF(left + p.Left, y + p.Top, c.Width - p.Left - p.Right, row.Height - p.Top - p.Bottom), c.Format));
            var b = c.Style.Borders;
            g.DrawLine(b.Top, left, y, right, y);
            g.DrawLine(b.Bottom, left, bottom, right, bottom);
            g.DrawLine(b.Left, left, y, left, bottom);
            g.DrawLine(b.Right, right, y, right, bottom);
        }
        return y + row.Height;
    }
}
