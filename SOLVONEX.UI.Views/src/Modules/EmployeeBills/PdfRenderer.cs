/*
 * Renders a list of employee bills into one landscape A4 PDF in the temp folder and returns the
 * file's path. Render splits each employee's work zones into pages of 25 and adds every page to
 * the document on the calling thread. It then draws each page in a task that locks the document,
 * and RenderPage draws header, day grid and footer in that order. The day grid has a label column,
 * 31 day columns and a sum column, and only an employee's last page gets the summary rows for
 * start, end, break, hours, difference and leave. All positions are written in centimetres and
 * turned into points by CMtoPT; its cache, the fonts, the pens and the brushes are static and
 * shared by every page.
 */
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SOLVONEX.UI.Views.Modules.EmployeeBills
{

	/// <summary>
	/// The only instance state is the progress event; every drawing resource is static, and each
	/// call to Render builds its own document.
	/// </summary>
	public class PdfRenderer
	{

		private static readonly PdfBrush BLACK = PdfBrushes.Black;
		private static readonly PdfPen BLACK_PEN = new PdfPen(BLACK, 0.5f);
		private static readonly PdfPen BLACK_FAT_PEN = new PdfPen(BLACK, 1.0f);
		private static readonly PdfUnitConvertor C = new PdfUnitConvertor();
		private static readonly PdfGridCellStyle CELL_STYLE_RIGHT_ALIGN_LARGE = new()
		{
			Font = new PdfStandardFont(PdfFontFamily.Helvetica, 9f, PdfFontStyle.Bold),
			Borders = { All = BLACK_PEN },
			StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle),
		};
		private static readonly PdfGridCellStyle CELL_STYLE_RIGHT_ALIGN_MEDIUM = new()
		{
			Font = new PdfStandardFont(PdfFontFamily.Helvetica, 8f, PdfFontStyle.Bold),
			Borders = { All = BLACK_PEN },
			StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle),
		};
		private static readonly PdfGridCellStyle CELL_STYLE_RIGHT_ALIGN_SMALL = new()
		{
			Font = new PdfStandardFont(PdfFontFamily.Helvetica, 7f, PdfFontStyle.Bold),
			Borders = { All = BLACK_PEN },
			StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle),
		};
		private static readonly PdfStringFormat CENTER = new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle);
		private static readonly PdfStringFormat LEFT = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
		private const PdfFontFamily PDF_FONT_FAMILIY = PdfFontFamily.Helvetica;
		private static readonly PdfFont PRINT_EXTRA_SMALL = new PdfStandardFont(PDF_FONT_FAMILIY, 6.5f);
		private static readonly PdfFont PRINT_EXTRA_SMALL_BOLD = new PdfStandardFont(PDF_FONT_FAMILIY, 6.5f, PdfFontStyle.Bold);
		private static readonly PdfFont PRINT_LARGE_BOLD = new PdfStandardFont(PDF_FONT_FAMILIY, 12f, PdfFontStyle.Bold);
		private static readonly PdfFont PRINT_MEDIUM = new PdfStandardFont(PDF_FONT_FAMILIY, 9f);
		private static readonly PdfFont PRINT_MEDIUM_BOLD = new PdfStandardFont(PDF_FONT_FAMILIY, 9f, PdfFontStyle.Bold);
		private static readonly PdfFont PRINT_SMALL = new PdfStandardFont(PDF_FONT_FAMILIY, 7.5f);
		private static readonly PdfFont PRINT_SMALL_BOLD = new PdfStandardFont(PDF_FONT_FAMILIY, 7.5f, PdfFontStyle.Bold);
		private static readonly PdfStringFormat RIGHT = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle);
		private static readonly ConcurrentDictionary<float, float> UNIT_CACHE = new ConcurrentDictionary<float, float>();
		private static readonly PdfBrush WHITE = PdfBrushes.White;
		// BrushNames.Blue (#0178a7) of the controls' ColorExtension, written out: that table is
		// parsed by WPF, which the tests (Linux) cannot load.
		private static readonly System.Drawing.Color Blue = System.Drawing.Color.FromArgb(0x01, 0x78, 0xA7);
		/// <summary>
		/// Background for public-holiday cells in the work zone rows.
		/// </summary>
		private static readonly PdfBrush GREEN = new PdfSolidBrush(new PdfColor(Blue.R, Blue.G, Blue.B));

		/// <summary>
		/// Receives the drawing progress as a percentage rounded to one decimal, then 101 once all
		/// pages are drawn and 102 once the file is saved.
		/// </summary>
		public delegate void RenderProcessUpdateUpdate(double process);

		/// <summary>
		/// Raised on worker threads while the document lock is held, so the remaining pages wait
		/// until a handler returns.
		/// </summary>
		public event RenderProcessUpdateUpdate? RenderProcessChanged;

		/// <summary>
		/// Draws the day grid for one page of one employee at 1.7 cm from the top: two header rows,
		/// 25 work zone rows and, when isLastPage is set, seven summary rows. Heavy black lines are
		/// drawn over the grid afterwards to separate these blocks.
		/// </summary>
		private void AddBillGrid(PdfPage page, EmployeeBill bill, List<EmployeeWorkzone> employeeWorkzones, bool isLastPage)
		{
			PdfGrid grid = new PdfGrid();
			// Column 0 holds the row labels, columns 1 to 31 are addressed by the day of the
			// month, and column 32 holds the row sum.
			grid.Columns.Add(33);
			grid.Columns[0].Width = CMtoPT(1.5f);
			grid.Columns[0].Format = LEFT;
			for (int dayIndex = 1; dayIndex < 32; dayIndex++)
			{
				grid.Columns[dayIndex].Width = CMtoPT(0.8f);
				grid.Columns[dayIndex].Format = CENTER;
			}
			grid.Columns[32].Width = CMtoPT(0.9f);
			grid.Columns[32].Format = RIGHT;
			DayOfWeek[] WEEKEND_DAYS = {
				DayOfWeek.Saturday,
				DayOfWeek.Sunday
			};
			PdfGridCellStyle styleBottomRowForLeft = new()
			{
				Font = PRINT_EXTRA_SMALL,
				Borders = { All = BLACK_PEN },
				TextBrush = BLACK,
				StringFormat = CENTER,
			};
			PdfGridCellStyle styleBorderedRightAlignCell = new()
			{
				Font = PRINT_EXTRA_SMALL,
				Borders = { All = BLACK_PEN },
				TextBrush = BLACK,
				BackgroundBrush = WHITE,
				StringFormat = RIGHT,
			};
			PdfGridCellStyle styleBorderedBottom_RightAlign = new()
			{
				Font = PRINT_EXTRA_SMALL,
				Borders = { All = BLACK_PEN },
				TextBrush = BLACK,
				BackgroundBrush = WHITE,
				StringFormat = RIGHT,
			};
			PdfBrush BROWN = new PdfSolidBrush(new PdfColor(248, 203, 173));
			PdfBrush BROWN_LIGHT = new PdfSolidBrush(new PdfColor(252, 228, 214));
			PdfBrush BLUE = new PdfSolidBrush(new PdfColor(221, 235, 247));
			PdfBrush BLUE_LIGHT = new PdfSolidBrush(new PdfColor(189, 215, 238));
			PdfBrush GREY = new PdfSolidBrush(new PdfColor(237, 237, 237));
			PdfBrush GREEN_LIGHT = new PdfSolidBrush(new PdfColor(226, 239, 218));
			PdfBrush GREEN_DARK = new PdfSolidBrush(new PdfColor(198, 224, 180));
			PdfBrush ORANGE_DARK = new PdfSolidBrush(new PdfColor(255, 230, 153));
			PdfBrush ORANGE_LIGHT = new PdfSolidBrush(new PdfColor(255, 242, 204));
			PdfBrush RED_LIGHT = new PdfSolidBrush(new PdfColor(255, 199, 206));
			PdfBrush RED_DARK = new PdfSolidBrush(new PdfColor(156, 0, 6));
			// Every row gets this height, and the heavy border lines at the end find each row edge
			// by multiplying it by a row count.
			float rowPadding = CMtoPT(0.4f);
			PdfGridRow gridRowHeaderDay = grid.Rows.Add();
			gridRowHeaderDay.Height = rowPadding;
			// The row style is cloned so that setting the row's background does not change the
			// shared local style used by the other rows.
			gridRowHeaderDay.ApplyStyle((PdfGridCellStyle)styleBottomRowForLeft.Clone());
			gridRowHeaderDay.Style.BackgroundBrush = BLUE_LIGHT;
			// The cell's style is cloned before it is changed, so the new font lands on an object
			// that belongs to this cell alone.
			gridRowHeaderDay.Cells[0].Style = (PdfGridCellStyle)gridRowHeaderDay.Cells[0].Style.Clone();
			gridRowHeaderDay.Cells[0].Value = "Datum";
			gridRowHeaderDay.Cells[0].Style.Font = PRINT_SMALL_BOLD;
			PdfGridRow gridRowHeaderZone = grid.Rows.Add();
			gridRowHeaderZone.Height = rowPadding;
			gridRowHeaderZone.ApplyStyle((PdfGridCellStyle)styleBottomRowForLeft.Clone());
			gridRowHeaderZone.Style.BackgroundBrush = BLUE;
			gridRowHeaderZone.Cells[0].Style = (PdfGridCellStyle)gridRowHeaderZone.Cells[0].Style.Clone();
			gridRowHeaderZone.Cells[0].Value = "KST";
			gridRowHeaderZone.Cells[0].Style.Font = PRINT_SMALL_BOLD;
			gridRowHeaderZone.Cells[0].Style.BackgroundBrush = BROWN_LIGHT;
			// Copies cell 0's style, which includes its bold font, and then only swaps the
			// background, so the sum heading matches the label cell except for its colour.
			gridRowHeaderZone.Cells[32].Style = (PdfGridCellStyle)gridRowHeaderZone.Cells[0].Style.Clone();
			gridRowHeaderZone.Cells[32].Style.BackgroundBrush = GREEN_DARK;
			gridRowHeaderZone.Cells[32].Value = "Σ"; // Sum
			// Days are sorted by date, so the header columns run in date order even though
			// bill.Days is a dictionary.
			List<Day> daysOfCurrentMonth = bill.Days.Values.OrderBy(x => x.Date).ToList();
			for (int dayIndex = 0; dayIndex < daysOfCurrentMonth.Count; dayIndex++)
			{
				// Day values go till x31
				Day dayModel = daysOfCurrentMonth[dayIndex];
				// Header cells are filled by position in the sorted list, the first date going to
				// column 1; when a month has fewer than 31 days, the later columns stay blank.
				gridRowHeaderDay.Cells[dayIndex + 1].Value = dayModel.Date.Day.ToString();
				gridRowHeaderZone.Cells[dayIndex + 1].Value = dayModel.Weekday;
				// Check for weekends to hightlight with gray background
				if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
				{
					gridRowHeaderZone.Cells[dayIndex + 1].Style = (PdfGridCellStyle)gridRowHeaderZone.Cells[dayIndex + 1].Style.Clone();
					gridRowHeaderZone.Cells[dayIndex + 1].Style.BackgroundBrush = GREY;
				}
			}
			// Exactly 25 zone rows are added on every page, even when fewer zones are passed in,
			// so that the grid and the border lines below keep a fixed height.
			for (int zoneRowIndex = 0; zoneRowIndex < 25; zoneRowIndex++)
			{
				PdfGridRow gridRowZone = grid.Rows.Add();
				gridRowZone.Height = rowPadding;
				gridRowZone.ApplyStyle((PdfGridCellStyle)styleBorderedRightAlignCell.Clone());
				gridRowZone.Cells[0].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
				gridRowZone.Cells[0].Style.BackgroundBrush = BROWN;
				gridRowZone.Cells[0].StringFormat = LEFT;
				gridRowZone.Cells[32].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
				gridRowZone.Cells[32].Style.BackgroundBrush = GREEN_LIGHT;
				// Weekend cells are greyed before any values are written. A public-holiday cell
				// then clones this grey style and only replaces its background.
				foreach (Day dayModel in daysOfCurrentMonth)
				{
					if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
					{
						// Check for weekends to hightlight with gray background
						gridRowZone.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
						gridRowZone.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
					}
				}
				// Takes the zone at this row's position; rows past the end of the list get null
				// and stay blank apart from their styling.
				EmployeeWorkzone? wZone = employeeWorkzones.Skip(zoneRowIndex).FirstOrDefault();
				if (wZone != null)
				{
					// Label shape: a zone with CostUnit 12, Workzone "3" and IsJumper set reads
					// "12 R3*"; without IsJumper it reads "12 R3".
					gridRowZone.Cells[0].Value = $"{wZone.CostUnit} R{wZone.Workzone}{(wZone.IsJumper ? "*" : "")}";
					if (wZone.Workdays.Count > 0)
					{
						foreach (Day dayModel in daysOfCurrentMonth)
						{
							// Days with no entry for this zone leave their cell empty.
							EmployeeWorkday? workDay = wZone.Workdays.ContainsKey(dayModel.Date) ? wZone.Workdays[dayModel.Date] : null;
							if (workDay != null)
							{
								gridRowZone.Cells[dayModel.Date.Day].Value = workDay.WorkDisplay;
								if (workDay.DayType == DayType.PublicHoliday)
								{
									gridRowZone.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)gridRowZone.Cells[dayModel.Date.Day].Style.Clone();
									gridRowZone.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREEN;
								}
							}
						}
						// A zone sum of exactly 0 leaves the sum cell blank instead of printing
						// 0.00.
						if (wZone.ZoneSum != 0)
						{
							gridRowZone.Cells[32].Value = wZone.ZoneSum.ToString("F2");
						}
					}
				}
			}
			// The summary block adds seven rows in a fixed order: Beginn, Ende, Pause, Std. SOLL,
			// Std. IST, Diff and Urlaub. The border lines drawn at the end depend on this count
			// and order.
			if (isLastPage)
			{
				PdfGridRow gridRowWorkStart = grid.Rows.Add();
				gridRowWorkStart.Height = rowPadding;
				gridRowWorkStart.ApplyStyle((PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone());
				gridRowWorkStart.Cells[0].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
				gridRowWorkStart.Cells[0].Value = "Beginn";
				gridRowWorkStart.Cells[0].Style.BackgroundBrush = BLUE_LIGHT;
				gridRowWorkStart.Cells[0].Style.Font = PRINT_SMALL;
				gridRowWorkStart.Cells[32].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
				gridRowWorkStart.Cells[32].Style.BackgroundBrush = BLUE;
				foreach (Day dayModel in daysOfCurrentMonth)
				{
					// A day without an entry in DaySummaries gets null, and its cells in the row
					// stay empty but still keep their weekend shading.
					DaySummary? summaryDay = bill.DaySummaries.ContainsKey(dayModel.Date) ? bill.DaySummaries[dayModel.Date] : null;
					if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
					{
						// Check for weekends to hightlight with gray background
						gridRowWorkStart.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
						gridRowWorkStart.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
					}
					if (summaryDay != null && summaryDay.WorkStart != null)
					{
						// Fill with data
						gridRowWorkStart.Cells[dayModel.Date.Day].Value = summaryDay.WorkStart.Value.ToString("HH:mm");
					}
				}
				// Work End
				{
					// The Ende row sits inside the Beginn block so that gridRowWorkStart stays in
					// scope; a second-shift mark must restyle the next day's start cell.
					PdfGridRow gridRowWorkEnd = grid.Rows.Add();
					gridRowWorkEnd.Height = rowPadding;
					gridRowWorkEnd.ApplyStyle((PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone());
					gridRowWorkEnd.Cells[0].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowWorkEnd.Cells[0].Value = "Ende";
					gridRowWorkEnd.Cells[0].Style.BackgroundBrush = BLUE_LIGHT;
					gridRowWorkEnd.Cells[0].Style.Font = PRINT_SMALL;
					gridRowWorkEnd.Cells[32].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowWorkEnd.Cells[32].Style.BackgroundBrush = BLUE;
					foreach (Day dayModel in daysOfCurrentMonth)
					{
						DaySummary? summaryDay = bill.DaySummaries.ContainsKey(dayModel.Date) ? bill.DaySummaries[dayModel.Date] : null;
						if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
						{
							// Check for weekends to hightlight with gray background
							gridRowWorkEnd.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
							gridRowWorkEnd.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
						}
						if (summaryDay != null && summaryDay.WorkEnd != null)
						{
							// Fill with data
							bool secondShift = false;
							double? hoursReal = summaryDay.HoursReal;
							// A day counts as a second shift when it and the following day both
							// have real hours above 0 and the following day has a start time. The
							// gap from this day's end to the next day's start must also be above 0
							// and below 11 hours.
							if (hoursReal > 0 && bill.DaySummaries.TryGetValue(dayModel.Date.AddDays(1), out DaySummary? nextDaySummary))
							{
								hoursReal = nextDaySummary.HoursReal;
								if (hoursReal > 0 && nextDaySummary.WorkStart != null)
								{
									// Example: an end at 22:00 followed by a start at 06:00 on the
									// next day gives a gap of 8 hours, which is below 11, so the
									// pair is marked.
									TimeSpan deltaTime = nextDaySummary.WorkStart.Value - summaryDay.WorkEnd.Value;
									if (deltaTime.TotalHours > 0 && deltaTime.TotalHours < 11)
									{
										secondShift = true;
									}
								}
							}
							// The end time is written in every case; the second-shift check only
							// changes how the cell looks.
							gridRowWorkEnd.Cells[dayModel.Date.Day].Value = summaryDay.WorkEnd.Value.ToString("HH:mm");
							if (secondShift)
							{
								gridRowWorkEnd.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
								gridRowWorkEnd.Cells[dayModel.Date.Day].Style.TextBrush = RED_DARK;
								gridRowWorkEnd.Cells[dayModel.Date.Day].Style.Font = PRINT_EXTRA_SMALL_BOLD;
								// The next day's start cell was filled earlier in the Beginn loop.
								// Replacing only its style keeps the time already in it and makes
								// it red and bold to match this end cell.
								gridRowWorkStart.Cells[dayModel.Date.Day + 1].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
								gridRowWorkStart.Cells[dayModel.Date.Day + 1].Style.TextBrush = RED_DARK;
								gridRowWorkStart.Cells[dayModel.Date.Day + 1].Style.Font = PRINT_EXTRA_SMALL_BOLD;
							}
						}
					}
				}
				// Work Break
				{
					PdfGridRow gridRowWorkbreak = grid.Rows.Add();
					gridRowWorkbreak.Height = rowPadding;
					gridRowWorkbreak.ApplyStyle((PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone());
					gridRowWorkbreak.Cells[0].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowWorkbreak.Cells[0].Value = "Pause";
					gridRowWorkbreak.Cells[0].Style.BackgroundBrush = BLUE_LIGHT;
					gridRowWorkbreak.Cells[0].Style.Font = PRINT_SMALL;
					gridRowWorkbreak.Cells[32].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowWorkbreak.Cells[32].Style.BackgroundBrush = BLUE;
					foreach (Day dayModel in daysOfCurrentMonth)
					{
						DaySummary? summaryDay = bill.DaySummaries.ContainsKey(dayModel.Date) ? bill.DaySummaries[dayModel.Date] : null;
						if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
						{
							// Check for weekends to hightlight with gray background
							gridRowWorkbreak.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
							gridRowWorkbreak.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
						}
						// WorkBreak is nullable, so a null break compares as not greater than 0
						// and leaves the cell blank, just like a zero break.
						if (summaryDay != null && summaryDay.WorkBreak > 0)
						{
							// Fill with data
							gridRowWorkbreak.Cells[dayModel.Date.Day].Value = summaryDay.WorkBreak.Value.ToString("F2");
						}
					}
				}
				// Planned hours
				{
					PdfGridRow gridRowHoursPlanned = grid.Rows.Add();
					gridRowHoursPlanned.Height = rowPadding;
					gridRowHoursPlanned.ApplyStyle((PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone());
					gridRowHoursPlanned.Cells[0].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowHoursPlanned.Cells[0].Value = "Std. SOLL";
					gridRowHoursPlanned.Cells[0].Style.BackgroundBrush = BROWN_LIGHT;
					gridRowHoursPlanned.Cells[0].Style.Font = PRINT_SMALL_BOLD;
					gridRowHoursPlanned.Cells[32].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowHoursPlanned.Cells[32].Style.BackgroundBrush = BROWN;
					gridRowHoursPlanned.Cells[32].Style.Font = PRINT_SMALL_BOLD;
					foreach (Day dayModel in daysOfCurrentMonth)
					{
						DaySummary? summaryDay = bill.DaySummaries.ContainsKey(dayModel.Date) ? bill.DaySummaries[dayModel.Date] : null;
						if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
						{
							// Check for weekends to hightlight with gray background
							gridRowHoursPlanned.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
							gridRowHoursPlanned.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
						}
						if (summaryDay != null && summaryDay.HoursPlanned > 0)
						{
							// Fill with data
							gridRowHoursPlanned.Cells[dayModel.Date.Day].Value = summaryDay.HoursPlanned.Value.ToString("F2");
						}
					}
					// The planned total is printed only when it is above 0; the real-hours total
					// further down is printed even when it is 0.00.
					if (bill.TotalHoursPlanned > 0)
					{
						// Add total hours planned
						gridRowHoursPlanned.Cells[32].Value = bill.TotalHoursPlanned.ToString("F2");
					}
				}
				// Real hours
				{
					PdfGridRow gridRowHoursReal = grid.Rows.Add();
					gridRowHoursReal.Height = rowPadding;
					gridRowHoursReal.ApplyStyle((PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone());
					gridRowHoursReal.Cells[0].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowHoursReal.Cells[0].Value = "Std. IST";
					gridRowHoursReal.Cells[0].Style.BackgroundBrush = GREEN_DARK;
					gridRowHoursReal.Cells[0].Style.Font = PRINT_SMALL_BOLD;
					gridRowHoursReal.Cells[32].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowHoursReal.Cells[32].Style.BackgroundBrush = GREEN_LIGHT;
					gridRowHoursReal.Cells[32].Style.Font = PRINT_SMALL_BOLD;
					foreach (Day dayModel in daysOfCurrentMonth)
					{
						DaySummary? summaryDay = bill.DaySummaries.ContainsKey(dayModel.Date) ? bill.DaySummaries[dayModel.Date] : null;
						if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
						{
							// Check for weekends to hightlight with gray background
							gridRowHoursReal.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
							gridRowHoursReal.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
						}
						if (summaryDay != null && summaryDay.HoursReal > 0)
						{
							// Fill with data
							gridRowHoursReal.Cells[dayModel.Date.Day].Value = summaryDay.HoursReal.Value.ToString("F2");
							// Days with more than 13 real hours are shown in bold dark red on a
							// light red background.
							if (summaryDay.HoursReal > 13)
							{
								gridRowHoursReal.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
								gridRowHoursReal.Cells[dayModel.Date.Day].Style.BackgroundBrush = RED_LIGHT;
								gridRowHoursReal.Cells[dayModel.Date.Day].Style.Font = PRINT_SMALL_BOLD;
								gridRowHoursReal.Cells[dayModel.Date.Day].Style.TextBrush = RED_DARK;
							}
						}
					}
					// Always printed, so an employee without any hours shows 0.00 here.
					gridRowHoursReal.Cells[32].Value = bill.TotalHoursReal.ToString("F2");
				}
				// Diff
				{
					PdfGridRow gridRowHoursReal = grid.Rows.Add();
					gridRowHoursReal.Height = rowPadding;
					gridRowHoursReal.ApplyStyle((PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone());
					gridRowHoursReal.Cells[0].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowHoursReal.Cells[0].Value = "Diff";
					gridRowHoursReal.Cells[0].Style.BackgroundBrush = RED_LIGHT;
					gridRowHoursReal.Cells[0].Style.Font = PRINT_SMALL_BOLD;
					gridRowHoursReal.Cells[0].Style.TextBrush = RED_DARK;
					gridRowHoursReal.Cells[32].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowHoursReal.Cells[32].Style.BackgroundBrush = RED_LIGHT;
					gridRowHoursReal.Cells[32].Style.Font = PRINT_SMALL_BOLD;
					gridRowHoursReal.Cells[32].Style.TextBrush = RED_DARK;
					foreach (Day dayModel in daysOfCurrentMonth)
					{
						DaySummary? summaryDay = bill.DaySummaries.ContainsKey(dayModel.Date) ? bill.DaySummaries[dayModel.Date] : null;
						if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
						{
							// Check for weekends to hightlight with gray background
							gridRowHoursReal.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
							gridRowHoursReal.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
						}
						// A deviation is shown only for days that have planned hours, so days with
						// nothing planned stay blank even when a deviation value exists.
						if (summaryDay != null && summaryDay.HoursDeviation != null && summaryDay.HoursPlanned > 0)
						{
							// Fill with data
							gridRowHoursReal.Cells[dayModel.Date.Day].Value = summaryDay.HoursDeviation.Value.ToString("F2");
						}
					}
					// The total deviation follows the same rule as the day cells: it is left blank
					// when no hours are planned for the month.
					if (bill.TotalHoursPlanned > 0)
					{
						// Add total hours deviation
						gridRowHoursReal.Cells[32].Value = bill.TotalHoursDeviation.ToString("F2");
					}
				}
				// Leave taken
				{
					PdfGridRow gridRowLeaveTaken = grid.Rows.Add();
					gridRowLeaveTaken.Height = rowPadding;
					gridRowLeaveTaken.ApplyStyle((PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone());
					gridRowLeaveTaken.Cells[0].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowLeaveTaken.Cells[0].Value = "Urlaub";
					gridRowLeaveTaken.Cells[0].Style.BackgroundBrush = ORANGE_DARK;
					gridRowLeaveTaken.Cells[0].Style.Font = PRINT_SMALL_BOLD;
					gridRowLeaveTaken.Cells[32].Style = (PdfGridCellStyle)styleBorderedRightAlignCell.Clone();
					gridRowLeaveTaken.Cells[32].Style.BackgroundBrush = ORANGE_LIGHT;
					gridRowLeaveTaken.Cells[32].Style.Font = PRINT_SMALL_BOLD;
					foreach (Day dayModel in daysOfCurrentMonth)
					{
						DaySummary? summaryDay = bill.DaySummaries.ContainsKey(dayModel.Date) ? bill.DaySummaries[dayModel.Date] : null;
						if (WEEKEND_DAYS.Contains(dayModel.Date.DayOfWeek))
						{
							// Check for weekends to hightlight with gray background
							gridRowLeaveTaken.Cells[dayModel.Date.Day].Style = (PdfGridCellStyle)styleBorderedBottom_RightAlign.Clone();
							gridRowLeaveTaken.Cells[dayModel.Date.Day].Style.BackgroundBrush = GREY;
						}
						if (summaryDay != null && summaryDay.LeaveTaken > 0)
						{
							// Fill with data
							gridRowLeaveTaken.Cells[dayModel.Date.Day].Value = summaryDay.LeaveTaken.Value.ToString("F2");
						}
					}
					// The leave total is always printed, including 0.00.
					gridRowLeaveTaken.Cells[32].Value = bill.TotalLeaveTaken.ToString("F2");
				}
			}
			// The grid starts 1.7 cm down, below the header text lines drawn at 0 cm and 1 cm.
			grid.Draw(page.Graphics, CMtoPT(0), CMtoPT(1.7f));
			// Borders
			float startYPosition = CMtoPT(1.7f);
			float lenXinPT = CMtoPT(27.2f); // CMtoPT(1.5f) + 31 * CMtoPT(0.8f) + CMtoPT(0.9f) = 27.2
			// Row counts give the line positions: 0 marks the top, 2 falls after the two header
			// rows, and 27 falls after the 25 zone rows (2 + 25).
			page.Graphics.DrawLine(BLACK_FAT_PEN, 0.0f, startYPosition + 0f * rowPadding, lenXinPT, startYPosition + 0f * rowPadding);
			page.Graphics.DrawLine(BLACK_FAT_PEN, 0.0f, startYPosition + 2f * rowPadding, lenXinPT, startYPosition + 2f * rowPadding);
			page.Graphics.DrawLine(BLACK_FAT_PEN, 0.0f, startYPosition + 27f * rowPadding, lenXinPT, startYPosition + 27f * rowPadding);
			if (isLastPage)
			{
				// Summary block lines: 30 falls after Beginn, Ende and Pause (27 + 3), 33 after
				// SOLL, IST and Diff, and 34 after Urlaub, which is the bottom of the grid.
				page.Graphics.DrawLine(BLACK_FAT_PEN, 0.0f, startYPosition + 30f * rowPadding, lenXinPT, startYPosition + 30f * rowPadding);
				page.Graphics.DrawLine(BLACK_FAT_PEN, 0.0f, startYPosition + 33f * rowPadding, lenXinPT, startYPosition + 33f * rowPadding);
				page.Graphics.DrawLine(BLACK_FAT_PEN, 0.0f, startYPosition + 34f * rowPadding, lenXinPT, startYPosition + 34f * rowPadding);
			}
		}


		/// <summary>
		/// Draws two signature lines, the page counter and, if the bill has craft sums, a small
		/// two-row table of them. All positions are fixed centimetres on the page.
		/// </summary>
		private void AddFooter(PdfPage page, EmployeeBill bill, int pageNr, int pagesForEmployee)
		{
			PdfGraphics graphics = page.Graphics;
			// Line for sign
			float lineOneX = 16f;
			float lineOneY = 17f;
			float lineOneLengthX = 4f;
			float lineOnelineYText = lineOneY + 0.1f;
			float lineTwoX = 23f;
			float lineTwoY = 17f;
			float lineTwoLengthX = 4f;
			float lineTwolineYText = lineTwoY + 0.1f;
			graphics.DrawLine(BLACK_PEN, CMtoPT(lineOneX), CMtoPT(lineOneY), CMtoPT(lineOneX + lineOneLengthX), CMtoPT(lineOneY));
			graphics.DrawString("Bereichsleiter", PRINT_MEDIUM_BOLD, BLACK, CMtoPT(lineOneX), CMtoPT(lineOnelineYText));
			graphics.DrawLine(BLACK_PEN, CMtoPT(lineTwoX), CMtoPT(lineTwoY), CMtoPT(lineTwoX + lineTwoLengthX), CMtoPT(lineTwoY));
			graphics.DrawString("Arbeitnehmer", PRINT_MEDIUM_BOLD, BLACK, CMtoPT(lineTwoX), CMtoPT(lineTwolineYText));
			graphics.DrawString($"Seite {pageNr} / {pagesForEmployee}", PRINT_MEDIUM, BLACK, CMtoPT(0), CMtoPT(18.1f));
			// With no craft sums, only the signature lines and the page counter are drawn.
			if (bill.CraftTypeSums.Any())
			{
				graphics.DrawString("Gewerke", PRINT_SMALL_BOLD, BLACK, CMtoPT(0.2f), CMtoPT(15.5f));
				var grid = new PdfGrid();
				// One column per craft entry, each 0.8 cm wide. The first row holds the key and
				// the second holds its sum, in the collection's enumeration order.
				grid.Columns.Add(bill.CraftTypeSums.Count);
				PdfGridCellStyle styleBorderedRightAlignCell = new()
				{
					Font = PRINT_EXTRA_SMALL,
					Borders = { All = BLACK_PEN },
					TextBrush = BLACK,
					BackgroundBrush = WHITE,
					StringFormat = CENTER,
				};
				float rowPadding = CMtoPT(0.4f);
				float cellWidth = CMtoPT(0.8f);
				PdfGridRow gridRowCraftNumbers = grid.Rows.Add();
				gridRowCraftNumbers.ApplyStyle((PdfGridCellStyle)styleBorderedRightAlignCell.Clone());
				gridRowCraftNumbers.Height = rowPadding;
				gridRowCraftNumbers.Style.Font = PRINT_EXTRA_SMALL_BOLD;
				PdfGridRow gridRowCraftSum = grid.Rows.Add();
				gridRowCraftSum.ApplyStyle((PdfGridCellStyle)styleBorderedRightAlignCell.Clone());
				gridRowCraftSum.Height = rowPadding;
				int columnIndex = 0;
				foreach (var craftTypeSum in bill.CraftTypeSums)
				{
					gridRowCraftNumbers.Cells[columnIndex].Value = craftTypeSum.Key;
					// Rounds to two decimals with midpoints away from zero, so 3.125 becomes 3.13
					// rather than the banker's 3.12.
					gridRowCraftSum.Cells[columnIndex].Value = Math.Round(craftTypeSum.Value, 2, MidpointRounding.AwayFromZero).ToString();
					grid.Columns[columnIndex].Width = cellWidth;
					columnIndex++;
				}
				// The table starts at 1.5 cm, to the right of the "Gewerke" caption, and both sit
				// on the same 15.5 cm line.
				grid.Draw(page.Graphics, CMtoPT(1.5f), CMtoPT(15.5f));
			}

		}

		/// <summary>
		/// Draws the title at the top and one line of employee and month details at 1 cm, each item
		/// at a fixed x position in centimetres.
		/// </summary>
		private void AddHeader(PdfPage page, EmployeeBill bill)
		{
			PdfGraphics graphics = page.Graphics;
			// Headline
			graphics.DrawString("Stundenabrechnung", PRINT_LARGE_BOLD, BLACK, CMtoPT(0), CMtoPT(0));
			graphics.DrawString("Arbeitnehmer:", PRINT_MEDIUM, BLACK, CMtoPT(0), CMtoPT(1));
			graphics.DrawString(bill.EmployeeName, PRINT_MEDIUM_BOLD, BLACK, CMtoPT(2.2f), CMtoPT(1));
			graphics.DrawString(bill.EmployeeNumber.ToString(), PRINT_MEDIUM_BOLD, BLACK, CMtoPT(7f), CMtoPT(1));
			// Unlike the two dates after it, a missing start date has no "-" fallback, so only the
			// label is printed.
			graphics.DrawString($"Arbeitsaufnahme: {bill.EmployeeWorkStart?.ToString("dd.MM.yy")}", PRINT_MEDIUM_BOLD, BLACK, CMtoPT(8.5f), CMtoPT(1));
			graphics.DrawString($"Austritt: {bill.EmployeeDischarge?.ToString("dd.MM.yy") ?? "-"}", PRINT_MEDIUM_BOLD, BLACK, CMtoPT(13f), CMtoPT(1));
			graphics.DrawString($"Befristung: {bill.EmployeeLimitation?.ToString("dd.MM.yy") ?? "-"}", PRINT_MEDIUM_BOLD, BLACK, CMtoPT(16.05f), CMtoPT(1));
			graphics.DrawString($"Monat", PRINT_MEDIUM, BLACK, CMtoPT(22f), CMtoPT(1));
			graphics.DrawString(bill.Month, PRINT_MEDIUM_BOLD, BLACK, CMtoPT(23.6f), CMtoPT(1));
			graphics.DrawString(bill.Year, PRINT_MEDIUM_BOLD, BLACK, CMtoPT(26.5f), CMtoPT(1));
		}

		/// <summary>
		/// The margins shift where page content begins. Left and right margins of 1.2 cm leave 27.3
		/// cm of the 29.7 cm landscape width, just enough for the 27.2 cm grid.
		/// </summary>
		private void ApplyPageSettings(PdfDocument document)
		{
			PdfPageSettings pdfPageSettings = document.PageSettings;
			pdfPageSettings.Size = PdfPageSize.A4;
			pdfPageSettings.Orientation = PdfPageOrientation.Landscape;
			pdfPageSettings.Margins.Left = CMtoPT(1.2f);
			pdfPageSettings.Margins.Top = CMtoPT(1.7f);
			pdfPageSettings.Margins.Right = CMtoPT(1.2f);
			pdfPageSettings.Margins.Bottom = CMtoPT(0.7f);
		}

		private static PdfGridCellStyle CellStyleForContent(string? content)
		{
			string c = content ?? "";
			if (c.Length >= 7)
				return CELL_STYLE_RIGHT_ALIGN_SMALL;
			if (c.Length >= 6)
				return CELL_STYLE_RIGHT_ALIGN_MEDIUM;
			return CELL_STYLE_RIGHT_ALIGN_LARGE;
		}

		/// Convert centimeter to pt.
		private static float CMtoPT(float cm)
		{
			// The conversion cache is shared by pages drawn on worker threads, hence the concurrent
			// dictionary. It is keyed by the exact float, so 1.7f and a computed 1.7 that differs
			// in the last bit are separate entries.
			if (!UNIT_CACHE.ContainsKey(cm))
			{
				UNIT_CACHE[cm] = C.ConvertUnits(cm, PdfGraphicsUnit.Centimeter, PdfGraphicsUnit.Point);
			}
			return UNIT_CACHE[cm];
		}

		/// <summary>
		/// Builds the whole document, waits until every page is drawn, saves it to a new file in
		/// the temp folder and returns that file's path. Each call writes a separate file.
		/// </summary>
		public string Render(List<EmployeeBill> allResultViewModels)
		{
			// The file name joins the current local date and time with a new GUID, so two renders
			// in the same second still get different names.
			string filepath = System.IO.Path.Combine(
				System.IO.Path.GetTempPath(),
				string.Format("{0:yyyy-MM-dd}_{0:HH-mm-ss}_Abrechnung_{1}.pdf", DateTime.Now, Guid.NewGuid())
			);
			PdfDocument document = new PdfDocument();
			ApplyPageSettings(document);
			double total = allResultViewModels.Count;
			double current = 0;
			var tasks = new List<Task>();
			foreach (var pageViewVM in allResultViewModels)
			{
				// Zones are sorted by cost unit and then by zone, left-padded with zeros to five
				// characters, so "7" (00007) comes before "12" (00012) instead of after it as
				// plain text would.
				var workZonesForEmployee =
					pageViewVM.EmployeeWorkzones
						.OrderBy(x => x.CostUnit)
						.ThenBy(x => x.Workzone.PadLeft(5, '0'))
					.ToList();
				// One page per 25 zones, rounded up: 30 zones give 2 pages, holding 25 and 5. An
				// employee with no zones gets 0 pages and does not appear in the file.
				int pagesForEmployee = (int)Math.Ceiling(workZonesForEmployee.Count / 25d);
				for (int pageNr = 1; pageNr <= pagesForEmployee; pageNr++)
				{
					// The page is added here, before any task starts, so page order in the file
					// follows the bill and zone order regardless of when the tasks run.
					PdfPage pdfPage = document.Pages.Add();
					List<EmployeeWorkzone> workZonesForPage =
						workZonesForEmployee.Skip((pageNr - 1) * 25)
						.Take(25)
						.ToList();
					int pageNrForPage = pageNr; // Because of lambda closure
					// Pages are added to the document here, on the calling thread, so their order
					// is fixed by the loops. The drawing onto each already-created page runs on a
					// worker thread, one page at a time, since pages share the document and the
					// static drawing resources.
					tasks.Add(Task.Run(() =>
					{
						// Locking the shared document means only one page is drawn at a time. The
						// progress counter is also updated only under this lock.
						lock (document)
						{
							RenderPage(pdfPage, pageViewVM, workZonesForPage, pageNrForPage, pagesForEmployee);
							// The counter is read before it is incremented, so the first report is
							// 0 and each later report adds one step of 100 divided by the number
							// of bills.
							if (RenderProcessChanged is not null)
								RenderProcessChanged(Math.Round(current++ / total * 100, 1));
						}
					}));
				}
			}
			// If any page task throws, WaitAll throws an AggregateException, and the document is
			// neither saved nor reported as finished.
			Task.WaitAll(tasks.ToArray());
			if (RenderProcessChanged is not null)
				RenderProcessChanged(101);
			document.Save(filepath);
			if (RenderProcessChanged is not null)
				RenderProcessChanged(102);
			return filepath;
		}

		/// <summary>
		/// Draws one complete page: header, then grid, then footer. The grid adds the summary rows
		/// only when this is the employee's last page.
		/// </summary>
		private void RenderPage(PdfPage page, EmployeeBill bill, List<EmployeeWorkzone> workZonesForPage, int pageNr, int pagesForEmployee)
		{
			AddHeader(page, bill);
			AddBillGrid(page, bill, workZonesForPage, pageNr == pagesForEmployee);
			AddFooter(page, bill, pageNr, pagesForEmployee);
		}

	}

}
