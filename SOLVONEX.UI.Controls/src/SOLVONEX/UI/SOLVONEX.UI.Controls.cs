/*
 * Defines two ordered sets of names. Members take consecutive numbers from zero: BrushNames runs
 * from Blue 0 to Y1 8, and FontSizeNames from ExtremeSmall 0 to PrintExtraLarge 10. Inserting or
 * reordering members therefore shifts every later value.
 */
using System.Windows;

namespace SOLVONEX.UI
{
    namespace Controls
    {
        /// <summary>
        /// Enumeration for the set of default brushes.
        /// </summary>
        public enum BrushNames
        {
            Blue = 0,
            G1,
            R1,
            B1,
            B2,
            B3,
            B4,
            B5,
            Y1,
        }
        public enum FontSizeNames
        {
            ExtremeSmall = 0,
            ExtraSmall,
            Small,
            Medium,
            Large,
            ExtraLarge,
            PrintExtraSmall,
            PrintSmall,
            PrintMedium,
            PrintLarge,
            PrintExtraLarge,
        }

    }
}
