/*
 * Lets the user edit, add and soft-delete craft types. The view model loads the active entries
 * from the repository cache, sorted by name. It wraps each entry in an item that keeps its own
 * copies of the editable fields. Save writes back only the items whose copies differ from their
 * entity, and then makes one SaveChanges call. Add and Delete save at once, without waiting for
 * Save.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using Prism.Mvvm;
using System;
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.Services;
using Prism.Commands;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using System.Collections.ObjectModel;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.Settings.SettingsViews.CraftTypes
{
    /// <summary>
    /// An edit buffer over one S_CraftTypes entity. Name, ShortName and IsUnproductive are copies,
    /// and they reach the entity only through AcceptChanges.
    /// </summary>
    public class CraftTypeItem : BindableBase
    {
        private string _name;

        private string _shortName;
        private bool _isUnproductive;

        public CraftTypeItem(CraftTypesViewVM parent, S_CraftTypes craftType)
        {
            Parent = parent;
            CraftType = craftType;

            // This must run after CraftType is set. It fills the buffers from the entity, so a new
            // item starts with HasChanges false.
            RejectChanges();

            DeleteCommand = new DelegateCommand(Delete);
        }

        public S_CraftTypes CraftType { get; }
        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// This reads the entity, not the buffers, so it changes only after AcceptChanges raises
        /// its notification. For example, ShortName "EL" and Name "Elektro" give "EL - Elektro".
        /// </summary>
        public string DisplayName => CraftType.ShortName + " - " + CraftType.Name;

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

        public CraftTypesViewVM Parent { get; set; }

        public string ShortName
        {
            get
            {
                return _shortName;
            }
            set
            {
                _shortName = value; RaisePropertyChanged();
            }
        }

        public bool IsUnproductive
        {
            get
            {
                return _isUnproductive;
            }
            set
            {
                _isUnproductive = value; RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Copies the buffers into the entity and stamps the update time and Parent.UserID. It does
        /// not save: Save in the view model makes one SaveChanges call after every changed item is
        /// accepted.
        /// </summary>
        public void AcceptChanges()
        {
            CraftType.Name = Name;
            CraftType.ShortName = ShortName;
            CraftType.IsUnproductive = IsUnproductive;
            CraftType.H_LastUpdate = DateTime.Now;
            CraftType.H_LastUpdateTokenID = Parent.UserID;
            RaisePropertyChanged(nameof(DisplayName));
        }

        /// <summary>
        /// A soft delete. The entity is marked inactive, the item leaves the visible list, and the
        /// change is saved. The entity then leaves the repository cache by its ID, after the
        /// SaveChanges call rather than in a callback.
        /// </summary>
        private void Delete()
        {
            CraftType.IsActive = false;
            CraftType.H_LastUpdate = DateTime.Now;
            CraftType.H_LastUpdateTokenID = Parent.UserID;
            Parent.CraftTypes.Remove(this);
            Parent.DataService.DataRepository.SaveChanges(null, "Speichern der Daten...", "unknown");
            Parent.DataService.DataRepository.S_CraftTypes.Remove(CraftType.S_CraftTypeID);
        }

        /// <summary>
        /// Compares each buffer with the entity's current value. Strings are compared by value, so
        /// editing a name and changing it back counts as no change.
        /// </summary>
        public bool HasChanges()
        {
            return Name != CraftType.Name || ShortName != CraftType.ShortName || IsUnproductive != CraftType.IsUnproductive;
        }

        public void RejectChanges()
        {
            Name = CraftType.Name;
            ShortName = CraftType.ShortName;
            IsUnproductive = CraftType.IsUnproductive;
        }
    }

    [RegisterDependency(ViewName = "CraftTypesView")]
    public partial class CraftTypesView : UserControl
    {
        /// <summary>
        /// The view model comes in through the constructor and is set as DataContext before
        /// InitializeComponent, so the XAML bindings have their source from the start.
        /// </summary>
        public CraftTypesView(CraftTypesViewVM viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public CraftTypesViewVM ViewModel
        {
            set { DataContext = value; }
        }
    }

    [RegisterDependency]
    public class CraftTypesViewVM : BindableBase
    {
        public CraftTypesViewVM()
        {
            Initialize();
        }

        public DelegateCommand AddCommand { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<CraftTypeItem> CraftTypes { get; set; }
        public IDataService DataService { get; set; }

        public DelegateCommand SaveCommand { get; set; }

        public int UserID { get; set; }

        /// <summary>
        /// The new row gets "?" placeholders. It is added to the data context first, and the item
        /// joins the visible list only inside the SaveChanges callback.
        /// </summary>
        private void Add()
        {
            var newCraftType = new S_CraftTypes()
            {
                Name = "?",
                ShortName = "?",
                H_Created = DateTime.Now,
                H_CreatedTokenID = UserID,
                IsActive = true,
            };

            DataService.DataRepository.Context.S_CraftTypes.Add(newCraftType);
            DataService.DataRepository.SaveChanges(result =>
            {
                CraftTypes.Add(new CraftTypeItem(this, newCraftType));
            }, "Speichern der Daten...", "unknown");
        }

        /// <summary>
        /// The services are resolved through the service locator. UserID comes from the current
        /// user and feeds the audit stamps. Only active entries are listed, ordered by Name.
        /// </summary>
        private void Initialize()
        {
            DataService = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<IDataService>();

            SaveCommand = new DelegateCommand(Save);
            AddCommand = new DelegateCommand(Add);

            UserID = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<INavigationStatusService>().CurrentUser.U_UserID;

            this.CraftTypes = new System.Collections.ObjectModel.ObservableCollection<CraftTypeItem>();
            CraftTypes.AddRange(DataService.DataRepository.S_CraftTypes.Values.Where(x => x.IsActive).OrderBy(x => x.Name).Select(x => new CraftTypeItem(this, x)));
        }

        /// <summary>
        /// One SaveChanges call covers all accepted items. If no item has changes, nothing is
        /// saved.
        /// </summary>
        private void Save()
        {
            var modified = false;
            foreach (var item in CraftTypes)
            {
                if (item.HasChanges())
                {
                    modified = true;
                    item.AcceptChanges();
                }
            }

            if (modified)
            {
                DataService.DataRepository.SaveChanges(null, "Speichern der Gewerke", "unknown");
            }
        }
    }
}
