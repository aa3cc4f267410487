/*
 * Wraps a C_Objects record as a selectable list entry: cost unit, name and ID are copied once at
 * construction, DisplayName joins them as "cost unit - name", and only IsSelected raises change
 * notifications.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    public class ObjectItem(C_Objects cObject) : BindableBase
    {
        #region Fields

        private bool _isSelected;
        #endregion Fields

        #region Properties

        public int CostUnit { get; } = cObject.CostUnit;

        public string DisplayName => $"{CostUnit} - {Name}";

        public bool IsSelected
        {
            get => _isSelected;
            set { SetProperty(ref _isSelected, value); }
        }

        public string Name { get; } = cObject.Name;

        public int ObjectID { get; } = cObject.C_ObjectID;
        #endregion Properties
    }
}
