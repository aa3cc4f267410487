/*
 * Builds the selectable division-manager entries from the user's assigned objects, restores the
 * last choice from settings, and turns the current choice into sets of object and employee IDs for
 * filtering. The list starts with an "ALLE" entry that has neither manager nor company; depending
 * on the current user's access level, company-only and manager-per-company entries follow it, or a
 * single entry for the current user replaces it. Construction resolves the status and settings
 * services through the service locator and needs a current user. After initialization each
 * selection change raises SelectedDevisionManagerChanged and is saved to settings.
 */
namespace SOLVONEX.UI.Views.Common.Views;

using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.SharedLibrary.GlobalEnums;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;

public class DevisionManagerSelectorVM : BindableBase
{
    DevisionManagerItem _selectedDevisionManager;

    /// <summary>
    /// A null lookup result leaves both lists null; Initialize then replaces only
    /// UserAssignedObjects with an empty list.
    /// </summary>
    public DevisionManagerSelectorVM(IDataRepository dataRepository, ISchedulingLookupsDataResult schedulingLookups)
    {
        DataRepository = dataRepository;

        UserAssignedObjects = schedulingLookups?.UserAssignedObjects;
        UserAssignedEmployees = schedulingLookups?.UserAssignedEmployees;

        Initialize();
    }

    U_Users CurrentUser { get; set; }

    private IDataRepository DataRepository { get; }

    public ObservableCollection<DevisionManagerItem> DevisionManagers { get; private set; }

    private bool IsAdmin { get; set; }

    public bool IsDevisionManagerSelected => SelectedDevisionManager is not null;

    /// <summary>
    /// Stays false during Initialize so the selections made there neither raise the event nor
    /// overwrite the saved settings.
    /// </summary>
    private bool IsInitialized { get; set; }

    /// <summary>
    /// The hook runs before PropertyChanged and on every assignment, even of the same entry.
    /// </summary>
    public DevisionManagerItem SelectedDevisionManager
    {
        get => _selectedDevisionManager;
        set
        {
            _selectedDevisionManager = value;
            OnSelectedDevisionManagerChanged();
            RaisePropertyChanged(nameof(SelectedDevisionManager));
        }
    }

    ISettingsService Settings { get; set; }

    INavigationStatusService StatusService { get; set; }

    UserAccessLevel UserAccessLevel { get; set; }

    public IList<IAssignedEmployee> UserAssignedEmployees { get; }

    public IList<IAssignedObject> UserAssignedObjects { get; private set; }

    public delegate void SelectedDevisionManagerChangedEventArgs(DevisionManagerItem selectedDevisionManager);
    public event SelectedDevisionManagerChangedEventArgs SelectedDevisionManagerChanged;

    /// <summary>
    /// A company-only entry keeps employees whose company is in its Companies and whose object
    /// comes from GetFilteredObjects; a manager entry, or ALLE or no selection standing for all
    /// manager entries, keeps employees on objects assigned to each manager's user ID, limited to
    /// that entry's companies unless the set is empty. Example: an entry with Companies {5} whose
    /// manager has objects 100 and 101 keeps an employee at object 100 in company 5 but not one at
    /// object 100 in company 7.
    /// </summary>
    public HashSet<int> GetFilteredEmployees(IList<IWorkingEmployee> workingEmployee)
    {
        bool isDevisionManagerSelection = SelectedDevisionManager?.DevisionManager is not null;
        // The ALLE entry has neither manager nor company number, so it falls to the all-managers
        // branch.
        bool isCompanySelection = !isDevisionManagerSelection && SelectedDevisionManager?.CompanyNumber is not null;

        HashSet<int> workingEmployees = [];

        if (isCompanySelection)
        {
            HashSet<int> companies = SelectedDevisionManager.Companies;
            HashSet<int> objects = GetFilteredObjects();

            foreach (var we in workingEmployee)
            {
                if (companies.Contains(we.C_CompanyID) && objects.Contains(we.C_ObjectID))
                {
                    workingEmployees.Add(we.E_EmployeeID);
                }
            }
        }
        else
        {
            List<DevisionManagerItem> selectedDevisionManagers = [];

            if (isDevisionManagerSelection)
            {
                selectedDevisionManagers = [SelectedDevisionManager];
            }
            else
            {
                // Skips ALLE and company-only entries; a manager with entries for several
                // companies is visited once per entry and the results are unioned.
                selectedDevisionManagers = [.. DevisionManagers.Where(x => x.DevisionManager is not null)];
            }

            foreach (var selected in selectedDevisionManagers)
            {
                int devisionManagerUserId = selected.DevisionManager.U_UserID;
                HashSet<int> companies = selected.Companies;
                HashSet<int> objects = [.. UserAssignedObjects.Where(x => x.U_UserID == devisionManagerUserId).Select(x => x.C_ObjectID)];

                if (objects.Any())
                {
                    foreach (var we in workingEmployee)
                    {
                        if (objects.Contains(we.C_ObjectID))
                        {
                            // An empty company set, as in the single current-user entry, means any
                            // company.
                            if (companies.Count == 0 || companies.Contains(we.C_CompanyID))
                            {
                                workingEmployees.Add(we.E_EmployeeID);
                            }
                        }
                    }
                }
            }
        }

        return workingEmployees;
    }

    /// <summary>
    /// A company-only entry yields the objects of every assigned-object row in its companies,
    /// whatever the user; otherwise the objects assigned to the selected manager, or to every
    /// manager entry, are returned without a company restriction.
    /// </summary>
    public HashSet<int> GetFilteredObjects()
    {
        bool isDevisionManagerSelection = SelectedDevisionManager?.DevisionManager is not null;
        bool isCompanySelection = !isDevisionManagerSelection && SelectedDevisionManager?.CompanyNumber is not null;

        HashSet<int> objects = [];

        if (isCompanySelection)
        {
            var companies = SelectedDevisionManager.Companies;
            foreach (var assignedObject in UserAssignedObjects)
            {
                if (companies.Contains(assignedObject.C_CompanyID))
                {
                    objects.Add(assignedObject.C_ObjectID);
                }
            }
        }
        else
        {
            List<int> selectedDevisionManagers;
            if (isDevisionManagerSelection)
            {
                selectedDevisionManagers = [SelectedDevisionManager.DevisionManager.U_UserID];
            }
            else
            {
                selectedDevisionManagers = [.. DevisionManagers.Where(x => x.DevisionManager is not null).Select(x => x.DevisionManager.U_UserID)];
            }

            objects.AddRange(UserAssignedObjects.Where(x => selectedDevisionManagers.Contains(x.U_UserID)).Select(x => x.C_ObjectID));
        }

        return objects;
    }

    private void Initialize()
    {
        // Index 0 is the ALLE entry, which the fallbacks below select.
        DevisionManagers = [new DevisionManagerItem(null, null, null, null)];

        StatusService = ServiceLocator.Current.GetInstance<INavigationStatusService>();
        CurrentUser = StatusService.CurrentUser;
        UserAccessLevel = (UserAccessLevel)CurrentUser.TY_U_UserAccessTypeID;

        IsAdmin = UserAccessLevel == UserAccessLevel.Admin || UserAccessLevel == UserAccessLevel.CentralUser;

        Settings = ServiceLocator.Current.GetInstance<ISettingsService>();

        // Without lookups no entries can be built, so only ALLE remains and is selected while
        // IsInitialized is still false.
        if (UserAssignedObjects is null)
        {
            UserAssignedObjects = [];

            SelectedDevisionManager = DevisionManagers[0];
        }
        else
        {
            switch (UserAccessLevel)
            {
                case UserAccessLevel.Admin:
                case UserAccessLevel.CentralUser:
                case UserAccessLevel.ReadOnly:

                    // A relation type 1 row yields entries only if a type 2 row exists for the
                    // same object and its user, object and company are all in the repository.
                    var completeDevisionManagerObjects = UserAssignedObjects.Where(x => x.TY_U_ObjectRelationTypeID == 1).ToList();
                    var businessUnitDevisionManagerObjects = UserAssignedObjects.Where(x => x.TY_U_ObjectRelationTypeID == 2).ToList();

                    try
                    {
                        List<DevisionManagerItem> devisonsWithCompanies = [];                        

                        // The loop runs over the ToList copy, so removing rejected rows from
                        // UserAssignedObjects inside it does not disturb iteration and keeps those
                        // rows out of later filtering.
                        foreach (var devisionManagerObject in completeDevisionManagerObjects)
                        {
                            if (businessUnitDevisionManagerObjects.FirstOrDefault(x => x.C_ObjectID == devisionManagerObject.C_ObjectID) is not null &&
                                DataRepository.U_Users.ContainsKey(devisionManagerObject.U_UserID) &&
                                DataRepository.C_Objects.ContainsKey(devisionManagerObject.C_ObjectID) &&
                                DataRepository.C_Companies.ContainsKey(devisionManagerObject.C_CompanyID))
                            {
                                var devisionManager = DataRepository.U_Users[devisionManagerObject.U_UserID];
                                var cCompany = DataRepository.C_Companies[devisionManagerObject.C_CompanyID];

                                // Entries are matched by company number and name, so companies
                                // sharing both merge into one entry whose Companies gains each ID;
                                // every accepted row adds or extends one company-only entry and
                                // one manager entry.
                                var dmwc = devisonsWithCompanies.FirstOrDefault(x => x.DevisionManager is null && x.CompanyNumber == cCompany.CompanyNumber && x.CompanyName == cCompany.CompanyName);
                                if (dmwc is null)
                                {
                                    devisonsWithCompanies.Add(new DevisionManagerItem(null, cCompany.C_CompanyID, cCompany.CompanyNumber, cCompany.CompanyName));
                                }
                                else
                                {
                                    dmwc.Companies.Add(cCompany.C_CompanyID);
                                }

                                var dmwc2 = devisonsWithCompanies.FirstOrDefault(x => x.DevisionManager == devisionManager && x.CompanyNumber == cCompany.CompanyNumber && x.CompanyName == cCompany.CompanyName);
                                if (dmwc2 is null)
                                {
                                    devisonsWithCompanies.Add(new DevisionManagerItem(devisionManager, cCompany.C_CompanyID, cCompany.CompanyNumber, cCompany.CompanyName));
                                }
                                else
                                {
                                    dmwc2.Companies.Add(cCompany.C_CompanyID);
                                }
                            }
                            else
                            {
                                UserAssignedObjects.Remove(devisionManagerObject);
                            }
                        }

                        // Entries are added, sorted by display text, only after the loop, so an
                        // exception leaves just ALLE while rows removed earlier stay removed.
                        DevisionManagers.AddRange([.. devisonsWithCompanies.OrderBy(x => x.DisplayName)]);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Current.GetInstance<Microsoft.Extensions.Logging.ILogger>().LogError(ex, "[DevisionManagerSelectorVM] Error on initialize");
                    }
                    break;

                case UserAccessLevel.DivisionManager:
                case UserAccessLevel.ReadOnlyObjectsLimited:
                    // These levels get one entry for the current user with no companies, selected
                    // directly.
                    DevisionManagers.Clear();
                    DevisionManagers.Add(SelectedDevisionManager = new DevisionManagerItem(StatusService.CurrentUser, null, null, null));
                    break;
            }

            if (Settings.LastDevisionManagerCompany is not null || Settings.LastDevisionManagerUser is not null)
            {
                // Both the stored company number and the stored user ID must match; a stored
                // company 12 with no user selects the company-only entry for 12.
                DevisionManagerItem lastSelected = DevisionManagers.FirstOrDefault(x => x.CompanyNumber == Settings.LastDevisionManagerCompany && x.DevisionManager?.U_UserID == Settings.LastDevisionManagerUser);
                if (lastSelected is not null)
                {
                    SelectedDevisionManager = lastSelected;
                }
            }

            // Otherwise the first entry, usually ALLE, is chosen.
            if (SelectedDevisionManager is null)
            {
                SelectedDevisionManager = DevisionManagers.FirstOrDefault();
            }
        }

        IsInitialized = true;
    }

    /// <summary>
    /// Choosing ALLE or nothing stores null for both values, so on the next start the restore step
    /// is skipped and the first entry is chosen.
    /// </summary>
    protected virtual void OnSelectedDevisionManagerChanged()
    {
        if (IsInitialized)
        {
            SelectedDevisionManagerChanged?.Invoke(SelectedDevisionManager);

            Settings.LastDevisionManagerUser = SelectedDevisionManager?.DevisionManager?.U_UserID;
            Settings.LastDevisionManagerCompany = SelectedDevisionManager?.CompanyNumber;
        }
    }
}
