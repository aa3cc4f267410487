/*
 * Builds a landscape A4 PDF listing objects and their work zones in one paginated grid and saves
 * it to a temporary file. Render sets page size and margins, adds the first page, and installs a
 * header and footer as document templates so they appear on every page. RenderPages then builds a
 * 15-column grid whose heading row repeats, and AddOverviewGrid appends one row per work zone plus
 * a blank separator per object. All lengths go through CMtoPt, which caches centimetre-to-point
 * conversions in a static dictionary shared by all instances.
 */
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Print
{
    public class PdfRenderer
    {
        private const PdfFontFamily _PDF_FONT_FAMILIY = PdfFontFamily.Helvetica;

        private static readonly PdfBrush _BLACK = PdfBrushes.Black;

        private static readonly PdfPen _BLACK_PEN = new PdfPen(_BLACK, 0.5f);

        private static readonly PdfUnitConverter _C = new PdfUnitConverter();

        private static readonly PdfFont _PRINT_EXTRA_SMALL = new PdfStandardFont(_PDF_FONT_FAMILIY, 6.5f);
        private static readonly PdfFont _PRINT_EXTRA_SMALL_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 6.5f, PdfFontStyle.Bold);

        private static readonly PdfFont _PRINT_LARGE_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 12f, PdfFontStyle.Bold);
        private static readonly PdfFont _PRINT_MEDIUM_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 9f, PdfFontStyle.Bold);
        private static readonly PdfStringFormat _LEFT = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);

        private static readonly PdfStringFormat _RIGHT = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle);

        /// <summary>
        /// Maps a centimetre value to its point value, keyed by the exact float passed, so 0.4f and
        /// 0.40001f are separate entries.
        /// </summary>
        private static readonly ConcurrentDictionary<float, float> _UNIT_CACHE = new ConcurrentDictionary<float, float>();

        private static readonly PdfBrush _WHITE = PdfBrushes.White;

        /// <summary>
        /// 0.4 cm, about 11.3 pt (1 cm = 72/2.54 pt); used for the heading row and for every data
        /// and separator row.
        /// </summary>
        private static readonly float _ROW_HEIGHT = CMtoPt(0.4f);

        /// <summary>
        /// Base style for all data cells; it is cloned wherever a row or cell needs it, so per-cell
        /// font or alignment changes do not touch this shared instance.
        /// </summary>
        private static readonly PdfGridCellStyle _WORKZONE_CELL_STYLE;

        /// <summary>
        /// Static field initializers run before this body, so the fonts, pen and brushes above
        /// already exist when the style is built.
        /// </summary>
        static PdfRenderer()
        {
            _WORKZONE_CELL_STYLE =
                new PdfGridCellStyle()
                {
                    Font = _PRINT_EXTRA_SMALL,
                    Borders =
                    {
                        All = _BLACK_PEN
                    },
                    TextBrush = _BLACK,
                    BackgroundBrush = _WHITE,
                    StringFormat = _LEFT
                };
        }

        public delegate void RenderProcessUpdateUpdate(double process);

        public event SOLVONEX.UI.Views.Modules.SchedulingPrint.Items.PdfRenderer.RenderProcessUpdateUpdate? RenderProcessChanged;

        /// <summary>
        /// Appends the rows of one object to the shared grid: column 0 object name, 1 zone number,
        /// 2 employee, 3 rule, 4 to 10 Monday to Sunday, 11 and 13 the zone's week and month hours,
        /// 12 and 14 the object's week and month totals.
        /// </summary>
        private void AddOverviewGrid(PdfGrid overviewGrid, ObjectOverviewDetail objectOverviewDetail)
        {
            // Order the workzones by number
            var sortedWorkzones = objectOverviewDetail.ObjectWorkZones.OrderBy(x => x.Workzone.Number.PadLeft(5, '0')).ToList();
            var first = true;
            // The final zone after sorting, whose row also carries the totals; null when the
            // object has no zones, in which case the loop is skipped and only the blank row is
            // added.
            var lastWorkZone = sortedWorkzones.LastOrDefault();

            foreach (var objectWorkZone in sortedWorkzones)
            {
                PdfGridRow row = overviewGrid.Rows.Add();
                row.Height = _ROW_HEIGHT;
                row.ApplyStyle((PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone());

                // Only an object's first row shows its name, in bold, so the zones below read as
                // one group.
                if (first)
                {
                    first = false;

                    row.Cells[0].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                    row.Cells[0].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
                    row.Cells[0].Value = objectOverviewDetail.Name ?? "";
                }

                row.Cells[1].Value = "R " + objectWorkZone.Workzone.Number;
                var employee = objectWorkZone.Employee;
                // Zones without an employee show "-", otherwise employee number, then last name, a
                // comma and first name.
                row.Cells[2].Value = employee != null ? $"{employee.EmployeeNumber} - {employee.LastName}, {employee.FirstName}" : "-";
                row.Cells[3].Value = objectWorkZone.RuleType;

                // Week rules
                if (objectWorkZone.WeekRules.TryGetValue(DayOfWeek.Monday, out var monday))
                {
                    // Cells 4 to 10 follow the heading order Mo. to So.; a day absent from
                    // WeekRules leaves its cell empty.
                    row.Cells[4].Value = monday;
                }
                if (objectWorkZone.WeekRules.TryGetValue(DayOfWeek.Tuesday, out var tuesday))
                {
                    row.Cells[5].Value = tuesday;
                }
                if (objectWorkZone.WeekRules.TryGetValue(DayOfWeek.Wednesday, out var wednesday))
                {
                    row.Cells[6].Value = wednesday;
                }
                if (objectWorkZone.WeekRules.TryGetValue(DayOfWeek.Thursday, out var thursday))
                {
                    row.Cells[7].Value = thursday;
                }
                if (objectWorkZone.WeekRules.TryGetValue(DayOfWeek.Friday, out var friday))
                {
                    row.Cells[8].Value = friday;
                }
                if (objectWorkZone.WeekRules.TryGetValue(DayOfWeek.Saturday, out var saturday))
                {
                    row.Cells[9].Value = saturday;
                }
                if (objectWorkZone.WeekRules.TryGetValue(DayOfWeek.Sunday, out var sunday))
                {
                    row.Cells[10].Value = sunday;
                }

                // Work Times
                row.Cells[11].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                // The cell gets its own cloned style before the alignment change, so the change
                // stays on this cell.
                row.Cells[11].Style.StringFormat = _RIGHT;
                // "F" uses the current culture's default number of decimals, e.g. 37.5 becomes
                // "37.50h", or "37,50h" under a German culture.
                row.Cells[11].Value = objectWorkZone.WeekWorkTime.ToString("F") + "h";

                // Month work time
                row.Cells[13].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                row.Cells[13].Style.StringFormat = _RIGHT;
                row.Cells[13].Value = objectWorkZone.MonthWorkTime.ToString("F") + "h";

                // Reference comparison with the last sorted zone; with a single zone, one row
                // carries both the object name and the totals.
                if (objectWorkZone == lastWorkZone)
                {
                    // Total week
                    row.Cells[12].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                    row.Cells[12].Style.StringFormat = _RIGHT;
                    row.Cells[12].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
                    row.Cells[12].Value = objectOverviewDetail.TotalWeekWorkTime.ToString("F") + "h";

                    // Total month
                    row.Cells[14].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                    row.Cells[14].Style.StringFormat = _RIGHT;
                    row.Cells[14].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
                    row.Cells[14].Value = objectOverviewDetail.TotalMonthWorkTime.ToString("F") + "h";
                }
            }

            // Blank separator row after each object, added also when the object has no zones.
            var emptyRow = overviewGrid.Rows.Add();
            emptyRow.ApplyStyle((PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone());
            emptyRow.Height = _ROW_HEIGHT;
        }

        /// <summary>
        /// Builds a 0.5 cm strip set as the document's bottom template, so it is drawn on every
        /// page, including pages created when the grid paginates.
        /// </summary>
        private void AddFooter(PdfDocument document, PdfPage page)
        {
            var footerTemplate = new PdfPageTemplateElement(new RectangleF(
                    0,
                    0,
                    page.GetClientSize().Width,
                    CMtoPt(0.5f)));

            var fieldNumber = new PdfPageNumberField(_PRINT_EXTRA_SMALL_BOLD, _BLACK);
            var fieldCount = new PdfPageCountField(_PRINT_EXTRA_SMALL_BOLD, _BLACK);

            // Page number and page count fields are resolved per page at layout time, so page two
            // of five shows 2 and 5 in the text.
            var compositeField = new PdfCompositeField(_PRINT_EXTRA_SMALL_BOLD, _BLACK, "Seite {0} von {1}", fieldNumber, fieldCount)
            {
                Bounds = footerTemplate.Bounds
            };
            // Drawn 24.8 cm from the left edge of the 26.7 cm wide client area, leaving about 1.9
            // cm at the right end of the strip for the page text.
            compositeField.Draw(footerTemplate.Graphics, new PointF(CMtoPt(24.8f), 0f));

            var footerTemplateLeft = new PdfCompositeField(_PRINT_EXTRA_SMALL, _BLACK,
                "Legende: AN = Arbeitnehmer, h/W. = Stunden pro Woche, h/M. = Stunden pro Monat (inkl. Feiertage)", fieldNumber, fieldCount)
            {
                Bounds = footerTemplate.Bounds
            };
            // The legend starts at the left edge of the same strip as the page text.
            footerTemplateLeft.Draw(footerTemplate.Graphics, new PointF(0f, 0f));

            document.Template.Bottom = footerTemplate;
        }

        /// <summary>
        /// Draws the month title at the top left of a 1 cm strip set as the document's top
        /// template; new DateTime throws for a month outside 1 to 12, and "MMMM" yields the current
        /// culture's month name.
        /// </summary>
        private void AddHeader(PdfDocument document, PdfPage page, short year, short month)
        {
            var monthDate = new DateTime(year, month, 1);

            var headerTemplate = new PdfPageTemplateElement(new RectangleF(
                    0,
                    0,
                    page.GetClientSize().Width,
                    CMtoPt(1)));

            headerTemplate.Graphics.DrawString($"Objektübersicht {monthDate.ToString("MMMM yyyy")}", _PRINT_LARGE_BOLD, _BLACK, CMtoPt(0), CMtoPt(0));
            document.Template.Top = headerTemplate;
        }

        /// <summary>
        /// Render calls this before adding the first page so that page gets A4 landscape with 1.5
        /// cm left and right and 1 cm top and bottom margins.
        /// </summary>
        private void ApplyPageSettings(PdfDocument document)
        {
            var pageSettings = document.PageSettings;

            pageSettings.Size = PdfPageSize.A4;
            pageSettings.Orientation = PdfPageOrientation.Landscape;
            pageSettings.Margins.Left = CMtoPt(1.5f);
            pageSettings.Margins.Right = CMtoPt(1.5f);
            pageSettings.Margins.Top = CMtoPt(1f);
            pageSettings.Margins.Bottom = CMtoPt(1f);
        }

        /// <summary>
        /// Converts centimetres to points, computing each distinct value once through the shared
        /// converter, e.g. CMtoPt(1) gives about 28.35 and later calls with 1 read the cached
        /// value.
        /// </summary>
        private static float CMtoPt(float cm)
        {
            if (!_UNIT_CACHE.ContainsKey(cm))
                _UNIT_CACHE[cm] = _C.ConvertUnits(cm, PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
            return _UNIT_CACHE[cm];
        }

        /// <summary>
        /// Render the pdf document.
        /// </summary>
        public string Render(short year, short month, List<ObjectOverviewDetail> allResultViewModels)
        {
            // The name combines the current local time and a new GUID, so two renders in the same
            // second still get distinct paths in the temp folder; the path is returned to the
            // caller and the file is not deleted here.
            string documentPath = Path.Combine(Path.GetTempPath(), string.Format("{0:yyyy-MM-dd}_{0:HH-mm-ss}_Objektübersicht_{1}.pdf", DateTime.Now, Guid.NewGuid()));

            var document = new PdfDocument();

            // Apply page settings
            ApplyPageSettings(document);

            // Add page
            var page = document.Pages.Add();

            // Add header
            AddHeader(document, page, year, month);

            // Add footer
            AddFooter(document, page);

            // Only this one page is added explicitly; the grid's Paginate layout adds further
            // pages as rows overflow the 17 cm bounds.
            RenderPages(page, allResultViewModels);

            // Progress is reported with two fixed values, once before and once after the file is
            // saved; no intermediate values are raised by this class.
            RenderProcessChanged?.Invoke(101);

            //Save and close document
            document.Save(documentPath);
            RenderProcessChanged?.Invoke(102);

            return documentPath;
        }

        /// <summary>
        /// Builds the single grid for all objects: columns and headings are fixed first, then each
        /// detail appends its rows, and the grid is drawn once at the top left of the given page.
        /// </summary>
        private void RenderPages(PdfPage page, List<ObjectOverviewDetail> objectOverviewDetails)
        {
            var P_STYLE_GRID_CONTENT = new PdfGridCellStyle()
            {
                Font = _PRINT_MEDIUM_BOLD,
                Borders =
                {
                    All = _BLACK_PEN
                },
                TextBrush = _BLACK,
                StringFormat = _LEFT
            };

            // Create grid
            var grid = new PdfGrid();

            // Define columns
            grid.Columns.Add(15);

            // Repeat heading for next page
            grid.RepeatHeader = true;
            // RepeatHeader redraws the heading row on each new page; AllowRowBreakAcrossPages lets
            // a row be split across a page break instead of moved whole.
            grid.AllowRowBreakAcrossPages = true;
            // The 26.7 cm width matches the landscape A4 client width, 29.7 cm minus two 1.5 cm
            // margins, and the 17 cm height lies within the 19 cm client height.
            var gridFormat = new PdfGridLayoutFormat()
            {
                Break = PdfLayoutBreakType.FitElement,
                Layout = PdfLayoutType.Paginate,
                PaginateBounds = new RectangleF(0f, 0f, CMtoPt(26.7f), CMtoPt(17f))
            };

            var header = grid.Headers.Add(1)[0];
            var headerIdx = -1;

            // The fifteen widths, in column order, sum to 26.5 cm, just under the 26.7 cm paginate
            // width; changing a width or adding a column needs the heading texts below and the
            // cell indices in AddOverviewGrid kept in step.
            grid.Columns[++headerIdx].Width = CMtoPt(5.5f);
            grid.Columns[++headerIdx].Width = CMtoPt(1.5f);
            grid.Columns[++headerIdx].Width = CMtoPt(4.5f);
            grid.Columns[++headerIdx].Width = CMtoPt(2);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(2f);
            grid.Columns[++headerIdx].Width = CMtoPt(1f);
            grid.Columns[++headerIdx].Width = CMtoPt(2f);

            header.Height = _ROW_HEIGHT;
            // Headings use 9 pt bold, larger than the 6.5 pt data rows, but keep the same 0.4 cm
            // row height.
            header.ApplyStyle((PdfGridCellStyle)P_STYLE_GRID_CONTENT.Clone());

            headerIdx = -1;
            // Heading texts in column order match the cell indices AddOverviewGrid fills; column 0
            // holds the object name on each object's first row.
            header.Cells[++headerIdx].Value = "KST";
            header.Cells[++headerIdx].Value = "Revier";
            header.Cells[++headerIdx].Value = "AN";
            header.Cells[++headerIdx].Value = "Regel";
            header.Cells[++headerIdx].Value = "Mo.";
            header.Cells[++headerIdx].Value = "Di.";
            header.Cells[++headerIdx].Value = "Mi.";
            header.Cells[++headerIdx].Value = "Do.";
            header.Cells[++headerIdx].Value = "Fr.";
            header.Cells[++headerIdx].Value = "Sa.";
            header.Cells[++headerIdx].Value = "So.";
            header.Cells[++headerIdx].Value = "h/W.";
            header.Cells[++headerIdx].Value = "Summe h/W.";
            header.Cells[++headerIdx].Value = "h/M.";
            header.Cells[++headerIdx].Value = "Summe h/M.";

            // All objects' rows go into the same grid, so objects follow one another across page
            // breaks rather than each starting a new page.
            foreach (var objectOverviewDetail in objectOverviewDetails)
            {
                AddOverviewGrid(grid, objectOverviewDetail);
            }

            // Draw table to PDF page
            grid.Draw(page, new PointF(CMtoPt(0), CMtoPt(0)), gridFormat);
        }
    }
}
