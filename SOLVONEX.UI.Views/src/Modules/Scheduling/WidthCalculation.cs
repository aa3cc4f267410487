/*
 * Derives a schedule width from the primary screen width. It takes a third of the usable width if
 * that exceeds the minimum, else half, else the minimum, then caps it and makes it an even whole
 * number.
 */
using System;

namespace SOLVONEX.UI.Views.Modules.Scheduling
{
	public static class WidthCalculation
	{
		private const double MARGIN_LEFT = 78.0;
		private const double MARGIN_RIGHT = 20.0;
		private const double MAX_WIDTH = 606.0;
		private const double MIN_WIDTH = 380.0;
		private const double WIDTH_FIXED_CORRECTION = 2.0;

		public static double GetScheduleTotalWidth()
		{
			double availableWidth = System.Windows.SystemParameters.FullPrimaryScreenWidth - MARGIN_LEFT - MARGIN_RIGHT - WIDTH_FIXED_CORRECTION;
			double halfWidth = availableWidth / 2.0;
			double thirdWidth = availableWidth / 3.0;
			double width = MIN_WIDTH;
			// For a 1920-wide screen, usable width is 1820 and a third is about 606.7, which is
			// capped to 606.
			if (thirdWidth > MIN_WIDTH)
			{
				width = thirdWidth;
			}
			else if (halfWidth > MIN_WIDTH)
			{
				width = halfWidth;
			}
			if (width > MAX_WIDTH)
			{
				width = MAX_WIDTH;
			}
			width = Math.Round(width);
			// An odd rounded width is raised by one, so 457 becomes 458.
			if ((int)width % 2 != 0)
			{
				width += 1.0;
			}
			return width;
		}
	}
}
