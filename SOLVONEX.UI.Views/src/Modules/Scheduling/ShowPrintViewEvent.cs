/*
 * Event payload that asks the dialog system to open PrintView, passing the scheduling view model
 * as region context and two print flags as navigation parameters.
 */
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Navigation;

namespace SOLVONEX.UI.Views.Modules.Scheduling
{
    public class ShowPrintViewEvent : IShowUserDialogEvent
    {
        public ShowPrintViewEvent(SchedulingViewVM context, bool fastPrint=false, bool singleWorkzonePrint=false) 
        {
            RegionContext = context;
            Args = new NavigationParameters();
            // The flags are stored as the strings "True" or "False", so the receiving view has to
            // parse them back from text.
            Args.Add("fastPrint", fastPrint.ToString());
            Args.Add("singleWorkzonePrint", singleWorkzonePrint.ToString());
        }

        public NavigationParameters Args { get; set; }
        public object RegionContext { get; private set; }
        public string TargetView => typeof(PrintView).Name;

    }
}
