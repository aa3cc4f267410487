/*
 * Builds one display entry for a craft type. It turns planned and real hours into display strings
 * and a tooltip, which gains a warning line when the two differ by over one hour.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;
using System;

namespace SOLVONEX.UI.Views.Modules.Scheduling
{
	public class CraftTypeItem : BindableBase
	{
		public string ToolTip { get; set; }

		public bool ShowWarning { get; set; }

		public string DisplayName { get; set; }

		public string Planned { get; set; }

		public string Real { get; set; }

		public CraftTypeItem(S_CraftTypes craftType, double planned, double real, string sourceSummary)
		{
			DisplayName = craftType.ShortName;
            Planned = SOLVONEX.SharedLibrary.Helper.PrimitiveConversions.GetStringFromDouble((double?)planned);
            Real = SOLVONEX.SharedLibrary.Helper.PrimitiveConversions.GetStringFromDouble((double?)real);
			// The test is strictly greater than one: planned 8 and real 9 give no warning, while
			// real 9.5 does.
			ShowWarning = (Math.Abs(planned - real) > 1.0);
			string text = craftType.Name + ": \r\n" + sourceSummary;
			if (ShowWarning)
			{
				 text += "\r\nACHTUNG! Abweichung von mehr als einer Stunde!";
			}
			ToolTip = text;
		}
	}
}
