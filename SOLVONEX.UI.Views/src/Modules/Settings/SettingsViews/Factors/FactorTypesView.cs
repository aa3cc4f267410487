/*
 * Lets the user edit, add and soft-delete factor types. The view model lists the active entries
 * from the repository cache, sorted by name. Each item buffers only the name. Save copies back the
 * changed names and saves once. Add picks the next free ID itself and puts the saved entity into
 * the cache. Delete marks an entry inactive and saves at once.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using Prism.Mvvm;
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.Services;
using Prism.Commands;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using System.Collections.ObjectModel;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.Settings.SettingsViews.Factors
{
    /// <summary>
    /// An edit buffer for the name of one TY_E_FactorTypes entity. The name reaches the entity only
    /// through AcceptChanges.
    /// </summary>
    public class FactorTypeItem : BindableBase
    {
        private string _name;

        public FactorTypeItem(FactorTypesViewVM parent, TY_E_FactorTypes factorType)
        {
            Parent = parent;
            FactorType = factorType;

            RejectChanges();

            DeleteCommand = new DelegateCommand(Delete);
        }

        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// A null entity name shows as an empty string.
        /// </summary>
        public string DisplayName => FactorType.Name ?? "";

        public TY_E_FactorTypes FactorType { get; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value; RaisePropertyChanged();
            }
        }

        public FactorTypesViewVM Parent { get; set; }

        /// <summary>
        /// Writes only the name back. Unlike craft types, no update time or user stamp is set here.
        /// </summary>
        public void AcceptChanges()
        {
            FactorType.Name = Name;
            RaisePropertyChanged(nameof(DisplayName));
        }

        /// <summary>
        /// The entity stays in the repository cache with IsActive false, so the filter in
        /// Initialize hides it the next time the view model is built.
        /// </summary>
        private void Delete()
        {
            FactorType.IsActive = false;
            Parent.FactorTypes.Remove(this);
            Parent.DataService.DataRepository.SaveChanges(null, "Speichern der Daten...", "unknown");
        }

        public bool HasChanges()
        {
            return Name != FactorType.Name;
        }

        public void RejectChanges()
        {
            Name = FactorType.Name;
        }
    }

    [RegisterDependency(ViewName = "FactorTypesView")]
    public partial class FactorTypesView : UserControl
    {
        public FactorTypesView(FactorTypesViewVM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public FactorTypesViewVM ViewModel
        {
            set { DataContext = value; }
        }
    }

    [RegisterDependency]
    public class FactorTypesViewVM : BindableBase
    {
        public FactorTypesViewVM()
        {
            Initialize();
        }

        public DelegateCommand AddCommand { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<FactorTypeItem> FactorTypes { get; set; }
        public IDataService DataService { get; set; }

        public DelegateCommand SaveCommand { get; set; }

        public int UserID { get; set; }

        /// <summary>
        /// The new ID is the highest cached ID plus one, cast to short. For example, 7 gives 8.
        /// With an empty cache, Max throws before anything is added.
        /// </summary>
        private void Add()
        {
            var newFactorType = new TY_E_FactorTypes()
            {
                Name = "?",
                IsActive = true,
                TY_E_FactorInputTypeID = 1,
                TY_E_FactorTypeID = (short)(DataService.DataRepository.TY_E_FactorTypes.Values.Max(x => x.TY_E_FactorTypeID) + 1),
            };

            DataService.DataRepository.Context.TY_E_FactorTypes.Add(newFactorType);
            DataService.DataRepository.SaveChanges(result =>
            {
                // Putting the entity into the cache under its new ID lets the next Add's Max see
                // it and avoid reusing the ID.
                DataService.DataRepository.TY_E_FactorTypes[newFactorType.TY_E_FactorTypeID] = newFactorType;
                FactorTypes.Add(new FactorTypeItem(this, newFactorType));
            }, "Speichern der Daten...", "unknown");
        }

        private void Initialize()
        {
            DataService = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<IDataService>();

            SaveCommand = new DelegateCommand(Save);
            AddCommand = new DelegateCommand(Add);

            UserID = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<INavigationStatusService>().CurrentUser.U_UserID;

            this.FactorTypes = new System.Collections.ObjectModel.ObservableCollection<FactorTypeItem>();
            FactorTypes.AddRange(DataService.DataRepository.TY_E_FactorTypes.Values.Where(x => x.IsActive).OrderBy(x => x.Name).Select(x => new FactorTypeItem(this, x)));
        }

        /// <summary>
        /// Accepts the changed names, then saves once. It does not save if no name changed.
        /// </summary>
        private void Save()
        {
            var modified = false;
            foreach (var item in FactorTypes)
            {
                if (item.HasChanges())
                {
                    modified = true;
                    item.AcceptChanges();
                }
            }

            if (modified)
            {
                DataService.DataRepository.SaveChanges(null, "Speichern der Faktoren", "unknown");
            }
        }
    }
}
