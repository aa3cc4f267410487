/*
 * Builds a multi-page A4 PDF of monthly hour sheets with Syncfusion, saves it to the temp folder
 * and returns its path. Render sets the page margins and can add a front page first. It then
 * queues one task per view model, and each task calls RenderPage under a lock on the document.
 * RenderPage lays out a fixed grid: a 0.9 cm header band, a 1.4 cm day column at the left, up to
 * three 5.8 cm zone columns side by side, and a footer. Every size passes through CmToPt, whose
 * static cache, like the static fonts, pens and styles, is shared by all pages and renderers.
 */
using QRCoder;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items
{
    /// <summary>
    /// The only instance state is the progress event; every drawing resource is static, so all
    /// renderers in a process share the same fonts, pens, styles and conversion cache.
    /// </summary>
    public class PdfRenderer
    {
        #region Fields
        private static readonly PdfBrush _BLACK = PdfBrushes.Black;
        /// <summary>
        /// A thin 0.5 pt pen draws grid borders and separator lines, and the 1 pt pen below frames
        /// whole blocks.
        /// </summary>
        private static readonly PdfPen _BLACK_PEN = new PdfPen(_BLACK, 0.5f);
        private static readonly PdfPen _BLACK_PEN_FAT = new PdfPen(_BLACK, 1f);
        /// <summary>
        /// Used only by CmToPt to turn centimetres into points.
        /// </summary>
        private static readonly PdfUnitConverter _C = new PdfUnitConverter();
        /// <summary>
        /// This value is in centimetres, not points; each grid converts it with CmToPt, and
        /// AddScheduleSettings also uses it as right padding.
        /// </summary>
        private const float _CELL_PADDING_LEFT = 0.05f;
        /// <summary>
        /// These three right-aligned styles are set in the static constructor and chosen by
        /// CellStyleForContent from the text length. They use 6, 7.5 and 9 pt bold.
        /// </summary>
        private static readonly PdfGridCellStyle _CELL_STYLE_ALIGN_LARGE;
        private static readonly PdfGridCellStyle _CELL_STYLE_ALIGN_MEDIUM;
        private static readonly PdfGridCellStyle _CELL_STYLE_ALIGN_SMALL;
        /// <summary>
        /// Alignment presets: centred, left and middle, and left and top; the last is used only in
        /// the note grid.
        /// </summary>
        private static readonly PdfStringFormat _CENTER = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
        // BrushNames.G1 (#A2C434) and R1 (#FF6464) of the controls' ColorExtension, written out: that
        // table is parsed by WPF, which the tests (Linux) cannot load.
        private static readonly System.Drawing.Color G1_D = System.Drawing.Color.FromArgb(0xA2, 0xC4, 0x34);
        /// <summary>
        /// Brushes built from the colour values above mark rows in the day column: green for public
        /// holidays and red for holidays.
        /// </summary>
        private static readonly PdfBrush _GREEN = new PdfSolidBrush(new PdfColor(G1_D.R, G1_D.G, G1_D.B));
        /// <summary>
        /// Data rows use this transparent pen for their top and bottom borders. Rows in a column
        /// then join up, with only vertical lines between columns.
        /// </summary>
        private static readonly PdfPen _INVISIBLE_PEN = PdfPens.Transparent;
        private static readonly PdfStringFormat _LEFT = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
        private static readonly PdfStringFormat _LEFT_TOP = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Top);
        private const PdfFontFamily _PDF_FONT_FAMILIY = PdfFontFamily.Helvetica;
        /// <summary>
        /// Standard Helvetica sizes in points: 6.5 for small captions, 7.5 for row text and 9 for
        /// header values and sums.
        /// </summary>
        private static readonly PdfFont _PRINT_EXTRA_SMALL = new PdfStandardFont(_PDF_FONT_FAMILIY, 6.5f);
        private static readonly PdfFont _PRINT_MEDIUM_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 9, PdfFontStyle.Bold);
        private static readonly PdfFont _PRINT_MEDIUM = new PdfStandardFont(_PDF_FONT_FAMILIY, 9);
        private static readonly PdfFont _PRINT_SMALL = new PdfStandardFont(_PDF_FONT_FAMILIY, 7.5f);
        private static readonly PdfFont _PRINT_SMALL_BOLD = new PdfStandardFont(_PDF_FONT_FAMILIY, 7.5f, PdfFontStyle.Bold);
        private static readonly System.Drawing.Color R1_D = System.Drawing.Color.FromArgb(0xFF, 0x64, 0x64);
        private static readonly PdfBrush _RED = new PdfSolidBrush(new PdfColor(R1_D.R, R1_D.G, R1_D.B));
        /// <summary>
        /// A full-strength red pen, 1 pt wide, used only for the X drawn over crossed-out days.
        /// </summary>
        private static readonly PdfPen _RED_PEN = new PdfPen(PdfBrushes.Red, 1f);
        /// <summary>
        /// Memo of centimetre-to-point results keyed by the exact float value in centimetres;
        /// CmToPt fills it on demand and nothing clears it.
        /// </summary>
        private static readonly ConcurrentDictionary<float, float> _UNIT_CACHE = new ConcurrentDictionary<float, float>();
        private static readonly PdfBrush _WHITE = PdfBrushes.White;
        #endregion

        #region Constructors
        /// <summary>
        /// Static field initializers run before this body in textual order, so CmToPt can already
        /// use _C and _UNIT_CACHE here. The three styles differ only in font size. All are
        /// right-aligned, vertically centred and pushed down by 0.1 cm of top padding.
        /// </summary>
        static PdfRenderer()
        {
            float _CELL_PADDING_TOP = CmToPt(0.1f);

            _CELL_STYLE_ALIGN_SMALL = new PdfGridCellStyle()
            {
                Font = new PdfStandardFont(_PDF_FONT_FAMILIY, 6, PdfFontStyle.Bold),
                Borders =
                {
                    All = _BLACK_PEN
                },
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle),
                CellPadding = new PdfPaddings(0, _CELL_PADDING_TOP, 0, 0)
            };

            _CELL_STYLE_ALIGN_MEDIUM = new PdfGridCellStyle()
            {
                Font = new PdfStandardFont(_PDF_FONT_FAMILIY, 7.5f, PdfFontStyle.Bold),
                Borders =
                {
                    All = _BLACK_PEN
                },
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle),
                CellPadding = new PdfPaddings(0, _CELL_PADDING_TOP, 0, 0)
            };

            _CELL_STYLE_ALIGN_LARGE = new PdfGridCellStyle()
            {
                Font = new PdfStandardFont(_PDF_FONT_FAMILIY, 9, PdfFontStyle.Bold),
                Borders =
                {
                    All = _BLACK_PEN
                },
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle),
                CellPadding = new PdfPaddings(0, _CELL_PADDING_TOP, 0, 0)
            };
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Receives the progress value raised by Render.
        /// </summary>
        public delegate void RenderProcessUpdateUpdate(double process);
        #endregion

        #region Events
        /// <summary>
        /// Per-page values are raised from pool threads inside the document lock, and the values
        /// 101 and 102 come from the thread that called Render. For n pages the per-page values run
        /// from 0 to (n−1)/n × 100; four pages give 75 as the last one.
        /// </summary>
        public event RenderProcessUpdateUpdate RenderProcessChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Draws one zone's day table at x1, 0.9 cm from the top, so it sits under the page header
        /// level with the day column drawn by AddDays. Rows are 0.5 cm tall and odd days are shaded
        /// as in the day column, so the stripes run across the page. After drawing, a red X covers
        /// the first column of each day collected for cross-out.
        /// </summary>
        private void AddDayRows(PdfPage page, float x1, ZoneScheduleItem zoneScheduleItem)
        {
            var y1 = CmToPt(0.9f);

            var dayGrid = new PdfGrid();
            dayGrid.Style.CellPadding.Left = CmToPt(_CELL_PADDING_LEFT);
            dayGrid.Columns.Add(6);

            // Four columns of 0.725 cm and two of 1.45 cm add up to 5.8 cm, the zone width that
            // AddZoneSchedule frames.
            dayGrid.Columns[0].Width = CmToPt(0.725f);
            dayGrid.Columns[0].Format = _CENTER;
            dayGrid.Columns[1].Width = CmToPt(0.725f);
            dayGrid.Columns[1].Format = _CENTER;
            dayGrid.Columns[2].Width = CmToPt(0.725f);
            dayGrid.Columns[2].Format = _CENTER;
            dayGrid.Columns[3].Width = CmToPt(1.45f);
            dayGrid.Columns[3].Format = _LEFT;
            dayGrid.Columns[4].Width = CmToPt(0.725f);
            dayGrid.Columns[4].Format = _CENTER;
            dayGrid.Columns[5].Width = CmToPt(1.45f);
            dayGrid.Columns[5].Format = _LEFT;

            // Header cells get an explicit white background so they are never shaded; their
            // captions use the 6.5 pt font.
            var styleHeader = new PdfGridCellStyle()
            {
                Font = _PRINT_EXTRA_SMALL,
                Borders =
                {
                    All = _BLACK_PEN
                },
                TextBrush = _BLACK,
                BackgroundBrush = _WHITE,
            };
            dayGrid.Headers.Add(1);
            PdfGridRow headerRow = dayGrid.Headers[0];
            headerRow.Height = CmToPt(0.4f);
            headerRow.ApplyStyle(styleHeader);
            headerRow.Cells[0].Value = "SOLL";
            headerRow.Cells[1].Value = "IST";
            headerRow.Cells[2].Value = "%";
            headerRow.Cells[3].Value = "VT";
            headerRow.Cells[4].Value = "Zusatz";
            headerRow.Cells[5].Value = "Grund";

            // Days to cross out are gathered in the loop and drawn only after the grid, so the red
            // lines lie on top of the cell backgrounds.
            var redCrossOutDays = new List<DayRowItem>();

            foreach (DayRowItem dayRow in zoneScheduleItem.DayRows)
            {
                // Each row gets a new style with left and right borders only, so stacked rows read
                // as continuous columns.
                var style = new PdfGridCellStyle()
                {
                    Font = _PRINT_SMALL,
                    Borders =
                    {
                        Left = _BLACK_PEN,
                        Right = _BLACK_PEN,
                        Bottom = _INVISIBLE_PEN,
                        Top = _INVISIBLE_PEN
                    },
                };

                PdfGridRow row = dayGrid.Rows.Add();
                row.Height = CmToPt(0.5f);
                row.ApplyStyle(style);
                // Odd days of the month get a light grey stripe, the same rule AddDays uses for
                // ordinary days.
                if (dayRow.Day.DayOfMonth % 2 == 1)
                {
                    row.Style.BackgroundBrush = PdfBrushes.LightGray;
                }

                // && binds tighter than ||. A row is crossed out when
                // ShowLimitedOrDischargedCrossOut is set, or when it has an hours target, falls on
                // a public holiday and PublicHolidayWageIsGranted is false.
                if (dayRow.ShowLimitedOrDischargedCrossOut ||
                    dayRow.HasHoursTarget && dayRow.DayType == SOLVONEX.SharedLibrary.Helper.DayType.PublicHoliday && !dayRow.PublicHolidayWageIsGranted)
                {
                    redCrossOutDays.Add(dayRow);
                }

                row.Cells[0].Value = dayRow.HoursDisplay;
                row.Cells[1].Value = dayRow.HoursRealDisplay;
                row.Cells[2].Value = dayRow.HoursPercentageDisplay;
                row.Cells[3].Value = dayRow.HoursReason;
                row.Cells[4].Value = dayRow.SubstituteAdditionDisplay;
                // The last column shows SubstituteReason when it has non-blank text, otherwise
                // CustomWorkTimeDisplay.
                row.Cells[5].Value = string.IsNullOrWhiteSpace(dayRow.SubstituteReason) ? dayRow.CustomWorkTimeDisplay : dayRow.SubstituteReason;
            }

            dayGrid.Draw(page, x1, y1);

            // The X spans only the first column, from x1 to x1 plus 0.725 cm.
            var x2 = x1 + dayGrid.Columns[0].Width;
            foreach (DayRowItem dayItem in redCrossOutDays)
            {
                // The row top comes from DayOfMonth, not from the row's position in DayRows. The
                // cross therefore lands on the right row only when DayRows starts at day 1 with
                // one row per day in order. Example: day 3 gives 0.9 + 0.4 + 2 × 0.5 = 2.3 cm, and
                // the X ends at 2.8 cm.
                var y0 = y1 + headerRow.Height + (dayItem.Day.DayOfMonth - 1) * CmToPt(0.5f);
                var y2 = y0 + CmToPt(0.5f);
                // The two diagonals, top-left to bottom-right and top-right to bottom-left, form
                // the X.
                page.Graphics.DrawLine(_RED_PEN, x1, y0, x2, y2);
                page.Graphics.DrawLine(_RED_PEN, x2, y0, x1, y2);
            }
        }

        /// <summary>
        /// Draws the shared day column at the left edge, 0.9 cm from the top: a header spanning
        /// both columns, then one 0.5 cm row per entry in Days. The returned layout result gives
        /// this column's bottom, which callers use as the y where the captions and zone blocks
        /// continue. For a 31-day month that bottom is 0.9 + 0.4 + 31 × 0.5 = 16.8 cm.
        /// </summary>
        private PdfLayoutResult AddDays(PdfPage page, PrintPageViewVM printPageViewVM)
        {
            var dayGrid = new PdfGrid();
            dayGrid.Style.CellPadding.Left = CmToPt(_CELL_PADDING_LEFT);
            dayGrid.Columns.Add(2);
            dayGrid.Columns[0].Width = CmToPt(0.7f);
            dayGrid.Columns[0].Format = _CENTER;
            dayGrid.Columns[1].Width = CmToPt(0.7f);
            dayGrid.Columns[1].Format = _CENTER;

            var styleHeader = new PdfGridCellStyle()
            {
                Font = _PRINT_SMALL,
                Borders =
                {
                    All = _BLACK_PEN
                },
                TextBrush = _BLACK,
                BackgroundBrush = _WHITE
            };
            dayGrid.Headers.Add(1);
            PdfGridRow headerRow = dayGrid.Headers[0];
            // The header is 0.4 cm and each row 0.5 cm; AddDayRows uses the same heights, so its
            // rows line up with these day rows.
            headerRow.Height = CmToPt(0.4f);
            headerRow.ApplyStyle(styleHeader);
            headerRow.Cells[0].ColumnSpan = 2;
            headerRow.Cells[0].Value = "Tag";

            foreach (DayItem day in printPageViewVM.Days)
            {
                var style = new PdfGridCellStyle()
                {
                    Font = _PRINT_SMALL,
                    Borders =
                    {
                        Left = _BLACK_PEN,
                        Right = _BLACK_PEN,
                        Bottom = _INVISIBLE_PEN,
                        Top = _INVISIBLE_PEN
                    },
                };

                PdfGridRow row = dayGrid.Rows.Add();
                row.Height = CmToPt(0.5f);
                row.ApplyStyle(style);
                // PublicHoliday rows are green and Holiday rows red. Only the remaining days get
                // the odd-day grey stripe.
                if (day.DayType == SOLVONEX.SharedLibrary.Helper.DayType.PublicHoliday)
                {
                    row.Style.BackgroundBrush = _GREEN;
                }
                else if (day.DayType == SOLVONEX.SharedLibrary.Helper.DayType.Holiday)
                {
                    row.Style.BackgroundBrush = _RED;
                }
                else
                {
                    if (day.DayOfMonth % 2 == 1)
                    {
                        row.Style.BackgroundBrush = PdfBrushes.LightGray;
                    }
                }

                // Sunday rows use the bold small font in both cells.
                if (day.DayOfWeek == DayOfWeek.Sunday)
                {
                    row.Cells[0].Style.Font = _PRINT_SMALL_BOLD;
                    row.Cells[1].Style.Font = _PRINT_SMALL_BOLD;
                }

                row.Cells[0].Value = day.ShortDayOfWeek;
                // PadRight pads a one-digit day to two characters, so 5 becomes "5 "; two-digit
                // days are unchanged.
                row.Cells[1].Value = day.DayOfMonth.ToString().PadRight(2, ' ');
            }

            return dayGrid.Draw(page, 0, CmToPt(0.9f));
        }

        private void AddFooter(PdfPage page, PrintPageViewVM printPageViewVM)
        {
            var yPos = CmToPt(27.2f);

            // The month is written with two digits, so 3 becomes 03. The timestamp is taken when
            // this page is drawn, so pages of one document can show different minutes.
            page.Graphics.DrawString($"Obvarix Stundenliste (vertraulich)  KST: {printPageViewVM.CostUnit} / {printPageViewVM.Year} - {printPageViewVM.Month:00} / {printPageViewVM.Version} / erstellt {DateTime.Now:dd.MM.yyyy HH:mm}",
                _PRINT_SMALL, _BLACK, 0, yPos);

            var pageString = $"Seite {printPageViewVM.Page} / {printPageViewVM.TotalPages}";
            // The page counter is right-aligned by starting it at the client width minus the
            // measured width of the text.
            page.Graphics.DrawString(pageString,
                _PRINT_SMALL, _BLACK, page.Graphics.ClientSize.Width - _PRINT_SMALL.MeasureString(pageString).Width, yPos);

            // A QR code is drawn only when Doi has non-blank text. It encodes the Doi string
            // itself with error correction level Q.
            if (!string.IsNullOrWhiteSpace(printPageViewVM.Doi))
            {
                using var qrGenerator = new QRCodeGenerator();
                using var qrCodeData = qrGenerator.CreateQrCode(printPageViewVM.Doi, QRCodeGenerator.ECCLevel.Q);
                using var qrCode = new QRCode(qrCodeData);

                // The bitmap uses 4 pixels per module and is encoded as PNG into memory, so
                // Syncfusion can load it as a PdfImage.
                var bitmap = qrCode.GetGraphic(4);

                ImageCodecInfo pngCodec = ImageCodecInfo.GetImageEncoders().First(codec
                    => codec.FormatID == ImageFormat.Png.Guid);

                using var stream = new MemoryStream();
                bitmap.Save(stream, pngCodec, null);
                var pdfImage = PdfImage.FromStream(stream);

                // The code is 1.2 cm square, placed 0.1 cm from the left inside the 1.4 cm day
                // column. With 31 days the day list ends at 16.8 cm, so the code uses 16.9 cm;
                // every other day count uses 16.5 cm.
                page.Graphics.DrawImage(pdfImage, CmToPt(0.1f), printPageViewVM.Days.Count == 31 ? CmToPt(16.9f) : CmToPt(16.5f), CmToPt(1.2f), CmToPt(1.2f));
            }
        }

        /// <summary>
        /// Draws the two-row page header at the top left: captions in a 0.4 cm row and values in a
        /// 0.5 cm row, 0.9 cm in all. That height is why the day and zone blocks start 0.9 cm down.
        /// The seven columns add up to 18.8 cm, the full client width.
        /// </summary>
        private void AddHeader(PdfPage page, PrintPageViewVM printPageViewVM)
        {
            var headerGrid = new PdfGrid()
            {
                Style =
                {
                    CellPadding =
                    {
                        Left = CmToPt(_CELL_PADDING_LEFT)
                    }
                }
            };
            headerGrid.Columns.Add(7);
            headerGrid.Columns[0].Width = CmToPt(2.9f);
            headerGrid.Columns[0].Format = _CENTER;
            headerGrid.Columns[1].Width = CmToPt(1.6f);
            headerGrid.Columns[1].Format = _CENTER;
            headerGrid.Columns[2].Width = CmToPt(1.6f);
            headerGrid.Columns[2].Format = _CENTER;
            headerGrid.Columns[3].Width = CmToPt(1.6f);
            headerGrid.Columns[3].Format = _LEFT;
            headerGrid.Columns[4].Width = CmToPt(9.5f);
            headerGrid.Columns[4].Format = _LEFT;
            headerGrid.Columns[5].Width = CmToPt(0.8f);
            headerGrid.Columns[5].Format = _CENTER;
            headerGrid.Columns[6].Width = CmToPt(0.8f);
            headerGrid.Columns[6].Format = _CENTER;

            var styleHeader = new PdfGridCellStyle()
            {
                Font = _PRINT_SMALL,
                Borders =
                {
                    All = _BLACK_PEN
                },
                TextBrush = _BLACK,
                BackgroundBrush = _WHITE
            };
            headerGrid.Headers.Add(1);
            var headerRow = headerGrid.Headers[0];
            headerRow.Height = CmToPt(0.4f);
            headerRow.ApplyStyle(styleHeader);
            headerRow.Cells[0].Value = "Betrieb";
            headerRow.Cells[1].Value = "B-Nr";
            headerRow.Cells[2].Value = "KST";
            headerRow.Cells[3].Value = "Objekt";
            // The federal state is printed in the caption row next to its caption, not in the
            // value row.
            headerRow.Cells[4].Value = "Bundesland     " + printPageViewVM.FederalState;
            // The month caption gets its own style so it can use the 6.5 pt font in the narrow 0.8
            // cm column.
            headerRow.Cells[5].Style = new PdfGridCellStyle()
            {
                Font = _PRINT_EXTRA_SMALL,
                Borders =
                {
                    All = _BLACK_PEN
                },
                TextBrush = _BLACK,
                BackgroundBrush = _WHITE
            };
            headerRow.Cells[5].Value = "Monat";
            headerRow.Cells[6].Value = "Jahr";

            var styleHeaderContent = new PdfGridCellStyle()
            {
                Font = _PRINT_MEDIUM_BOLD,
                Borders =
                {
                    All = _BLACK_PEN
                },
            };

            PdfGridRow contentRow = headerGrid.Rows.Add();
            contentRow.Height = CmToPt(0.5f);
            contentRow.ApplyStyle(styleHeaderContent);
            contentRow.Cells[0].Value = printPageViewVM.CompanyName;
            contentRow.Cells[1].Value = printPageViewVM.CompanyNumber.ToString();
            contentRow.Cells[2].Value = printPageViewVM.CostUnit.ToString();
            // ObjectName spans columns 3 and 4, so cell 4 of this row is covered and stays empty.
            contentRow.Cells[3].ColumnSpan = 2;
            contentRow.Cells[3].Value = printPageViewVM.ObjectName;
            contentRow.Cells[5].Value = printPageViewVM.Month.ToString();
            contentRow.Cells[6].Value = printPageViewVM.Year.ToString();

            headerGrid.Draw(page, 0, 0);
            // Frames both header rows with the 1 pt pen, across the full client width and 0.9 cm
            // high.
            page.Graphics.DrawRectangle(_BLACK_PEN_FAT, PdfBrushes.Transparent,
                0, 0, page.Graphics.ClientSize.Width, CmToPt(0.9f));
        }

        /// <summary>
        /// Draws the day column and, directly below it, the captions for the zone settings rows. It
        /// returns the day column's layout so RenderPage can place every zone block at the same
        /// bottom.
        /// </summary>
        private PdfLayoutResult AddRowDescriptions(PdfPage page, PrintPageViewVM printPageViewVM)
        {
            PdfLayoutResult layoutResult = AddDays(page, printPageViewVM);

            AddSettingsDescriptions(page, layoutResult.Bounds.Bottom);

            return layoutResult;
        }

        /// <summary>
        /// Draws a zone's settings block from y1, the bottom of the day list. It has three parts: a
        /// ten-row grid of four 1.45 cm columns, a 1.7 cm note row, and small captions drawn
        /// straight onto the page. Rows 0–8 are 0.5 cm and row 9 is 0.9 cm, 5.4 cm in all, matching
        /// the caption heights in AddSettingsDescriptions. Each row's texts are gathered in
        /// cell1–cell4 and written at the end.
        /// </summary>
        private void AddScheduleSettings(PdfPage page, float x1, float y1, ZoneScheduleItem zoneScheduleItem)
        {
            var grid = new PdfGrid();

            grid.Style.CellPadding.Left = CmToPt(_CELL_PADDING_LEFT);
            grid.Style.CellPadding.Right = CmToPt(_CELL_PADDING_LEFT);
            grid.Columns.Add(4);

            grid.Columns[0].Width = CmToPt(1.45f);
            grid.Columns[0].Format = _LEFT;
            grid.Columns[1].Width = CmToPt(1.45f);
            grid.Columns[1].Format = _LEFT;
            grid.Columns[2].Width = CmToPt(1.45f);
            grid.Columns[2].Format = _LEFT;
            grid.Columns[3].Width = CmToPt(1.45f);
            grid.Columns[3].Format = _LEFT;

            // Five cell styles: 9 pt regular and bold, 7.5 pt bold for long names and the craft
            // summary, and red text in regular or bold weight.
            var defaultCellStyle = new PdfGridCellStyle()
            {
                Font = _PRINT_MEDIUM,
                Borders = { All = _BLACK_PEN },
            };

            var sumHeadlineStyle = new PdfGridCellStyle()
            {
                Font = _PRINT_MEDIUM_BOLD,
                Borders = { All = _BLACK_PEN },
            };

            var smallSumHeadlineStyle = new PdfGridCellStyle()
            {
                Font = new PdfStandardFont(_PDF_FONT_FAMILIY, 7.5f, PdfFontStyle.Bold),
                Borders = { All = _BLACK_PEN },
            };

            var warningCellStyle = new PdfGridCellStyle()
            {
                Font = _PRINT_MEDIUM,
                Borders = { All = _BLACK_PEN },
                TextBrush = PdfBrushes.Red,
            };

            var importantCellStyle = new PdfGridCellStyle()
            {
                Font = _PRINT_MEDIUM_BOLD,
                Borders = { All = _BLACK_PEN },
                TextBrush = PdfBrushes.Red,
            };

            ZoneScheduleSettingsItem zoneScheduleSettings = zoneScheduleItem.ZoneScheduleSettings;

            // Compares the begin time of the owning month schedule with a fixed cutoff. On or
            // before it, row 5 and its caption use AdditionDay and "norm" instead of SumVt and
            // "VT".
            bool isOldVTSchedulSeetings = zoneScheduleSettings.Parent.Parent.CurrentMonthSchedule.BeginTime <= new DateTime(2017, 6, 1);
            for (var infoIndex = 0; infoIndex < 10; infoIndex++)
            {
                PdfGridRow row = grid.Rows.Add();
                row.Height = CmToPt(0.5f);
                // Each row first gets the 9 pt default style. The cases then replace the style of
                // the whole row or of single cells.
                row.ApplyStyle(defaultCellStyle);
                var cell1 = "";
                var cell2 = "";
                var cell3 = "";
                var cell4 = "";

                switch (infoIndex)
                {
                    case 0:
                        // A column span of 3 lets the employee name fill columns 0–2, and the tax
                        // type goes in column 3.
                        row.Cells[0].ColumnSpan = 3;
                        row.ApplyStyle(sumHeadlineStyle);
                        // Names longer than 25 characters drop to the 7.5 pt bold style; a null
                        // name counts as empty.
                        if ((zoneScheduleSettings.Employee ?? "").Length > 25)
                        {
                            row.Cells[0].Style = smallSumHeadlineStyle;
                        }
                        cell1 = zoneScheduleSettings.Employee;
                        cell4 = zoneScheduleSettings.EmployeeTaxType;
                        // For jumpers, a tax type containing "Brutto" or "Netto" is replaced by a
                        // short form. Any other text is kept.
                        if (zoneScheduleItem.ZoneSchedule.IsJumper == true)
                        {
                            if (cell4.Contains("Brutto"))
                            {
                                cell4 = "Spr. B.";
                            }
                            else if (cell4.Contains("Netto"))
                            {
                                cell4 = "Spr. N.";
                            }
                        }

                        break;
                    case 1:
                        row.Cells[0].Style = sumHeadlineStyle;
                        row.Cells[1].Style = sumHeadlineStyle;
                        cell1 = zoneScheduleSettings.EmployeeNumber;
                        cell2 = "R " + zoneScheduleItem.ZoneNumber;
                        cell3 = $"UT {zoneScheduleSettings.LeaveEntitlement}";
                        cell4 = $"UV {zoneScheduleSettings.LeavePreviousYear}";
                        break;
                    case 2:
                        // A missing value becomes null and so leaves the cell empty. The two rates
                        // use the currency format of the current culture.
                        cell1 = zoneScheduleSettings.HoursTarget == null ? null : $"{zoneScheduleSettings.HoursTarget.Value}";
                        cell2 = zoneScheduleSettings.HourlyRate == null ? null : $"{zoneScheduleSettings.HourlyRate.Value:c}";
                        cell3 = zoneScheduleSettings.DailyRate == null ? null : $"{zoneScheduleSettings.DailyRate.Value:c}";
                        row.Cells[3].Style = sumHeadlineStyle;
                        // Column 3 shows FlatCharge only when IsFlatChargeDisplayed is set.
                        cell4 = zoneScheduleSettings.IsFlatChargeDisplayed ? zoneScheduleSettings.FlatCharge : "";
                        break;
                    case 3:
                        row.Cells[0].Style = sumHeadlineStyle;
                        // When the limitation date falls in this month, the bold red style
                        // replaces the headline style set just above.
                        if (zoneScheduleSettings.IsLimitationDateThisMonth)
                        {
                            row.Cells[0].Style = importantCellStyle;
                        }

                        cell1 = zoneScheduleSettings.LimitationDate == null ? null : $"{zoneScheduleSettings.LimitationDate.Value:dd.MM.yy}";
                        // A discharge date in this month is shown in red at regular weight.
                        if (zoneScheduleSettings.IsDischargeDateThisMonth)
                        {
                            row.Cells[1].Style = warningCellStyle;
                        }

                        cell2 = zoneScheduleSettings.DischargeDate == null ? null : $"{zoneScheduleSettings.DischargeDate.Value:dd.MM.yy}";
                        row.Cells[2].Style = sumHeadlineStyle;
                        cell3 = zoneScheduleSettings.IsKeyObject;
                        cell4 = zoneScheduleSettings.ActualBilling;
                        break;
                    case 4:
                        row.Cells[0].Style = sumHeadlineStyle;
                        row.Cells[1].Style = sumHeadlineStyle;
                        cell1 = zoneScheduleSettings.DeviantCostUnit;
                        // Surveillance is cut to its first seven characters; null gives an empty
                        // cell.
                        cell2 = new string((zoneScheduleSettings.Surveillance ?? "").Take(7).ToArray());
                        cell3 = zoneScheduleSettings.WeekCycle;
                        cell4 = zoneScheduleSettings.EvenOdd;
                        break;
                    case 5:
                        // Rows 5–8 hold sums. CellStyleForContent picks a font size from the
                        // length of each text, and the right alignment leaves room for the caption
                        // drawn at the cell's left.
                        if (isOldVTSchedulSeetings)
                        {
                            row.Cells[0].Style = CellStyleForContent(zoneScheduleSettings.Sums.AdditionDay);
                            cell1 = zoneScheduleSettings.Sums.AdditionDay;
                        }
                        else
                        {
                            row.Cells[0].Style = CellStyleForContent(zoneScheduleSettings.SumVt);
                            cell1 = zoneScheduleSettings.SumVt;
                        }
                        // Column 1 of rows 5 and 6 is filled only in the new tax mode, which is
                        // also the only case where the N25+ caption is drawn there.
                        if (zoneScheduleItem.IsNewTaxMode)
                        {
                            row.Cells[1].Style = CellStyleForContent(zoneScheduleSettings.Sums.AdditionNightWithTax);
                            cell2 = zoneScheduleSettings.Sums.AdditionNightWithTax;
                        }
                        row.Cells[2].Style = CellStyleForContent(zoneScheduleSettings.Sums.AdditionNight);
                        cell3 = zoneScheduleSettings.Sums.AdditionNight;
                        row.Cells[3].Style = CellStyleForContent(zoneScheduleSettings.Sums.AdditionSunday);
                        cell4 = zoneScheduleSettings.Sums.AdditionSunday;
                        break;
                    case 6:
                        // The hours sum appears only when ShowHoursNormal is set.
                        if (zoneScheduleSettings.ShowHoursNormal)
                        {
                            row.Cells[0].Style = CellStyleForContent(zoneScheduleSettings.Sums.Hours);
                            cell1 = zoneScheduleSettings.Sums.Hours;
                        }
                        if (zoneScheduleItem.IsNewTaxMode)
                        {
                            row.Cells[1].Style = CellStyleForContent(zoneScheduleSettings.Sums.NightAdditionWithTax);
                            cell2 = zoneScheduleSettings.Sums.NightAdditionWithTax;
                        }
                        row.Cells[2].Style = CellStyleForContent(zoneScheduleSettings.Sums.NightAddition);
                        cell3 = zoneScheduleSettings.Sums.NightAddition;
                        row.Cells[3].Style = CellStyleForContent(zoneScheduleSettings.Sums.SundayAddition);
                        cell4 = zoneScheduleSettings.Sums.SundayAddition;
                        break;
                    case 7:
                        // Rows 7 and 8 fill all four cells with sums, each styled by its own
                        // length.
                        row.Cells[0].Style = CellStyleForContent(zoneScheduleSettings.Sums.Leave);
                        row.Cells[1].Style = CellStyleForContent(zoneScheduleSettings.Sums.LeaveAdditional);
                        row.Cells[2].Style = CellStyleForContent(zoneScheduleSettings.Sums.LeaveCompensation);
                        row.Cells[3].Style = CellStyleForContent(zoneScheduleSettings.Sums.LeavePreviousYear);
                        cell1 = zoneScheduleSettings.Sums.Leave;
                        cell2 = zoneScheduleSettings.Sums.LeaveAdditional;
                        cell3 = zoneScheduleSettings.Sums.LeaveCompensation;
                        cell4 = zoneScheduleSettings.Sums.LeavePreviousYear;
                        break;
                    case 8:
                        row.Cells[0].Style = CellStyleForContent(zoneScheduleSettings.Sums.Diseased);
                        row.Cells[1].Style = CellStyleForContent(zoneScheduleSettings.Sums.Holiday);
                        row.Cells[2].Style = CellStyleForContent(zoneScheduleSettings.Sums.WorkProhibition);
                        row.Cells[3].Style = CellStyleForContent(zoneScheduleSettings.Sums.HolidayProductive);
                        cell1 = zoneScheduleSettings.Sums.Diseased;
                        cell2 = zoneScheduleSettings.Sums.Holiday;
                        cell3 = zoneScheduleSettings.Sums.WorkProhibition;
                        cell4 = zoneScheduleSettings.Sums.HolidayProductive;
                        break;
                    case 9:
                        // The last row is 0.9 cm high and spans all four columns, showing the
                        // craft type summary in 7.5 pt bold.
                        row.Height = CmToPt(0.9f);
                        row.Cells[0].ColumnSpan = 4;
                        row.Cells[0].Style = smallSumHeadlineStyle;
                        cell1 = zoneScheduleSettings.CraftTypeSummary;
                        break;
                }

                // Blank or null texts are skipped, leaving that cell's value unset.
                if (!string.IsNullOrWhiteSpace(cell1))
                {
                    row.Cells[0].Value = cell1;
                }
                if (!string.IsNullOrWhiteSpace(cell2))
                {
                    row.Cells[1].Value = cell2;
                }
                if (!string.IsNullOrWhiteSpace(cell3))
                {
                    row.Cells[2].Value = cell3;
                }
                if (!string.IsNullOrWhiteSpace(cell4))
                {
                    row.Cells[3].Value = cell4;
                }
            }

            grid.Draw(page, x1, y1);
            var noteGrid = new PdfGrid()
            {
                Style =
                {
                    CellPadding =
                    {
                       Left = CmToPt(_CELL_PADDING_LEFT)
                    }
                }
            };
            // The three note columns (1.45, 1.95 and 2.4 cm) also add up to the 5.8 cm zone width.
            // Text starts at each cell's top left in one 1.7 cm row.
            noteGrid.Columns.Add(3);

            noteGrid.Columns[0].Width = CmToPt(1.45f);
            noteGrid.Columns[0].Format = _LEFT_TOP;
            noteGrid.Columns[1].Width = CmToPt(1.95f);
            noteGrid.Columns[1].Format = _LEFT_TOP;
            noteGrid.Columns[2].Width = CmToPt(2.4f);
            noteGrid.Columns[2].Format = _LEFT_TOP;

            PdfGridRow dayRow = noteGrid.Rows.Add();
            dayRow.Height = CmToPt(1.7f);
            PdfGridRow noteRow = dayRow;
            noteRow.ApplyStyle(new PdfGridCellStyle()
            {
                Font = _PRINT_EXTRA_SMALL,
                Borders =
                {
                    All = _BLACK_PEN
                },
            });
            dayRow.Cells[0].Value = zoneScheduleSettings.Information;
            dayRow.Cells[1].Value = zoneScheduleSettings.Notes;
            dayRow.Cells[2].Value = zoneScheduleSettings.NotesDevisionManager;

            // Placed 5.4 cm below y1, directly under row 9 of the settings grid.
            noteGrid.Draw(page, x1, y1 + CmToPt(5.4f));

            // These lines run from 2.5 to 4.5 cm below y1, covering rows 5–8. They split each sum
            // cell into a caption strip at the left and the right-aligned value.
            page.Graphics.DrawLine(_BLACK_PEN, x1 + CmToPt(0.5f), y1 + CmToPt(2.5f), x1 + CmToPt(0.5f), y1 + CmToPt(4.5f));
            page.Graphics.DrawLine(_BLACK_PEN, x1 + CmToPt(1.95f), y1 + CmToPt(2.5f), x1 + CmToPt(1.95f), y1 + CmToPt(4.5f));
            page.Graphics.DrawLine(_BLACK_PEN, x1 + CmToPt(3.4f), y1 + CmToPt(2.5f), x1 + CmToPt(3.4f), y1 + CmToPt(4.5f));
            page.Graphics.DrawLine(_BLACK_PEN, x1 + CmToPt(4.8f), y1 + CmToPt(2.5f), x1 + CmToPt(4.8f), y1 + CmToPt(4.5f));
            // Captions sit 0.1 cm below each row top (rows 5–8 start at 2.5, 3.0, 3.5 and 4.0 cm)
            // and 0.025 cm right of the column edge.
            page.Graphics.DrawString("U", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(0.025f), y1 + CmToPt(3.6f));
            page.Graphics.DrawString("LFZ", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(0.025f), y1 + CmToPt(4.1f));

            if (isOldVTSchedulSeetings)
            {
                page.Graphics.DrawString("norm", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(0.025f), y1 + CmToPt(2.6f));
                page.Graphics.DrawString("norm", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(0.025f), y1 + CmToPt(3.1f));
            }
            else
            {
                page.Graphics.DrawString("VT", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(0.025f), y1 + CmToPt(2.6f));
                page.Graphics.DrawString("norm", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(0.025f), y1 + CmToPt(3.1f));
            }
            if (zoneScheduleItem.IsNewTaxMode)
            {
                var N25 = "N25+";
                page.Graphics.DrawString(N25, _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(1.45f), y1 + CmToPt(2.6f));
                page.Graphics.DrawString(N25, _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(1.45f), y1 + CmToPt(3.1f));
            }

            page.Graphics.DrawString("SU", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(1.475f), y1 + CmToPt(3.6f));
            page.Graphics.DrawString("Fx", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(1.475f), y1 + CmToPt(4.1f));

            // The new tax mode changes the caption texts in columns 2 and 3 of rows 5 and 6.
            var N30 = zoneScheduleItem.IsNewTaxMode ? "N30" : "N25";
            page.Graphics.DrawString(N30, _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(2.925f), y1 + CmToPt(2.6f));
            page.Graphics.DrawString(N30, _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(2.925f), y1 + CmToPt(3.1f));
            page.Graphics.DrawString("UA", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(2.925f), y1 + CmToPt(3.6f));
            page.Graphics.DrawString("BV", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(2.925f), y1 + CmToPt(4.1f));

            var S80 = zoneScheduleItem.IsNewTaxMode ? "S80" : "S75";
            page.Graphics.DrawString(S80, _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(4.375f), y1 + CmToPt(2.6f));
            page.Graphics.DrawString(S80, _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(4.375f), y1 + CmToPt(3.1f));
            page.Graphics.DrawString("UV", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(4.375f), y1 + CmToPt(3.6f));
            page.Graphics.DrawString("FxP", _PRINT_EXTRA_SMALL, _BLACK, x1 + CmToPt(4.375f), y1 + CmToPt(4.1f));
        }

        /// <summary>
        /// Draws the 1.4 cm caption column under the day column, starting at y1. Its 19 rows mirror
        /// the heights to the right: rows 0–8 are 0.5 cm, row 9 is 0.9 cm, and row 10 is 1.7 cm for
        /// the notes. Rows 11–18 are 0.4 cm for the week header and seven week rows, 10.3 cm in
        /// all.
        /// </summary>
        private void AddSettingsDescriptions(PdfPage page, float y1)
        {
            PdfGrid grid = new PdfGrid();

            grid.Style.CellPadding.Left = CmToPt(_CELL_PADDING_LEFT);
            grid.Columns.Add(1);

            grid.Columns[0].Width = CmToPt(1.4f);
            grid.Columns[0].Format = _CENTER;
            // Borders are invisible; only the outer frame and the top line drawn after the grid
            // show.
            var defaultCellStyle = new PdfGridCellStyle()
            {
                Font = _PRINT_EXTRA_SMALL,
                Borders = { All = _INVISIBLE_PEN },
            };
            // There are exactly 19 rows. An index the switch does not match (0, 1, 2 and 10) keeps
            // a blank caption, and every index not given a height keeps 0.5 cm.
            for (var infoIndex = 0; infoIndex < 19; infoIndex++)
            {
                PdfGridRow row = grid.Rows.Add();
                row.Height = CmToPt(0.5f);
                row.ApplyStyle(defaultCellStyle);
                var cell = "";

                switch (infoIndex)
                {
                    case 3:
                        cell = "Befristung";
                        break;
                    case 4:
                        cell = "Abw. Kst";
                        break;
                    case 5:
                        cell = "Zusatz";
                        break;
                    case 6:
                        cell = "Stunden";
                        break;
                    case 7:
                        cell = "Urlaub";
                        break;
                    case 8:
                        cell = "LFZ/Feiertag";
                        break;
                    case 9:
                        cell = "Gewerke";
                        row.Height = CmToPt(0.9f);
                        break;
                    case 10:
                        row.Height = CmToPt(1.7f);
                        break;
                    case 11:
                        row.Height = CmToPt(0.4f);
                        cell = "Wochentage";
                        break;
                    case 12:
                        row.Height = CmToPt(0.4f);
                        cell = "Stunden ges.";
                        break;
                    case 13:
                        row.Height = CmToPt(0.4f);
                        cell = "man. Vorgabe";
                        break;
                    case 14:
                        row.Height = CmToPt(0.4f);
                        cell = "Tagessatz";
                        break;
                    case 15:
                        row.Height = CmToPt(0.4f);
                        cell = "Arbeitsbeginn";
                        break;
                    case 16:
                        row.Height = CmToPt(0.4f);
                        cell = "Arbeitsende";
                        break;
                    case 17:
                        row.Height = CmToPt(0.4f);
                        cell = "Pause (h)";
                        break;
                    case 18:
                        row.Height = CmToPt(0.4f);
                        cell = "P. nachts (h)";
                        break;
                }

                row.Cells[0].Value = cell;
            }

            grid.Draw(page, 0, y1);
            // The frame starts at 0.9 cm, below the header, and is y1 + 9.4 cm high. Its bottom is
            // therefore y1 + 10.3 cm, the same as the page frame in RenderPage and the zone
            // frames.
            page.Graphics.DrawRectangle(_BLACK_PEN_FAT, PdfBrushes.Transparent,
                0, CmToPt(0.9f), grid.Columns[0].Width, y1 + CmToPt(9.4f));
            // This line at y1 separates the day list from the captions.
            page.Graphics.DrawLine(_BLACK_PEN, 0, y1, grid.Columns[0].Width, y1);
        }

        /// <summary>
        /// Draws a seven-column table, 0.83 cm per column, with one 0.4 cm row per entry in
        /// WeekRows. The captions in AddSettingsDescriptions leave room for exactly seven such rows
        /// under the header.
        /// </summary>
        private void AddWeekSettings(PdfPage page, float x1, float y1, ZoneScheduleItem zoneScheduleItem)
        {
            // Moves below the 5.4 cm settings grid and the 1.7 cm note row: 5.4 + 1.7 = 7.1 cm.
            y1 += CmToPt(7.1f);
            PdfGrid weekGrid = new PdfGrid();
            weekGrid.Style.CellPadding.Left = CmToPt(_CELL_PADDING_LEFT);
            weekGrid.Columns.Add(7);
            weekGrid.Columns[0].Width = CmToPt(0.83f);
            weekGrid.Columns[0].Format = _CENTER;
            weekGrid.Columns[1].Width = CmToPt(0.83f);
            weekGrid.Columns[1].Format = _CENTER;
            weekGrid.Columns[2].Width = CmToPt(0.83f);
            weekGrid.Columns[2].Format = _CENTER;
            weekGrid.Columns[3].Width = CmToPt(0.83f);
            weekGrid.Columns[3].Format = _CENTER;
            weekGrid.Columns[4].Width = CmToPt(0.83f);
            weekGrid.Columns[4].Format = _CENTER;
            weekGrid.Columns[5].Width = CmToPt(0.83f);
            weekGrid.Columns[5].Format = _CENTER;
            weekGrid.Columns[6].Width = CmToPt(0.83f);
            weekGrid.Columns[6].Format = _CENTER;

            var styleHeader = new PdfGridCellStyle()
            {
                Font = _PRINT_EXTRA_SMALL,
                Borders =
                {
                    All = _BLACK_PEN
                },
                TextBrush = _BLACK,
                BackgroundBrush = _WHITE,
            };
            weekGrid.Headers.Add(1);
            var headerRow = weekGrid.Headers[0];
            headerRow.Height = CmToPt(0.4f);
            headerRow.ApplyStyle(styleHeader);
            headerRow.Cells[0].Value = "MO";
            headerRow.Cells[1].Value = "DI";
            headerRow.Cells[2].Value = "MI";
            headerRow.Cells[3].Value = "DO";
            headerRow.Cells[4].Value = "FR";
            headerRow.Cells[5].Value = "SA";
            headerRow.Cells[6].Value = "SO";

            var index = 1;
            foreach (WeekRowItem weekRow in zoneScheduleItem.ZoneScheduleSettings.WeekRows)
            {
                var style = new PdfGridCellStyle()
                {
                    Font = _PRINT_SMALL,
                    Borders =
                    {
                        Left = _BLACK_PEN,
                        Right = _BLACK_PEN,
                        Bottom = _INVISIBLE_PEN,
                        Top = _INVISIBLE_PEN
                    },
                };

                PdfGridRow row = weekGrid.Rows.Add();
                row.Height = CmToPt(0.4f);
                row.ApplyStyle(style);
                // index starts at 1 and is incremented after the test, so the first, third and
                // fifth rows are shaded.
                if (index++ % 2 == 1)
                {
                    row.Style.BackgroundBrush = PdfBrushes.LightGray;
                }

                row.Cells[0].Value = weekRow.ValueMonday;
                row.Cells[1].Value = weekRow.ValueTuesday;
                row.Cells[2].Value = weekRow.ValueWednesday;
                row.Cells[3].Value = weekRow.ValueThursday;
                row.Cells[4].Value = weekRow.ValueFriday;
                row.Cells[5].Value = weekRow.ValueSaturday;
                row.Cells[6].Value = weekRow.ValueSunday;
            }

            weekGrid.Draw(page, x1, y1);
        }

        /// <summary>
        /// Draws one zone column at x1: the day rows, then the settings and the week table, then a
        /// 1 pt frame 5.8 cm wide from 0.9 cm down to y1 + 10.3 cm. The three draw calls do not
        /// depend on each other's results; each places itself from x1 and y1 alone.
        /// </summary>
        private void AddZoneSchedule(PdfPage page, float x1, float y1, ZoneScheduleItem zoneScheduleItem)
        {
            AddDayRows(page, x1, zoneScheduleItem);

            AddScheduleSettings(page, x1, y1, zoneScheduleItem);

            AddWeekSettings(page, x1, y1, zoneScheduleItem);

            page.Graphics.DrawRectangle(_BLACK_PEN_FAT, PdfBrushes.Transparent,
                x1, CmToPt(0.9f), CmToPt(5.8f), y1 + CmToPt(9.4f));
            page.Graphics.DrawRectangle(_BLACK_PEN, PdfBrushes.Transparent,
                0, 0, 0, 0);
        }

        /// <summary>
        /// A4 portrait with 1.1 cm side margins leaves a client width of 21 − 2.2 = 18.8 cm. The
        /// header columns fill that width, as do the day column plus three zones. Render calls this
        /// before adding any page.
        /// </summary>
        private void ApplyPageSettings(PdfDocument document)
        {
            PdfPageSettings settings = document.PageSettings;

            settings.Size = PdfPageSize.A4;
            settings.Orientation = PdfPageOrientation.Portrait;
            settings.Margins.Left = CmToPt(1.1f);
            settings.Margins.Top = CmToPt(1.3f);
            settings.Margins.Right = CmToPt(1.1f);
            settings.Margins.Bottom = CmToPt(0.7f);
        }

        /// <summary>
        /// Returns one of the shared static styles by text length: 7 or more characters give 6 pt,
        /// exactly 6 give 7.5 pt, and fewer give 9 pt, with null counting as 0. Example: "12345"
        /// gets 9 pt and "123456" gets 7.5 pt.
        /// </summary>
        private static PdfGridCellStyle CellStyleForContent(string content)
        {
            var contentLength = (content ?? "").Length;
            if (contentLength >= 7)
            {
                return _CELL_STYLE_ALIGN_SMALL;
            }
            else if (contentLength >= 6)
            {
                return _CELL_STYLE_ALIGN_MEDIUM;
            }
            else
            {
                return _CELL_STYLE_ALIGN_LARGE;
            }
        }

        /// <summary>
        /// Converts centimetres to points with PdfUnitConverter and keeps each result. At 72 points
        /// per inch and 2.54 cm per inch, 1 cm is about 28.35 pt, so 2.54 cm gives 72 pt. Keys are
        /// exact floats, so values that differ only slightly are cached separately.
        /// </summary>
        private static float CmToPt(float cm)
        {
            if (!_UNIT_CACHE.ContainsKey(cm))
            {
                _UNIT_CACHE[cm] = _C.ConvertUnits(cm, PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
            }

            return _UNIT_CACHE[cm];
        }

        /// <summary>
        /// Creates the document, fills it and saves it to a file in the temp folder named with the
        /// date and time, returning the full path. With injectFrontPage set, the front page is
        /// built from the first view model and becomes page 1, because it is added before the
        /// schedule pages; with an empty list, First then throws.
        /// </summary>
        public string Render(List<PrintPageViewVM> allResultViewModels, bool injectFrontPage = false, string frontPageDescription = null, string frontPageUser = null)
        {
            var path = Path.Combine(Path.GetTempPath(), $"{DateTime.Now:yyyy-MM-dd}_{DateTime.Now:HH-mm-ss}_Stundenlisten.pdf");
            var document = new PdfDocument();

            ApplyPageSettings(document);
            if (injectFrontPage)
            {
                InjectFrontPage(document, allResultViewModels.First(), frontPageDescription, frontPageUser);
            }

            double total = allResultViewModels.Count;
            double current = 0;
            List<Task> renderTasks = new();
            foreach (PrintPageViewVM printPageViewVM in allResultViewModels)
            {
                // Pages are added here, in list order, before any task runs. The page order
                // therefore follows the list, however the tasks finish. Pages share the document
                // and the static drawing resources, so they are drawn one at a time.
                PdfPage page = document.Pages.Add();
                // Each task captures the page and view model of its own loop iteration.
                renderTasks.Add(Task.Run(() =>
                {
                    lock (document)
                    {
                        RenderPage(page, printPageViewVM);
                        // current++ runs inside the lock, so the increments cannot overlap. The
                        // value sent is the count of pages finished before this one: four pages
                        // report 0, 25, 50 and 75.
                        RenderProcessChanged?.Invoke(Math.Round(current++ / total * 100, 1));
                    }
                }));
            }
            // Blocks until every page is drawn. An exception in any task surfaces here as an
            // AggregateException, before the document is saved.
            Task.WaitAll(renderTasks.ToArray());

            // 101 means all pages are drawn, and 102 below means the file is written.
            RenderProcessChanged?.Invoke(101);

            document.Save(path);
            RenderProcessChanged?.Invoke(102);

            return path;
        }

        /// <summary>
        /// Adds a change-notice page showing the cost unit, object and zone of Schedule1, its
        /// employee, and the comment with the user name and current time. The page is drawn in
        /// fixed positions 1 cm apart.
        /// </summary>
        private void InjectFrontPage(PdfDocument document, PrintPageViewVM printPageViewVM, string description, string user)
        {
            PdfPage page = document.Pages.Add();
            var font = new PdfStandardFont(_PDF_FONT_FAMILIY, 16);
            var boldFont = new PdfStandardFont(_PDF_FONT_FAMILIY, 11, PdfFontStyle.Bold);
            var textFont = new PdfStandardFont(_PDF_FONT_FAMILIY, 11);
            page.Graphics.DrawString("Änderungsmitteilung Stundenliste", font, PdfBrushes.Black, 0, 0);
            page.Graphics.DrawString("Es gab eine Änderung in der Stundenliste!", textFont, PdfBrushes.Black, 0, CmToPt(2));

            PrintPageViewVM item = printPageViewVM;
            ZoneScheduleItem zoneScheduleItem = item.Schedule1;
            ZoneScheduleSettingsItem zoneScheduleSettings = zoneScheduleItem.ZoneScheduleSettings;

            page.Graphics.DrawString("KST:", boldFont, PdfBrushes.Black, 0, CmToPt(4));
            page.Graphics.DrawString($"{item.CostUnit} - {item.ObjectName} - R{zoneScheduleItem.ZoneNumber}",
                textFont, PdfBrushes.Black, CmToPt(3), CmToPt(4));

            page.Graphics.DrawString("Mitarbeiter:", boldFont, PdfBrushes.Black, 0, CmToPt(5));
            page.Graphics.DrawString(zoneScheduleSettings.EmployeeNumber + " - " + zoneScheduleSettings.Employee,
                textFont, PdfBrushes.Black, CmToPt(3), CmToPt(5));

            page.Graphics.DrawString($"Kommentar von {user} ({DateTime.Now:dd.MM.yyyy HH:mm:ss}):", boldFont, PdfBrushes.Black, 0, CmToPt(6));
            const float TEXT_WIDTH = 18f;
            // A null description is printed as "-".
            var descriptionDisplay = description ?? "-";
            var maxWidthCm = CmToPt(TEXT_WIDTH);
            // Text wider than 18 cm is word-wrapped on single spaces. When adding the next word
            // would pass the limit, the line so far is flushed with a newline. Example: if "a b "
            // fits but "a b c " does not, the first line is "a b " and the next starts with "c ".
            // A single word wider than the limit is not split.
            if (textFont.MeasureString(descriptionDisplay).Width > maxWidthCm)
            {
                var newDescription = "";
                var words = descriptionDisplay.Split(' ');
                var currentLine = "";

                foreach (string word in words)
                {
                    string testLine = currentLine + word + " ";
                    if (textFont.MeasureString(testLine).Width > maxWidthCm)
                    {
                        newDescription += currentLine + Environment.NewLine;
                        currentLine = "";
                    }

                    currentLine += word + " ";
                }

                // Flushes the last line; every line keeps a trailing space and ends with a
                // newline.
                if (currentLine.Length > 0)
                {
                    newDescription += currentLine + Environment.NewLine;
                }

                descriptionDisplay = newDescription;
            }
            page.Graphics.DrawString(descriptionDisplay, textFont, PdfBrushes.Black, 0, CmToPt(7));
            // This QR code is drawn only on Windows and only for a non-blank Doi, at 10 pixels per
            // module. It is 3 cm square in the top right corner: 15.8 + 3 = 18.8 cm, the right
            // edge of the client area.
            if (!string.IsNullOrWhiteSpace(printPageViewVM.Doi) && OperatingSystem.IsWindows())
            {
                using var qrGenerator = new QRCodeGenerator();
                using var qrCodeData = qrGenerator.CreateQrCode(printPageViewVM.Doi, QRCodeGenerator.ECCLevel.Q);
                using var qrCode = new QRCode(qrCodeData);

                var bitmap = qrCode.GetGraphic(10);

                ImageCodecInfo pngCodec = ImageCodecInfo.GetImageEncoders().First(codec
                    => codec.FormatID == ImageFormat.Png.Guid);

                using var stream = new MemoryStream();
                bitmap.Save(stream, pngCodec, null);
                var pdfImage = PdfImage.FromStream(stream);

                page.Graphics.DrawImage(pdfImage, CmToPt(15.8f), CmToPt(0), CmToPt(3), CmToPt(3));
            }
        }

        /// <summary>
        /// Draws one page in a fixed order: header, day column with captions, each zone whose Show
        /// flag is set, the outer frame and the footer. The zones sit at x = 1.4, 7.2 and 13 cm,
        /// each 5.8 cm after the last, so the third ends at 18.8 cm. A hidden zone leaves its
        /// column empty, and the others keep their places.
        /// </summary>
        private void RenderPage(PdfPage page, PrintPageViewVM printPageViewVM)
        {
            AddHeader(page, printPageViewVM);

            // The day column's bottom is the common y for all zone blocks and the outer frame.
            PdfLayoutResult layoutResult = AddRowDescriptions(page, printPageViewVM);

            if (printPageViewVM.ShowSchedule1)
            {
                AddZoneSchedule(page, CmToPt(1.4f), layoutResult.Bounds.Bottom, printPageViewVM.Schedule1);
            }

            if (printPageViewVM.ShowSchedule2)
            {
                AddZoneSchedule(page, CmToPt(7.2f), layoutResult.Bounds.Bottom, printPageViewVM.Schedule2);
            }

            if (printPageViewVM.ShowSchedule3)
            {
                AddZoneSchedule(page, CmToPt(13), layoutResult.Bounds.Bottom, printPageViewVM.Schedule3);
            }

            // The frame spans the full width, from the top down to the day list's bottom plus 10.3
            // cm, the height of the caption column.
            page.Graphics.DrawRectangle(_BLACK_PEN_FAT, PdfBrushes.Transparent,
                0, 0, page.Graphics.ClientSize.Width, layoutResult.Bounds.Bottom + CmToPt(10.3f));
            AddFooter(page, printPageViewVM);
        }
        #endregion
    }
}
