/*
 * Wraps a federal-state entity for selection lists, exposing its name as DisplayName and its short
 * key as Id; both read the wrapped entity on each access.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Settings.SettingsViews.SpecialHolidays
{
    public class FederalStateItem : BindableBase
    {
        public FederalStateItem(TY_COM_FederalStates federalState)
        {
            FederalState = federalState;
        }

        public string DisplayName => FederalState.Name;
        public TY_COM_FederalStates FederalState { get; set; }
        public short Id => FederalState.TY_COM_FederalStateID;
    }
}
