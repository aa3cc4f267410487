/*
 * A selectable billing area for the mass export view model. It holds a number, a name and company
 * ids, and shows them as "number - name".
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint
{
    public class BillingAreaItem : BindableBase
    {
        private bool _isSelected;

        public BillingAreaItem(MassExportViewVM parent, int number, string name, List<int> companyIds)
        {
            Parent = parent;
            Number = number;
            Name = name;
            DisplayName = $"{number} - {name}";
            CompanyIds = companyIds;
        }

        public List<int> CompanyIds { get; }
        public string DisplayName { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set {
                // The setter returns early on an unchanged value, so the parent is told to recount
                // only on a real change, and only after this item's own notification.
                if (value == _isSelected) return;
                _isSelected = value;
                RaisePropertyChanged();
                Parent.RaiseBillingAreaCountChanged();
            }
        }

        public string Name { get; set; }
        public int Number { get; set; }
        public MassExportViewVM Parent { get; }
    }
}
