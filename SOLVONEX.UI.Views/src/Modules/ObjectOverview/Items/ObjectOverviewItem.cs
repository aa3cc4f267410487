/*
 * Wraps a C_Objects record as a bindable list entry: ID, cost unit and name are copied once at
 * construction, and only IsSelected raises change notifications through BindableBase.SetProperty.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Items
{
    public class ObjectOverviewItem : BindableBase
    {
        private bool _isSelected;

        public ObjectOverviewItem(C_Objects cObject)
        {
            ObjectID = cObject.C_ObjectID;
            CostUnit = cObject.CostUnit;
            Name = cObject.Name;
        }

        public int CostUnit { get; private set; }

        /// <summary>
        /// Computed on each read, e.g. cost unit 120 and name "Depot" give "120 - Depot"; no change
        /// notification is raised for it.
        /// </summary>
        public string DisplayName { get => $"{CostUnit} - {Name}"; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public string Name { get; private set; } 
        public int ObjectID { get; private set; }
    }
}
