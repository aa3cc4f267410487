/*
 * Represents one calendar month as a number from 1 to 12 with a display name; GetMonths yields the
 * twelve months in order, each built anew on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Common.Views
{
    public class MonthItem : BindableBase
    {
        public MonthItem(short month)
        {
            Month = month;
            Initialize();
        }
        public string DisplayName { get; private set; }

        public short Month { get; private set; }
        public static IEnumerable<MonthItem> GetMonths()
        {
            return Enumerable.Range(1, 12).Select(x => new MonthItem((short)x));
        }

        private void Initialize()
        {
            // Year 2000 and day 1 only give a valid date; "MMMM" yields the full month name in the
            // current culture.
            DisplayName = new DateTime(2000, Month, 1).ToString("MMMM");
        }
    }
}
