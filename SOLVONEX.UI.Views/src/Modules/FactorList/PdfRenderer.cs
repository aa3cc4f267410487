/*
 * Renders a monthly factor list as a landscape A4 PDF in the temp folder and returns the file
 * path. Render applies the page settings and installs a title header and a page-number footer as
 * document templates. It then builds one 16-column grid in which each EmployeeFactors adds one row
 * per zone plus an empty separator row. The grid is drawn once with pagination, so it flows over
 * as many pages as it needs and repeats its header on each. Fonts, styles and unit conversions are
 * static and shared by all instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SOLVONEX.UI.Views.Modules.FactorList.Print.Model;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

using SyncGrid = Syncfusion.Pdf.Grid;

namespace SOLVONEX.UI.Views.Modules.FactorList;

public class PdfRenderer
{
    private const PdfFontFamily _PDF_FONT_FAMILIY = PdfFontFamily.Helvetica;
    private static readonly PdfBrush _BLACK = PdfBrushes.Black;
    private static readonly PdfPen _BLACK_PEN = new PdfPen(_BLACK, 0.5f);
    private static readonly PdfUnitConverter _C = new PdfUnitConverter();

    private static readonly PdfFont _PRINT_EXTRA_SMALL = new PdfStandardFont(_PDF_FONT_FAMILIY, 6.5f);
    private static readonly PdfFont _PRINT_EXTRA_SMALL_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 6.5f,
                                                              PdfFontStyle.Bold);
    private static readonly PdfFont _PRINT_LARGE_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 12f, PdfFontStyle.Bold);
    private static readonly PdfFont _PRINT_MEDIUM_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 9f, PdfFontStyle.Bold);
    private static readonly PdfStringFormat _LEFT = new PdfStringFormat(PdfTextAlignment.Left,
                                                        PdfVerticalAlignment.Middle);
    private static readonly PdfStringFormat _RIGHT = new PdfStringFormat(PdfTextAlignment.Right,
                                                         PdfVerticalAlignment.Middle);
    /// <summary>
    /// Maps a centimetre value to its point value; CMtoPt fills it lazily.
    /// </summary>
    private static readonly ConcurrentDictionary<float, float> _UNIT_CACHE = new();
    private static readonly PdfBrush _WHITE = PdfBrushes.White;
    /// <summary>
    /// Static initializers run in textual order, and CMtoPt needs _C and _UNIT_CACHE. Both are
    /// declared above this field, so moving it above them would make the conversion see null
    /// fields.
    /// </summary>
    private static readonly float _ROW_HEIGHT = CMtoPt(.4f);
    /// <summary>
    /// Shared template that is cloned before each use. Per-cell changes such as the bold font or
    /// the yellow or red background then never alter the template or other cells.
    /// </summary>
    private static readonly SyncGrid.PdfGridCellStyle _WORKZONE_CELL_STYLE = new SyncGrid.PdfGridCellStyle
            {
                Font = _PRINT_EXTRA_SMALL,
                Borders = { All = _BLACK_PEN },
                TextBrush = _BLACK,
                BackgroundBrush = _WHITE,
                StringFormat = _LEFT
            };

    public delegate void RenderProcessUpdateUpdate(double process);

    /// <summary>
    /// Raised by Render with 101 after the grid is laid out and with 102 after the file is saved.
    /// </summary>
    public event RenderProcessUpdateUpdate RenderProcessChanged;

    /// <summary>
    /// Appends one employee's rows to the shared grid. The cell indexes 0–15 must match the column
    /// order and headers set up in RenderPages.
    /// </summary>
    private void AddFactorsGrid(SyncGrid.PdfGrid factorsGrid, EmployeeFactors factors)
    {
        // Zones with the default cost unit come first, because false sorts before true. Ties are
        // broken by cost unit and then by zone number padded to five digits, so "7" becomes
        // "00007" and sorts before "00012", not after "12" as plain string order would put it.
        var factorsProjection = factors.EmployeeZones
                                       .OrderBy(x => !x.IsDefaultCostUnit)
                                       .ThenBy(x => x.Object.CostUnit)
                                       .ThenBy(x => x.Workzone.Number.PadLeft(5, '0'))
                                       .ToList();

        var isFirstRow = true;

        // Last throws on an empty sequence, so each EmployeeFactors passed in needs at least one
        // zone.
        var lastProjection = factorsProjection.Last();

        foreach (var employeeZone in factorsProjection)
        {
            var row = factorsGrid.Rows.Add();
            row.Height = _ROW_HEIGHT;
            // Each row gets its own clone so that later per-cell style changes stay local to that
            // row.
            row.ApplyStyle((SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone());

            // Only the employee's first row carries the name and default cost unit in columns 0
            // and 1; those cells stay blank on the following rows.
            if (isFirstRow)
            {
                isFirstRow = false;
                row.Cells[0].Style = (SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                row.Cells[0].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
                row.Cells[0].Value = $"{factors.Number} - {factors.Name}";
                row.Cells[1].Value = factors.DefaultCostUnit ?? "";
            }

            // Marks the zone that uses the default cost unit in yellow and bold.
            if (employeeZone.IsDefaultCostUnit)
            {
                row.Cells[2].Style = (SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                row.Cells[2].Style.BackgroundBrush = PdfBrushes.Yellow;
                row.Cells[2].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
            }
            // For example, cost unit "4711" in zone "3" shows as "4711 R3".
            row.Cells[2].Value = $"{employeeZone.Object.CostUnit} R{employeeZone.Workzone.Number}";
            row.Cells[3].Value = employeeZone.RuleType;

            // Columns 4–10 hold Monday to Sunday; a weekday with no rule leaves its cell empty.
            if (employeeZone.WeekRules.TryGetValue(DayOfWeek.Monday, out var mon))
            {
                row.Cells[4].Value = mon;
            }

            if (employeeZone.WeekRules.TryGetValue(DayOfWeek.Tuesday, out var tue))
            {
                row.Cells[5].Value = tue;
            }

            if (employeeZone.WeekRules.TryGetValue(DayOfWeek.Wednesday, out var wed))
            {
                row.Cells[6].Value = wed;
            }

            if (employeeZone.WeekRules.TryGetValue(DayOfWeek.Thursday, out var thu))
            {
                row.Cells[7].Value = thu;
            }

            if (employeeZone.WeekRules.TryGetValue(DayOfWeek.Friday, out var fri))
            {
                row.Cells[8].Value = fri;
            }

            if (employeeZone.WeekRules.TryGetValue(DayOfWeek.Saturday, out var sat))
            {
                row.Cells[9].Value = sat;
            }

            if (employeeZone.WeekRules.TryGetValue(DayOfWeek.Sunday, out var sun))
            {
                row.Cells[10].Value = sun;
            }

            row.Cells[11].Style = (SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
            row.Cells[11].Style.StringFormat = _RIGHT;
            // Formatted as currency in the current culture; a missing rate shows the text "fehlt".
            row.Cells[11].Value = employeeZone.ZoneSchedule.HourlyRate?.ToString("C") ?? "fehlt";

            // Column 12 is filled only when the rate and the target hours both exist, the billing
            // flag is not true (null counts as not true), and the tax type ID is 2 or 3. A null
            // tax type maps to -1 and never matches. For example, 15.50 × 38.5 gives 596.75.
            if (employeeZone.ZoneSchedule.HourlyRate is not null && employeeZone.ZoneSchedule.HoursTarget is not null)
            {
                short[] slTypes = [2, 3];
                if (employeeZone.ZoneSchedule.IsActualBilling != true && slTypes.Contains(employeeZone.ZoneSchedule.TY_S_EmployeeTaxTypeID ?? -1))
                {
                    var sl = Math.Round(employeeZone.ZoneSchedule.HourlyRate.Value * employeeZone.ZoneSchedule.HoursTarget.Value, 2,
                                      MidpointRounding.AwayFromZero);
                    row.Cells[12].Style = (SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                    row.Cells[12].Style.StringFormat = _RIGHT;
                    row.Cells[12].Value = $"{sl:C}";
                }
            }

            row.Cells[13].Style = (SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
            row.Cells[13].Style.StringFormat = _RIGHT;
            // "F" uses the culture's default number of decimals, so under a two-decimal culture
            // 38.5 prints as "38.50h".
            row.Cells[13].Value = employeeZone.WeekWorkTime.ToString("F") + "h";

            // The employee totals go only into the last zone row, so they appear once, at the
            // bottom of each block.
            if (employeeZone == lastProjection)
            {
                row.Cells[14].Style = (SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                row.Cells[14].Style.StringFormat = _RIGHT;
                row.Cells[14].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
                row.Cells[14].Value = factors.TotalWeekWorkDays.ToString("F");

                row.Cells[15].Style = (SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                row.Cells[15].Style.StringFormat = _RIGHT;
                row.Cells[15].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
                row.Cells[15].Value = factors.TotalWeekWorkTime.ToString("F") + "h";
                // A weekly total above 40 hours is shown white on red; exactly 40.0 keeps the
                // normal style.
                if (factors.TotalWeekWorkTime > 40.0)
                {
                    row.Cells[15].Style.TextBrush = _WHITE;
                    row.Cells[15].Style.BackgroundBrush = PdfBrushes.Red;
                }
            }
        }

        // A blank row follows every employee block, including the last.
        var separation = factorsGrid.Rows.Add();
        separation.ApplyStyle((SyncGrid.PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone());
        separation.Height = _ROW_HEIGHT;
    }

    /// <summary>
    /// Installs a 0.5 cm bottom template for the whole document. The page number and page count
    /// fields are automatic fields that the library fills in for each page.
    /// </summary>
    private void AddFooter(PdfDocument document, PdfPage page)
    {
        var footerTemplate = new PdfPageTemplateElement(new RectangleF(0, 0, page.GetClientSize().Width, CMtoPt(0.5f)));
        var pageNumberField = new PdfPageNumberField(_PRINT_EXTRA_SMALL_BOLD, _BLACK);
        var pageCountField = new PdfPageCountField(_PRINT_EXTRA_SMALL_BOLD, _BLACK);
        var compositeField = new PdfCompositeField(
            _PRINT_EXTRA_SMALL_BOLD,
            _BLACK,
            "Seite {0} von {1}",
            pageNumberField,
            pageCountField)
        {
            Bounds = footerTemplate.Bounds
        };
        // The offset of 24.8 cm lies within the 26.7 cm client width (29.7 cm landscape A4 minus
        // 1.5 cm margins on each side), so the text sits near the right edge.
        compositeField.Draw(footerTemplate.Graphics, new PointF(CMtoPt(24.8f), 0));
        document.Template.Bottom = footerTemplate;
    }

    /// <summary>
    /// Draws "Faktorenliste" followed by the month name and year, formatted with the current
    /// culture, into a 1 cm top template. A month outside 1–12 makes the DateTime constructor
    /// throw.
    /// </summary>
    private void AddHeader(PdfDocument document, PdfPage page, short year, short month)
    {
        var firstOfMonth = new DateTime(year, month, 1);

        var headerTemplate = new PdfPageTemplateElement(new RectangleF(0, 0, page.GetClientSize().Width,
                                                        CMtoPt(1f)));
        headerTemplate.Graphics.DrawString($"Faktorenliste {firstOfMonth:MMMM yyyy}",
                                           _PRINT_LARGE_BOLD, _BLACK, CMtoPt(0f), CMtoPt(0f));
        document.Template.Top = headerTemplate;
    }

    private void ApplyPageSettings(PdfDocument document)
    {
        PdfPageSettings settings = document.PageSettings;
        settings.Size = PdfPageSize.A4;
        settings.Orientation = PdfPageOrientation.Landscape;
        settings.Margins.Left = CMtoPt(1.5f);
        settings.Margins.Right = CMtoPt(1.5f);
        settings.Margins.Top = CMtoPt(1.0f);
        settings.Margins.Bottom = CMtoPt(1.0f);
    }

    /// <summary>
    /// Converts centimetres to points (1 cm = 72 / 2.54 ≈ 28.35 pt) and stores each result, so
    /// repeated sizes are converted once.
    /// </summary>
    private static float CMtoPt(float cm)
    {
        if (!_UNIT_CACHE.ContainsKey(cm))
        {
            _UNIT_CACHE[cm] = _C.ConvertUnits(cm, PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
        }

        return _UNIT_CACHE[cm];
    }

    /// <summary>
    /// Page settings are applied before the first page is added, so that page gets A4 landscape and
    /// the margins. Only the first page is passed on, because the paginating grid adds any further
    /// pages itself.
    /// </summary>
    public string Render(short year, short month, List<EmployeeFactors> allResultViewModels)
    {
        // Date and time use hyphens because colons are not valid in Windows file names. The GUID
        // keeps two renders within the same second from overwriting each other.
        var fileName = string.Format("{0:yyyy-MM-dd}_{0:HH-mm-ss}_Faktorenliste_{1}.pdf", DateTime.Now, Guid.NewGuid());
        var filePath = Path.Combine(Path.GetTempPath(), fileName);

        var document = new PdfDocument();
        this.ApplyPageSettings(document);

        var page = document.Pages.Add();

        this.AddHeader(document, page, year, month);
        this.AddFooter(document, page);

        this.RenderPages(page, allResultViewModels);

        RenderProcessChanged?.Invoke(101);
        document.Save(filePath);
        RenderProcessChanged?.Invoke(102);

        return filePath;
    }

    private void RenderPages(PdfPage page, List<EmployeeFactors> factors)
    {
        // Header style: medium bold with borders and no background brush, unlike the white-filled
        // body rows.
        var cellStyle = new SyncGrid.PdfGridCellStyle
            {
                Font = _PRINT_MEDIUM_BOLD,
                Borders = { All = _BLACK_PEN },
                TextBrush = _BLACK,
                StringFormat = _LEFT
            };

        var employeeFactorsGrid = new SyncGrid.PdfGrid();
        // The widths set below add up to 26.5 cm (5 + 3×2 + 7×1 + 3×1.5 + 2×2), which fits the
        // 26.7 cm paginate width.
        employeeFactorsGrid.Columns.Add(16);
        // The header row repeats on every page, and tall rows may split across a page break
        // instead of being pushed whole to the next page.
        employeeFactorsGrid.RepeatHeader = true;
        employeeFactorsGrid.AllowRowBreakAcrossPages = true;

        // The bounds give each page a 26.7 cm wide area, the full client width, and 17 cm of
        // height, which stays within the 19 cm left after the top and bottom margins.
        var gridLayoutFormat = new SyncGrid.PdfGridLayoutFormat
        {
            Break = PdfLayoutBreakType.FitElement,
            Layout = PdfLayoutType.Paginate,
            PaginateBounds = new RectangleF(0, 0, CMtoPt(26.7f), CMtoPt(17.0f))
        };

        SyncGrid.PdfGridRow header = employeeFactorsGrid.Headers.Add(1)[0];

        var columnIndex = -1;
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(5f); // Arbeitnehmer
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(2f); // Stamm-KST
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(2f); // KST
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(2f); // Rule
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1f); // Mon
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1f); // Tue
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1f); // Wed
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1f); // Thu
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1f); // Fri
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1f); // Sat
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1f); // Sun
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1.5f); // Hourly rate
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1.5f); // Gesamteintrag
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(1.5f); // hours (week)
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(2f); // days (week)
        employeeFactorsGrid.Columns[++columnIndex].Width = CMtoPt(2f); // hours (overall)

        header.Height = _ROW_HEIGHT;
        header.ApplyStyle((SyncGrid.PdfGridCellStyle)cellStyle.Clone());
        // The index is reset so that the header cells line up with the widths set above.
        columnIndex = -1;
        header.Cells[++columnIndex].Value = "Arbeitnehmer";
        header.Cells[++columnIndex].Value = "Stamm-KST";
        header.Cells[++columnIndex].Value = "KST";
        header.Cells[++columnIndex].Value = "Regel";
        header.Cells[++columnIndex].Value = "Mo.";
        header.Cells[++columnIndex].Value = "Di.";
        header.Cells[++columnIndex].Value = "Mi.";
        header.Cells[++columnIndex].Value = "Do.";
        header.Cells[++columnIndex].Value = "Fr.";
        header.Cells[++columnIndex].Value = "Sa.";
        header.Cells[++columnIndex].Value = "So.";
        header.Cells[++columnIndex].Value = "EUR/h";
        header.Cells[++columnIndex].Value = "TS";
        header.Cells[++columnIndex].Value = "h/Woche";
        header.Cells[++columnIndex].Value = "Wochetage";
        header.Cells[++columnIndex].Value = "GESAMT";

        // Employee blocks appear in the order of the list passed in.
        foreach (var employeeFactors in factors)
        {
            AddFactorsGrid(employeeFactorsGrid, employeeFactors);
        }

        // Drawing starts at the client-area origin, and Paginate layout adds pages as the rows
        // overflow.
        employeeFactorsGrid.Draw(page, new PointF(CMtoPt(0f), CMtoPt(0f)), gridLayoutFormat);
    }
}
