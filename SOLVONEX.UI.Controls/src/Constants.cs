/*
 * Holds the shared font sizes, with one set for screen and one for print, and the golden-ratio
 * split for two-column grids. FontSizeExtension maps its names onto these sizes.
 */
using System.Windows;

namespace SOLVONEX.UI.Controls
{
    public class Constants
    {
        #region
        public const double FONT_EXTREME_SMALL = 10;
        public const double FONT_EXTRA_SMALL = 11;
        public const double FONT_SMALL = 12;
        public const double FONT_MEDIUM = 16;
        public const double FONT_LARGE = 20;
        public const double FONT_EXTRA_LARGE = 24;
        #endregion

        #region
        public const double FONT_PRINT_EXTRA_SMALL = 8;
        public const double FONT_PRINT_SMALL = 10;
        public const double FONT_PRINT_MEDIUM = 12;
        public const double FONT_PRINT_LARGE = 16;
        public const double FONT_PRINT_EXTRA_LARGE = 20;
        #endregion

        #region Goldenener schnitt
        /// <summary>
        /// nach dem Goldenen Schnitt:
        /// Die Hauptspalte soll zum äußeren 
        /// Teil im Verhältnis von 1,618 breiter sein, 
        /// als die schmalen Spalten.
        /// </summary>
        public const double GOLDEN_CUT_RATIO = 1.618
;

        /// <summary>
        /// The two shares add up to 1, and 0.618 / 0.382 is about 1.618, so the larger part relates
        /// to the smaller as GOLDEN_CUT_RATIO.
        /// </summary>
        public const double GOLDEN_CUT_AMOUNT_BIG = 0.618;
        public const double GOLDEN_CUT_AMOUNT_LESS = 0.382;

        /// <summary>
        /// Star widths split the grid's free width in proportion. In a 1000-pixel grid the left
        /// column gets 382 and the right 618.
        /// </summary>
        public static readonly GridLength GOLDEN_CUT_GRID_LEFT = new GridLength(Constants.GOLDEN_CUT_AMOUNT_LESS, GridUnitType.Star);
        public static readonly GridLength GOLDEN_CUT_GRID_RIGHT = new GridLength(Constants.GOLDEN_CUT_AMOUNT_BIG, GridUnitType.Star);

        #endregion
    }
}
