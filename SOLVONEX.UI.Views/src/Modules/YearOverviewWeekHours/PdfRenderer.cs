/*
 * Builds an A4 landscape PDF of weekly working hours per employee and work zone over the twelve
 * months ending at a selected month, saves it to the temp folder and returns its path. Render sets
 * up the document, a header and footer template and one page, then RenderPages groups the input by
 * employee. For each employee it merges the monthly zone values into a zone-to-month table, and
 * AddWeekWorkGrid appends that employee's rows, a sum row and a spacer row to one shared grid. The
 * grid is drawn once and paginates onto further pages itself. Fonts, pens, styles and a
 * centimetre-to-point cache are static and built once in the static constructor.
 */
using SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using System.Collections.Concurrent;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours
{
    public class PdfRenderer
    {
        #region renderprocess update
        /// <summary>
        /// The event hands listeners a plain number; in this class it is raised only from Render,
        /// with 101 before saving and 102 after.
        /// </summary>
        public delegate void RenderProcessUpdateUpdate(double process);
        public event RenderProcessUpdateUpdate RenderProcessChanged;
        #endregion

        #region statische Objekte
        private const PdfFontFamily _PDF_FONT_FAMILIY = PdfFontFamily.Helvetica;
        private static readonly PdfBrush _BLACK;
        private static readonly PdfPen _BLACK_PEN;
        private static readonly PdfUnitConverter _C;
        private static readonly PdfFont _PRINT_EXTRA_SMALL;
        private static readonly PdfFont _PRINT_LARGE_BOLD;
        private static readonly PdfFont _PRINT_MEDIUM_BOLD;
        private static readonly PdfFont _PRINT_EXTRA_SMALL_BOLD;
        private static readonly PdfStringFormat _LEFT;
        private static readonly PdfStringFormat _RIGHT;
        /// <summary>
        /// Maps a centimetre value to its point value so each distinct size is converted only once;
        /// read and filled only through CMtoPt.
        /// </summary>
        private static readonly ConcurrentDictionary<float, float> _UNIT_CACHE;

        private static readonly PdfBrush _WHITE;

        private static readonly float _ROW_HEIGHT;
        private static readonly PdfGridCellStyle _WORKZONE_CELL_STYLE;

        /// <summary>
        /// Order matters here: _C and _UNIT_CACHE must exist before the first CMtoPt call, which
        /// comes further down for _ROW_HEIGHT.
        /// </summary>
        static PdfRenderer()
        {
            _BLACK = PdfBrushes.Black;
            _BLACK_PEN = new PdfPen(_BLACK, 0.5f);
            _C = new PdfUnitConverter();

            _PRINT_EXTRA_SMALL = new PdfStandardFont( _PDF_FONT_FAMILIY, 6.5f);
            _PRINT_EXTRA_SMALL_BOLD = new PdfStandardFont( _PDF_FONT_FAMILIY, 6.5f, PdfFontStyle.Bold);
            _PRINT_LARGE_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY,
                12.0f, PdfFontStyle.Bold);
            _PRINT_MEDIUM_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY,
                9.0f, PdfFontStyle.Bold);

            _LEFT = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
            _RIGHT = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle);

            _UNIT_CACHE = new ConcurrentDictionary<float, float>();

            _WHITE = PdfBrushes.White;

            // 0.4 cm is about 11.34 pt (1 cm = 72 / 2.54 pt); every data, sum and spacer row uses
            // this height.
            _ROW_HEIGHT = CMtoPt(0.4f);
            // Shared template for every grid cell; callers clone it before changing font or
            // alignment, since changing this instance would alter all rows drawn later.
            _WORKZONE_CELL_STYLE = new PdfGridCellStyle
            {
                Font = _PRINT_EXTRA_SMALL,
                Borders = { All = _BLACK_PEN },
                TextBrush = _BLACK,
                BackgroundBrush = _WHITE,
                StringFormat = _RIGHT
            };
        }
        #endregion

        #region Footer
        /// <summary>
        /// Fügt eine Fußzeile ein.
        /// </summary>
        private void AddFooter(PdfDocument document, PdfPage page)
        {
            // The footer band spans the page's client width and is 0.5 cm high; the page serves
            // only to measure that width.
            PdfPageTemplateElement footer = new PdfPageTemplateElement(new RectangleF(0.0f, 0.0f, page.GetClientSize().Width, CMtoPt(0.5f)));
            PdfPageNumberField pageNumber = new PdfPageNumberField(_PRINT_EXTRA_SMALL_BOLD, _BLACK);
            PdfPageCountField count = new PdfPageCountField(_PRINT_EXTRA_SMALL_BOLD, _BLACK);
            // Page number and page count are automatic fields, so each page gets its own values
            // when the document is written.
            PdfCompositeField compositeField = new PdfCompositeField(_PRINT_EXTRA_SMALL_BOLD,
                _BLACK, "Seite {0} von {1}", new PdfAutomaticField[] { pageNumber, count });

            compositeField.Bounds = footer.Bounds;

            // The text starts 24.8 cm from the left inside the band, which puts it near the right
            // end of the 26.7 cm wide client area.
            compositeField.Draw(footer.Graphics, new PointF(CMtoPt(24.8f), 0.0f));
            // A document template repeats on every page, including pages the paginating grid adds
            // later.
            document.Template.Bottom = footer;
        }
        #endregion

        #region Header
        /// <summary>
        /// Fügt eine Kopfzeile ein.
        /// </summary>
        private void AddHeader(PdfDocument document, PdfPage page, 
            short year, short month)
        {
            DateTime start = new DateTime(year, month, 1);
            // The range covers twelve months including both ends: for a selected March, the title
            // runs from the previous April to March.
            DateTime ende = start.AddMonths(-11);

            PdfPageTemplateElement header = new PdfPageTemplateElement(
                new RectangleF(0.0f, 0.0f, page.GetClientSize().Width, CMtoPt(1f)));
            header.Graphics.DrawString(
                $"Jahresübersicht Wochenstunden von {ende:MMM. yyyy} bis {start:MMM. yyyy}",
                _PRINT_LARGE_BOLD, _BLACK,
                CMtoPt(0.0f), CMtoPt(0.0f));

            document.Template.Top = header;
        }
        #endregion

        #region WeekWorkGrid
        /// <summary>
        /// Appends one row per work zone of a single employee, then a bold sum row and an empty
        /// spacer row. An empty cache returns at once and adds no rows at all, not even the sum or
        /// spacer rows.
        /// </summary>
        private void AddWeekWorkGrid(PdfGrid factorsGrid, 
            int employeeNumber, string employeeName, 
            short month, short year,
            Dictionary<Tuple<int, string>, Dictionary<DateTime, double>> workzoneCache)
        {
            if(!workzoneCache.Any())
            {
                return;
            }

            // Zones sort by the number, then by the text left-padded with zeros to five
            // characters, so "7" compares as "00007" and lands before "12". Strings of five or
            // more characters keep their own ordering.
            var orderedWorkzoneCache = workzoneCache.OrderBy(x => x.Key.Item1)
                .ThenBy(x => x.Key.Item2.PadLeft(5, '0')).ToList();

            bool firstWorkzone = true;
            double sum = 0;
            foreach (var workzoneDataElement in orderedWorkzoneCache)
            {
                // grid row with zones
                PdfGridRow row = factorsGrid.Rows.Add();
                row.Height = _ROW_HEIGHT;
                // The style is cloned so later per-cell changes never touch the static template.
                row.ApplyStyle((PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone());

                #region first row for employee name
                // Only the employee's first zone row carries the employee number and name, in bold
                // and left-aligned; the rows below leave that cell empty.
                if (firstWorkzone)
                {
                    firstWorkzone = false;

                    row.Cells[0].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                    row.Cells[0].Style.Font = _PRINT_EXTRA_SMALL_BOLD;
                    row.Cells[0].Style.StringFormat = _LEFT;

                    row.Cells[0].Value = $"{employeeNumber} - {employeeName}";
                }
                #endregion

                // workzone
                row.Cells[1].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
                row.Cells[1].Style.StringFormat = _LEFT;

                // Column 1 shows the zone number followed by "R" and the zone text.
                row.Cells[1].Value = $"{workzoneDataElement.Key.Item1} R{workzoneDataElement.Key.Item2}";

                DateTime target = new DateTime(year, month, 1);
                // Column 13 holds the selected month and column 2 eleven months back, as in the
                // header, which lists the oldest month first.
                for (int i = 0; i < 12; i++)
                {
                    // AddMonths crosses year boundaries, so i = 2 from January gives November of
                    // the previous year.
                    DateTime index = target.AddMonths(-i);

                    // to check if value is set
                    if (workzoneDataElement.Value.TryGetValue(index, out var weekWorkTime))
                    {
                        // zone
                        row.Cells[13 - i].Value = $"{weekWorkTime.ToString("F")}h";
                    }
                }

                // Update the sum with the average value  
                var averageValue = 
                    Math.Round(workzoneDataElement.Value.Average(x => x.Value), 2, MidpointRounding.AwayFromZero);

                // The total adds the already rounded averages and is rounded once more when
                // printed.
                sum += averageValue;
                row.Cells[14].Value = $"{averageValue.ToString("F")}h";
            }

            #region Sum Row
            // Add the total value row after the "foreach" loop  
            PdfGridRow sumRow = factorsGrid.Rows.Add();
            sumRow.Height = _ROW_HEIGHT;
            sumRow.ApplyStyle((PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone());

            sumRow.Cells[13].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
            sumRow.Cells[13].Style.Font = _PRINT_EXTRA_SMALL_BOLD;

            sumRow.Cells[14].Style = (PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone();
            sumRow.Cells[14].Style.Font = _PRINT_EXTRA_SMALL_BOLD;

            // The label sits in the last month column, next to the total in the average column.
            sumRow.Cells[13].Value = "SUMME";
            sumRow.Cells[14].Value = $"{Math.Round(sum, 2, MidpointRounding.AwayFromZero).ToString("F")}h";
            #endregion

            // add break row
            PdfGridRow breakRow = factorsGrid.Rows.Add();
            // An empty row of normal height separates one employee's block from the next.
            breakRow.ApplyStyle((PdfGridCellStyle)_WORKZONE_CELL_STYLE.Clone());
            breakRow.Height = _ROW_HEIGHT;
        }
        #endregion

        #region page settings
        /// <summary>
        /// Setzt die Formatierung von PDFs.
        /// </summary>
        private void ApplyPageSettings(PdfDocument document)
        {
            // Render calls this before adding its page, so that page uses these settings.
            PdfPageSettings settings = document.PageSettings;
            settings.Size = PdfPageSize.A4;
            settings.Orientation = PdfPageOrientation.Landscape;
            // A4 landscape is 29.7 × 21 cm; these margins leave 26.7 × 19 cm, and 26.7 cm is the
            // width the grid paginates into.
            settings.Margins.Left = CMtoPt(1.5f);
            settings.Margins.Right = CMtoPt(1.5f);
            settings.Margins.Top = CMtoPt(1f);
            settings.Margins.Bottom = CMtoPt(1f);
        }
        #endregion

        #region cmToPt
        /// <summary>
        /// Rechnet Centimeter in Punkte um. (1 Pt = 1/72 Inch)
        /// </summary>
        private static float CMtoPt(float cm)
        {
            // The first call for a value converts and stores it; later calls with the same float
            // read the stored result.
            if (!_UNIT_CACHE.ContainsKey(cm))
            {
                _UNIT_CACHE[cm] = _C.ConvertUnits(cm, PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
            }
            return _UNIT_CACHE[cm];
        }
        #endregion

        #region Render
        /// <summary>
        /// Generiert PDFs.
        /// </summary>
        /// <returns>Pfad zur PDF-Datei</returns>
        public string Render(
            short year, short month,
            List<EmployeeFactors> allResultViewModels
        )
        {
            // Temporären Speicherpfad vergeben
            string filePath = Path.Combine(Path.GetTempPath(),
                string.Format("{0:yyyy-MM-dd}_{0:HH-mm-ss}_Jahresuebersicht_{1}.pdf",
                              DateTime.Now, Guid.NewGuid()));

            // The file name combines the current date and time with a new Guid, so repeated runs
            // write separate files. Nothing here deletes the file afterwards.
            PdfDocument document = new PdfDocument();
            ApplyPageSettings(document);


            // Only this first page is added by hand; the header and footer templates are attached
            // before the grid is drawn onto it.
            PdfPage singlePage = document.Pages.Add();

            AddHeader(document, singlePage, year, month);
            AddFooter(document, singlePage);

            // All rows are laid out and drawn here, before the document is saved.
            RenderPages(singlePage, year, month, allResultViewModels);

            RenderProcessChanged?.Invoke(101);
            document.Save(filePath);
            RenderProcessChanged?.Invoke(102);

            return filePath;
        }
        #endregion

        #region RenderPages

        /// <summary>
        /// Builds the single grid for all employees and draws it onto the given page; content that
        /// does not fit spills onto new pages.
        /// </summary>
        private void RenderPages(PdfPage page, 
            short year, short month, 
            List<EmployeeFactors> factors)
        {
            PdfGridCellStyle myCellStyle = new PdfGridCellStyle()
            {
                Font = _PRINT_MEDIUM_BOLD,
                Borders = { All = _BLACK_PEN },
                TextBrush = _BLACK,
                StringFormat = _LEFT

            };

            DateTime target = new DateTime(year, month, 1);

            #region Erstellung des Grid
            PdfGrid factorsGrid = new PdfGrid();
            // Column layout: 0 employee, 1 zone, 2 to 13 the months from oldest to newest, 14 the
            // average.
            factorsGrid.Columns.Add(16);
            // RepeatHeader puts the month header row at the top of every page the grid spills
            // onto.
            factorsGrid.RepeatHeader = true;
            factorsGrid.AllowRowBreakAcrossPages = true;

            PdfGridLayoutFormat gridLayoutFormat =
                new PdfGridLayoutFormat()
                {
                    Break = PdfLayoutBreakType.FitElement,
                    Layout = PdfLayoutType.Paginate,
                    PaginateBounds = new RectangleF(
                        0.0f, 0.0f, CMtoPt(26.7f), CMtoPt(17.0f))
                };
            #endregion

            #region Kopfzeile
            PdfGridRow headerRow = factorsGrid.Headers.Add(1)[0];
            int gridColAdd = -1;

            // The widths add up to 5 + 2 + 12 × 1.4 + 2 = 25.8 cm, which fits inside the 26.7 cm
            // paginate width.
            factorsGrid.Columns[++gridColAdd].Width = CMtoPt(5f);
            factorsGrid.Columns[++gridColAdd].Width = CMtoPt(2f);
            for (int i = 0; i < 12; i++)
            {
                factorsGrid.Columns[++gridColAdd].Width = CMtoPt(1.4f);
            }
            factorsGrid.Columns[++gridColAdd].Width = CMtoPt(2f);


            headerRow.Height = _ROW_HEIGHT;
            headerRow.ApplyStyle((PdfGridCellStyle)myCellStyle.Clone());

            gridColAdd = -1;
            // Pre-incremented to -11 for the first month column, so column 2 shows eleven months
            // before the selected month and column 13 shows the selected month itself. This
            // matches the columns AddWeekWorkGrid fills.
            int gridRowAdd = -12;

            headerRow.Cells[++gridColAdd].Value = "Arbeitnehmer";
            headerRow.Cells[++gridColAdd].Value = "KST";
            for (int i = 0; i < 12; i++)
            {
                headerRow.Cells[++gridColAdd]
                  .Value = target.AddMonths(++gridRowAdd)
                      .ToString("MMM. yy");
            }

            headerRow.Cells[++gridColAdd].Value = "Durchschnitt";
            #endregion

            #region Ergebnis Daten Teil 1
            // Employees are ordered by number, then by name. Each group collects all monthly
            // entries of one employee.
            var data = factors
                .GroupBy(x => new { x.EmployeeID, x.Name, x.Number })
                .OrderBy(x => x.Key.Number)
                .ThenBy(x => x.Key.Name)
                ;

           foreach(var pageData in data)
            {
                var eachEmployeeEntries = pageData.ToList();

                var workzoneDictionary = new Dictionary<Tuple<int, string>,
                    Dictionary<DateTime, double>>();

                foreach (var entry in eachEmployeeEntries)
                {
                    // Each entry is filed under the first day of its month, the same key
                    // AddWeekWorkGrid looks up.
                    var entryStart = new DateTime(entry.Year, entry.Month, 1);
                    // The zone keys are Tuples, which compare by value, so the same zone from
                    // different months merges into one table. A repeated zone within one month
                    // overwrites the earlier value.
                    foreach (var zone in entry.EmployeeZones)
                    {
                        var workzone = zone.Key;
                        var workzoneWeekWorkTime = zone.WeekWorkTime;

                        // if entry not exists
                        if (!workzoneDictionary.ContainsKey(workzone))
                        {
                            workzoneDictionary[workzone] =
                                new Dictionary<DateTime, double>();
                        }

                        // write or update entry
                        workzoneDictionary[workzone][entryStart] = workzoneWeekWorkTime;
                    }
                }

                AddWeekWorkGrid(factorsGrid,
                            pageData.Key.Number, pageData.Key.Name,
                            month, year, workzoneDictionary);
            }
            #endregion

            // Grid zeichnen
            factorsGrid.Draw(page, new PointF(CMtoPt(0f), CMtoPt(0f)), gridLayoutFormat);
        }
        #endregion
    }
}
