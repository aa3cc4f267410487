/*
 * Builds a multi-page A4 PDF of each employee's qualifying workday entries, saves it to a temp
 * file and returns the path. Render filters and sorts each employee's workdays and splits them
 * into chunks of 44 rows. It adds one document page per chunk and queues one task per page, and
 * each task draws the header, the table and the footer. Progress goes out through
 * RenderProcessChanged while pages are drawn, then as 101 after all tasks finish and 102 after
 * saving. Layout positions are given in centimetres and turned into points by a converter whose
 * results are cached across all instances.
 */
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.UI.Views.Modules.CustomsList.Print.Model;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using System.Collections.Concurrent;
using System.IO;

namespace SOLVONEX.UI.Views.Modules.CustomsList
{
    public class PdfRenderer
    {
        /// <summary>
        /// Receives progress values. They are percentages while pages are drawn, and then the
        /// markers 101 (all pages drawn) and 102 (file saved).
        /// </summary>
        public delegate void RenderProcessUpdateUpdate(double process);

        /// <summary>
        /// Raised from worker tasks inside the document lock, so subscribers are called off the
        /// thread that called Render.
        /// </summary>
        public event RenderProcessUpdateUpdate? RenderProcessChanged;

        private static readonly PdfBrush BLACK = PdfBrushes.Black;
        private static readonly PdfPen BLACK_PEN = new(BLACK, 0.5f);
        private static readonly PdfUnitConverter C = new();
        private static readonly PdfStringFormat CENTER = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
        private static readonly PdfStringFormat CELL_NO_WRAP = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Top) { WordWrap = PdfWordWrapType.None };
        private const PdfFontFamily PDF_FONT_FAMILIY = PdfFontFamily.Helvetica;
        private static readonly PdfFont PRINT_LARGE_BOLD = new PdfStandardFont(PDF_FONT_FAMILIY, 12, PdfFontStyle.Bold);
        private static readonly PdfFont PRINT_MEDIUM = new PdfStandardFont(PDF_FONT_FAMILIY, 8);
        private static readonly PdfFont PRINT_MEDIUM_BOLD = new PdfStandardFont(PDF_FONT_FAMILIY, 8, PdfFontStyle.Bold);
        /// <summary>
        /// Maps a centimetre value to its point value, filled lazily by CMtoPT and shared by all
        /// instances.
        /// </summary>
        private static readonly ConcurrentDictionary<float, float> UNIT_CACHE = new();

        /// <summary>
        /// Draws the workday table for one page: a bold centred header row, then one unwrapped row
        /// per workday. The grid starts 2 cm down, below the header lines that AddHeader draws at 0
        /// and 1 cm.
        /// </summary>
        private void AddContent(PdfPage page, EmployeeCustomsList bill, int pageNo, List<EmployeeWorkdayPart> workdays)
        {
            PdfGrid workTable = new();
            workTable.Columns.Add().Width = CMtoPT(1.5f);
            workTable.Columns.Add().Width = CMtoPT(11.5f);
            workTable.Columns.Add().Width = CMtoPT(2f);
            workTable.Columns.Add().Width = CMtoPT(0.85f);
            workTable.Columns.Add().Width = CMtoPT(0.85f);
            workTable.Columns.Add().Width = CMtoPT(1.3f);

            var style = new PdfGridCellStyle()
            {
                Font = PRINT_MEDIUM_BOLD,
                CellPadding = new PdfPaddings(4, 4, 4, 4),
                Borders =
                {
                    All = BLACK_PEN
                },
                TextBrush = BLACK,
                StringFormat = CENTER,
            };
            var tableHeader = workTable.Rows.Add();
            tableHeader.Cells[0].Value = "Datum";
            tableHeader.Cells[1].Value = "Objekt";
            tableHeader.Cells[2].Value = "Zuschlag";
            tableHeader.Cells[3].Value = "von";
            tableHeader.Cells[4].Value = "bis";
            tableHeader.Cells[5].Value = "Pause";
            tableHeader.ApplyStyle(style);
            int i = 0;
            DateTime? day = null;

            foreach (var workday in workdays)
            {
                i++;
                var row = workTable.Rows.Add();
                // The date is shown only when it differs from the previous row. For example, rows
                // for the 3rd, 3rd and 4th show the date, a blank, and the date, and the first row
                // of a page always shows its date.
                row.Cells[0].Value = i == 1 ? workday.Day.ToShortDateString() : day == workday.Day ? "" : workday.Day.ToShortDateString();

                // The hint is written into the workday object itself, so it stays set for any
                // later use of the same object.
                if (workday.HasVt && string.IsNullOrWhiteSpace(workday.Hint))
                {
                    workday.Hint = " (VT)";
                }

                // Names longer than 70 characters are cut to 70 and given "...". An 85-character
                // name becomes 73 characters.
                string objektName = workday.Parent.ObjectName.Length > 70
                    ? new string(workday.Parent.ObjectName.Take(70).ToArray()) + "..."
                    : workday.Parent.ObjectName;
                row.Cells[1].Value = workday.Parent.CostUnit + " - " + objektName + " - R" + workday.Parent.Workzone + workday.Hint;
                row.Cells[2].Value = workday.AdditionType;
                // A missing start or end time prints as "?".
                row.Cells[3].Value = workday.WorkStart?.ToString("hh\\:mm") ?? "?";
                row.Cells[4].Value = workday.WorkEnd?.ToString("hh\\:mm") ?? "?";
                // Positive breaks print with two decimals, so 0.5 becomes "0.50h". A zero or
                // negative break leaves the cell empty.
                row.Cells[5].Value = workday.WorkBreak > 0 ? (workday.WorkBreak).ToString("F2") + "h" : "";
                // No-wrap formatting keeps every row one line high, which the fixed 44 rows per
                // page depends on.
                for (int j = 0; j < 6; j++)
                {
                    row.Cells[j].StringFormat = CELL_NO_WRAP;
                }
                day = workday.Day;
            }
            workTable.Draw(page.Graphics, 0, CMtoPT(2));
        }

        private void AddFooter(PdfPage page, EmployeeCustomsList bill, int pageNo, int pageCount)
        {
            page.Graphics.DrawString($"Seite {pageNo}/{pageCount}", PRINT_MEDIUM, BLACK, CMtoPT(16.8f), CMtoPT(25.5f));
        }

        private void AddHeader(PdfPage page, EmployeeCustomsList bill, int pageNo, string headerName)
        {
            var graphics = page.Graphics;

            // pageNo restarts at 1 for each employee, so "(Fortsetzung)" marks that employee's
            // second and later pages.
            graphics.DrawString(headerName + (pageNo > 1 ? " (Fortsetzung)" : ""), PRINT_LARGE_BOLD, BLACK, CMtoPT(0), CMtoPT(0));
            graphics.DrawString("Arbeitnehmer:", PRINT_MEDIUM, BLACK, CMtoPT(0), CMtoPT(1));
            graphics.DrawString(bill.EmployeeName + " (AN: " + bill.EmployeeNumber.ToString() + " SV: " + (bill.EmployeeSsn ?? "-") + ")", PRINT_MEDIUM_BOLD, BLACK, CMtoPT(2.2f), CMtoPT(1));
            graphics.DrawString("Monat", PRINT_MEDIUM, BLACK, CMtoPT(13.8f), CMtoPT(1));
            graphics.DrawString(bill.Month, PRINT_MEDIUM_BOLD, BLACK, CMtoPT(15.4f), CMtoPT(1));
            graphics.DrawString(bill.Year, PRINT_MEDIUM_BOLD, BLACK, CMtoPT(17.3f), CMtoPT(1));
        }

        private void ApplyPageSettings(PdfDocument document)
        {
            var pageSettings = document.PageSettings;
            pageSettings.Size = PdfPageSize.A4;
            pageSettings.Orientation = PdfPageOrientation.Portrait;
            pageSettings.Margins.Left = CMtoPT(1.5f);
            pageSettings.Margins.Top = CMtoPT(2);
            pageSettings.Margins.Right = CMtoPT(1.5f);
            pageSettings.Margins.Bottom = CMtoPT(1.5f);
        }

        /// <summary>
        /// Converts centimetres to points and caches the result per distinct input. For example, 1
        /// cm gives about 28.35 pt.
        /// </summary>
        private static float CMtoPT(float cm)
        {
            if (!UNIT_CACHE.ContainsKey(cm))
            {
                UNIT_CACHE[cm] = C.ConvertUnits(cm, PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
            }
            return UNIT_CACHE[cm];
        }

        public string Render(List<EmployeeCustomsList> allResultViewModels, bool isConflictMode)
        {
            string headerName = "Zollliste";
            if (isConflictMode)
            {
                headerName += " (Konflikte)";
            }

            // The date, the time and a new GUID make the name unique, so separate renders do not
            // overwrite each other's files.
            string tempFileName = Path.Combine(Path.GetTempPath(), $"{System.DateTime.Now:yyyy-MM-dd}_{System.DateTime.Now:HH-mm-ss}_SOLVONEX_Zollliste_{Guid.NewGuid()}.pdf");
            PdfDocument document = new();
            ApplyPageSettings(document);

            // The percentage is pages drawn so far divided by the number of employee lists, times
            // 100.
            double total = allResultViewModels.Count;
            double current = 0;
            List<Task> tl = [];

            foreach (var pageViewVM in allResultViewModels)
            {
                // Keeps only regular or additional work that has planned or additional hours, and
                // drops deviations and leave. Entries are ordered by day, then start time, then
                // cost unit.
                var workdays = pageViewVM.EmployeeWorkzones.SelectMany(x => x.Workdays)
                         .Where(x => !x.IsDeviation && !x.IsLeaveTaken && (x.IsRegularWork || x.IsAdditionalWork) && (x.WorkHoursAddtional > 0 || x.WorkHoursPlanned > 0))
                         .OrderBy(x => x.Day)
                         .ThenBy(x => x.WorkStart)
                         .ThenBy(x => x.Parent.CostUnit)
                         .ToList();
                int rowsPerPage = 44;
                int pageNumber = 0;
                int processed = 0;
                // For example, 90 workdays give 3 pages of 44, 44 and 2 rows. An employee with no
                // qualifying workdays gets no page.
                int pageCount = (int)Math.Ceiling((float)workdays.Count / rowsPerPage);

                while (processed < workdays.Count)
                {
                    var workdaysForPage = workdays.Skip(pageNumber * rowsPerPage).Take(rowsPerPage).ToList();
                    processed += workdaysForPage.Count;
                    // Copied to a local so that each queued task captures its own page number.
                    int currentPageNumber = ++pageNumber;
                    // Pages are added on the calling thread before their tasks run, so their order
                    // in the document follows the loop order, whenever the drawing happens.
                    var page = document.Pages.Add();

                    // Pages share the document and the static drawing resources, so they are
                    // drawn one at a time.
                    tl.Add(Task.Run(() =>
                    {
                        lock (document)
                        {
                            RenderPage(page, pageViewVM, currentPageNumber, pageCount, workdaysForPage, headerName);
                            RenderProcessChanged?.Invoke(Math.Round(current++ / total * 100.0, 1));
                        }
                    }));
                }
            }

            // Saving must wait until every page task has finished drawing.
            Task.WaitAll(tl.ToArray());
            RenderProcessChanged?.Invoke(101);
            document.Save(tempFileName);
            RenderProcessChanged?.Invoke(102);
            return tempFileName;
        }

        private void RenderPage(PdfPage page, EmployeeCustomsList bill, int pageNo, int pageCount, List<EmployeeWorkdayPart> workdays, string headerName)
        {
            AddHeader(page, bill, pageNo, headerName);
            AddContent(page, bill, pageNo, workdays);
            AddFooter(page, bill, pageNo, pageCount);
        }
    }
}
