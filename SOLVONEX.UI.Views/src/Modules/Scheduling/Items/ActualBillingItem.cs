/*
 * Holds a display label and a three-state flag (true, false or null) for one selectable billing
 * option.
 */
using Prism.Mvvm;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    public class ActualBillingItem : BindableBase
    {
        public string DisplayName { get; set; }
        public bool? IsActualBilling { get; set; }
    }
}
