/*
 * Writes a landscape A4 PDF of employee factor rows, forty per page, to a temp file and returns
 * its path. Render applies the page settings and splits the list into chunks. RenderPage then
 * draws, for each chunk, a header with title, year and month, and a grid with one heading row and
 * one row per employee, filled from EmployeeItem properties. Centimetre positions go through
 * CMtoPt, which caches conversions in a static dictionary shared by all instances.
 */
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;

using Prism.Events;

using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLVONEX.UI.Views.Modules.FactorList.Print;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.FactorListEvaluation.Items
{
    public class PdfRenderer
    {
        private const PdfFontFamily PDF_FONT_FAMILIY = PdfFontFamily.Helvetica;

        private static readonly PdfBrush BLACK = PdfBrushes.Black;
        private static readonly PdfPen BLACK_PEN = new PdfPen(BLACK, 0.5f);
        private static readonly PdfUnitConverter C = new PdfUnitConverter();

        private static readonly PdfStringFormat CENTER = new PdfStringFormat
        {
            Alignment = PdfTextAlignment.Center,
            LineAlignment = PdfVerticalAlignment.Middle,
        };

        private static readonly PdfFont PRINT_EXTRA_SMALL =
            new PdfStandardFont(PDF_FONT_FAMILIY, 6.5f);

        private static readonly PdfFont PRINT_EXTRA_SMALL_BOLD =
            new PdfStandardFont(PDF_FONT_FAMILIY, 6.5f, PdfFontStyle.Bold);

        private static readonly PdfFont PRINT_LARGE_BOLD =
            new PdfStandardFont(PDF_FONT_FAMILIY, 12, PdfFontStyle.Bold);

        private static readonly PdfFont PRINT_MEDIUM =
            new PdfStandardFont(PDF_FONT_FAMILIY, 9);

        private static readonly PdfFont PRINT_MEDIUM_BOLD =
            new PdfStandardFont(PDF_FONT_FAMILIY, 9, PdfFontStyle.Bold);

        private static readonly PdfStringFormat RIGHT = new PdfStringFormat
        {
            Alignment = PdfTextAlignment.Right,
            LineAlignment = PdfVerticalAlignment.Middle
        };

        private static readonly PdfStringFormat LEFT = new PdfStringFormat
        {
            Alignment = PdfTextAlignment.Left,
            LineAlignment = PdfVerticalAlignment.Middle
        };

        /// <summary>
        /// Keyed by the exact float centimetre value; being static, it is shared by every instance
        /// and thread.
        /// </summary>
        private static readonly ConcurrentDictionary<float, float> UNIT_CACHE =
            new ConcurrentDictionary<float, float>();

        private static readonly PdfBrush WHITE = PdfBrushes.White;

        private void AddFactorsGrid(PdfPage page, List<EmployeeItem> employees)
        {
            var headerStyle = new PdfGridCellStyle
            {
                Font = PRINT_MEDIUM_BOLD,
                Borders = { All = BLACK_PEN },
                TextBrush = BLACK,
                StringFormat = LEFT
            };

            var rowStyle = new PdfGridCellStyle
            {
                Font = PRINT_EXTRA_SMALL,
                Borders = { All = BLACK_PEN },
                TextBrush = BLACK,
                BackgroundBrush = WHITE,
                StringFormat = LEFT
            };

            // Every grid row, heading included, is 0.4 cm high.
            var rowHeight = CMtoPt(0.4f);

            var grid = new PdfGrid();
            // The widths below add up to 6 + 7 × 3 = 27 cm. A4 landscape is 29.7 cm wide, and with
            // the 1.2 cm left and right margins that leaves 27.3 cm.
            grid.Columns.Add(8);

            var e = -1;
            grid.Columns[++e].Width = CMtoPt(6f);
            grid.Columns[++e].Width = CMtoPt(3f);
            grid.Columns[++e].Width = CMtoPt(3f);
            grid.Columns[++e].Width = CMtoPt(3f);
            grid.Columns[++e].Width = CMtoPt(3f);
            grid.Columns[++e].Width = CMtoPt(3f);
            grid.Columns[++e].Width = CMtoPt(3f);
            grid.Columns[++e].Width = CMtoPt(3f);

            var headerRow = grid.Rows.Add();
            headerRow.Height = rowHeight;
            // The heading row and each employee row get their own clone of the style instead of
            // sharing one style object.
            headerRow.ApplyStyle((PdfGridCellStyle)headerStyle.Clone());
            e = -1;
            headerRow.Cells[++e].Value = "Arbeitnehmer";
            headerRow.Cells[++e].Value = "W. Std. (aktuell)";
            headerRow.Cells[++e].Value = "W. Std. (Vormonat)";
            headerRow.Cells[++e].Value = "W. Std. (Vertrag)";
            headerRow.Cells[++e].Value = "W. Tage (aktuell)";
            headerRow.Cells[++e].Value = "W. Tage (Vormonat)";
            headerRow.Cells[++e].Value = "KST (aktuell)";
            headerRow.Cells[++e].Value = "KST (Vormonat)";

            foreach (var employee in employees)
            {
                var row = grid.Rows.Add();
                row.Height = rowHeight;
                row.ApplyStyle((PdfGridCellStyle)rowStyle.Clone());
                e = -1;
                row.Cells[++e].Value = employee.EmployeeName;
                // Null numbers become null cell values through the null-conditional call, which
                // leaves the cell blank.
                row.Cells[++e].Value = employee.CurrentMonthWeekWorkTime?.ToString();
                row.Cells[++e].Value = employee.PreviousMonthWeekWorkTime?.ToString();
                row.Cells[++e].Value = employee.ContractWeekWorkTime?.ToString();
                row.Cells[++e].Value = employee.CurrentMonthWeekWorkDays?.ToString();
                row.Cells[++e].Value = employee.PreviousMonthWeekWorkDays?.ToString();
                row.Cells[++e].Value = employee.CurrentMonthCostUnit;
                row.Cells[++e].Value = employee.PreviousMonthCostUnit;
            }

            // Drawn 1.7 cm down, below the header text placed between 0 and 1 cm.
            grid.Draw(page.Graphics, CMtoPt(0f), CMtoPt(1.7f));
        }

        private void AddFooter(PdfPage page)
        {
        }

        private void AddHeader(PdfPage page, short year, short month)
        {
            var g = page.Graphics;

            g.DrawString("Überprüfung-Faktoreliste", PRINT_LARGE_BOLD, BLACK, CMtoPt(0f), CMtoPt(0f));
            // The label and the values sit on one line at 1 cm, at horizontal positions 20, 21.6
            // and 24.5 cm.
            g.DrawString("Monat", PRINT_MEDIUM, BLACK, CMtoPt(20f), CMtoPt(1f));
            g.DrawString($"{year}", PRINT_MEDIUM_BOLD, BLACK, CMtoPt(21.6f), CMtoPt(1f));
            g.DrawString($"{month}", PRINT_MEDIUM_BOLD, BLACK, CMtoPt(24.5f), CMtoPt(1f));
        }

        private void ApplyPageSettings(PdfDocument document)
        {
            var settings = document.PageSettings;
            settings.Size = PdfPageSize.A4;
            settings.Orientation = PdfPageOrientation.Landscape;
            settings.Margins.Left = CMtoPt(1.2f);
            settings.Margins.Top = CMtoPt(1.7f);
            settings.Margins.Right = CMtoPt(1.2f);
            settings.Margins.Bottom = CMtoPt(0.7f);
        }

        /// <summary>
        /// Computes a conversion the first time a value is seen and stores it; after that it reads
        /// from the cache. The check and the store are separate steps, so two threads may both
        /// compute the same entry.
        /// </summary>
        private static float CMtoPt(float cm)
        {
            if (!UNIT_CACHE.ContainsKey(cm))
            {
                UNIT_CACHE[cm] = C.ConvertUnits(cm, PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
            }

            return UNIT_CACHE[cm];
        }

        public string Render(short year, short month, List<EmployeeItem> employees)
        {
            // The timestamp plus a new GUID keeps each file name distinct in the temp folder.
            var fileName =
                $"{DateTime.Now:yyyy-MM-dd}_{DateTime.Now:HH-mm-ss}_UeberpruefungFaktorenliste_{Guid.NewGuid()}.pdf";
            var path = Path.Combine(Path.GetTempPath(), fileName);

            var document = new PdfDocument();
            ApplyPageSettings(document);

            var maxEmployeesPerPage = 40;
            // Example: 41 employees gives ceil(41 / 40) = 2 pages, the second with one row. An
            // empty list gives zero pages.
            var pageCount = (int)Math.Ceiling((double)employees.Count / maxEmployeesPerPage);

            for (var i = 0; i < pageCount; i++)
            {
                var page = document.Pages.Add();
                var currentPageEmployees = employees.Skip(i * maxEmployeesPerPage).Take(maxEmployeesPerPage).ToList();
                RenderPage(page, year, month, currentPageEmployees);
            }

            // The caller receives only the file path and decides what happens to the file.
            document.Save(path);

            return path;
        }

        /// <summary>
        /// Draws the header first, then the grid below it, then the footer.
        /// </summary>
        private void RenderPage(PdfPage page, short year, short month, List<EmployeeItem> employees)
        {
            AddHeader(page, year, month);
            AddFactorsGrid(page, employees);
            AddFooter(page);
        }
    }
}
