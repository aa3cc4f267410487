using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataLayer.QueryRepositories.Results;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Tests.DataLayer;

namespace SOLVONEX.Tests.MasterData;

/// <summary>
/// The program's DataService on SQLite, with the lookup cache filled from the database (TestRepository)
/// and the user relations read by EF, as [dbo].[GetUserRelations] would return them (SQL Server only).
/// </summary>
public sealed class MasterDataService : IDataService, IUserManagementRepository
{
    /// <summary>
    /// The wrapped service does the async work and the saving; this class only puts itself in place
    /// of the service handed to callbacks.
    /// </summary>
    private readonly DataService _service;

    public MasterDataService(TimeScheduleEntities ctx)
    {
        _service = World.Service(ctx);
        // The cache is a snapshot taken here, so rows must be in the database before the service
        // is built or lookups will not find them.
        DataRepository = new TestRepository
        {
            Context = ctx,
            C_Companies = ctx.C_Companies.ToDictionary(x => x.C_CompanyID),
            C_Objects = ctx.C_Objects.ToDictionary(x => x.C_ObjectID),
            E_Employees = ctx.E_Employees.ToDictionary(x => x.E_EmployeeID),
            U_Users = ctx.U_Users.ToDictionary(x => x.U_UserID),
            TY_COM_FederalStates = ctx.TY_COM_FederalStates.ToDictionary(x => x.ShortName),
            TY_U_UserAccessTypes = ctx.TY_U_UserAccessTypes.ToDictionary(x => x.TY_U_UserAccessTypeID)
        };
    }

    public string ConnectionString => null;
    public TimeScheduleEntities Context => _service.Context;
    public IDataRepository DataRepository { get; }
    /// <summary>
    /// Always reports ready, so callers never wait for an initialisation that Initialize does not
    /// perform.
    /// </summary>
    public bool IsContextInitialized => true;
    public ISchedulingRepository SchedulingRepository => _service.SchedulingRepository;
    public IUserManagementRepository UserManagementRepository => this;

    /// <summary>
    /// The callback runs at once on the calling thread.
    /// </summary>
    public void ContinueInitialized(Action<IDataService> completedAction) => completedAction(this);
    /// <summary>
    /// The wrapped service's own argument is dropped and this instance is passed on, so async
    /// actions see this cache and LoadUserRelations.
    /// </summary>
    public void ExecuteAsyncOperation(Action<IDataService> asyncAction, Action<IExecutionResult> syncAction, bool autoInitialize = true, string message = "", string sourceName = "")
        => _service.ExecuteAsyncOperation(_ => asyncAction(this), syncAction, autoInitialize, message, sourceName);
    public void ExecuteAsyncOperation<TResult>(Func<IDataService, TResult> asyncAction, Action<IExecutionResult<TResult>> syncAction, bool autoInitialize = true, string message = "", string sourceName = "")
        => _service.ExecuteAsyncOperation(_ => asyncAction(this), syncAction, autoInitialize, message, sourceName);
    public void ExecuteAsyncOperation<TSyncObject, TResult>(Func<IDataService, TSyncObject, TResult> asyncAction, Action<IExecutionResult<TSyncObject, TResult>> syncAction, TSyncObject syncObject, bool autoInitialize = true, string message = "", string sourceName = "") where TSyncObject : class
        => _service.ExecuteAsyncOperation<TSyncObject, TResult>((_, o) => asyncAction(this, o), syncAction, syncObject, autoInitialize, message, sourceName);
    public void Initialize(Action completedAction = null) => completedAction?.Invoke();
    public void SaveChanges(Action<bool> completedAction = null, string message = "", string sourceName = "") => _service.SaveChanges(completedAction, message, sourceName);

    /// <summary>
    /// Each call reads all three relation tables in full and completes synchronously.
    /// </summary>
    public void LoadUserRelations(Action<IUserManagementDataResult> completedAction)
        => completedAction(new UserManagementDataResult
        {
            U_EmployeeRelations = Context.U_EmployeeRelations.ToList(),
            U_ObjectRelations = Context.U_ObjectRelations.ToList(),
            U_SupervisorRelations = Context.U_SupervisorRelations.ToList()
        });
}

/// <summary>
/// The logged-in user, with write access.
/// </summary>
public sealed class Status(U_Users user) : INavigationStatusService
{
    public Version ClientVersion => null;
    public U_Logins CurrentLogin => null;
    /// <summary>
    /// The user is fixed at construction; SetCurrentUser changes nothing.
    /// </summary>
    public U_Users CurrentUser => user;
    public bool HasUserAdministrativeAccess => true;
    public bool HasUserReadOnlyAccess => false;
    public bool HasUserSystemAdminAccess => true;
    public bool HasUserWriteAccess => true;
    public void SetCurrentUser(U_Users currentUser, Action<bool> completedAction) { }
}
