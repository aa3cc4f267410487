using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Prism.Events;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Shell.Services;
using SOLVONEX.Tests.DataLayer;

namespace SOLVONEX.Tests.CompanyManagement;

/// <summary>
/// The program's DataService on World's SQLite context with a TestRepository in place of DataRepository.Instance, filled
/// from the context as [dbo].[GetDataRepository] fills it. The service locator serves both; the admin (user 1) is logged in.
/// </summary>
public class CompanyWorld : WithRepository
{
    public new TestRepository Repository => (TestRepository)base.Repository;

    public INavigationStatusService Status { get; private set; }

    public TimeScheduleEntities Context => Repository.Context;

    /// <summary>Set when the last save through the data service has called back.</summary>
    public ManualResetEventSlim Saved { get; } = new();

    public IDataService Data => (IDataService)(object)this;

    public static CompanyWorld Create(Action<TimeScheduleEntities> arrange = null)
    {
        var ctx = World.Create();
        ctx.Add(new TY_COM_WorkUnits { TY_COM_WorkUnitID = 1, Name = "Stunde" });
        ctx.Add(new S_CraftTypes { S_CraftTypeID = 1, Name = "Reinigung", ShortName = "RE", IsActive = true });
        ctx.Add(new TY_COM_SpecialHolidays { TY_COM_SpecialHolidayID = 1, Name = "Augsburger Friedensfest", Description = "Augsburg", TY_COM_FederalStateID = 2, IsActive = true });
        arrange?.Invoke(ctx);
        // This runs after arrange, so users that arrange adds are switched active as well.
        foreach (var user in ctx.U_Users.Local)
            user.IsActive = true;
        ctx.Store();
        // Companies, objects and work zones are cached only when active; the other tables are
        // cached in full. Federal states are keyed by ShortName, not by their id.
        var world = (CompanyWorld)(object)Create<CompanyWorld>(World.Service(ctx), new TestRepository
        {
            Context = ctx,
            C_Companies = ctx.C_Companies.Where(x => x.IsActive).ToDictionary(x => x.C_CompanyID),
            C_Objects = ctx.C_Objects.Where(x => x.IsActive).ToDictionary(x => x.C_ObjectID),
            C_WorkZones = ctx.C_WorkZones.Where(x => x.IsActive).ToDictionary(x => x.C_WorkZoneID),
            S_CraftTypes = ctx.S_CraftTypes.ToDictionary(x => x.S_CraftTypeID),
            TY_COM_FederalStates = ctx.TY_COM_FederalStates.ToDictionary(x => x.ShortName),
            TY_COM_SpecialHolidays = ctx.TY_COM_SpecialHolidays.ToDictionary(x => x.TY_COM_SpecialHolidayID),
            TY_COM_WorkUnits = ctx.TY_COM_WorkUnits.ToDictionary(x => x.TY_COM_WorkUnitID),
            U_Users = ctx.U_Users.ToDictionary(x => x.U_UserID),
        });
        // Both are singletons, so every lookup through the locator gets this world's data service
        // and one shared status service.
        var provider = new ServiceCollection().AddSingleton<IEventAggregator>(new EventAggregator()).AddSingleton(world.Data)
            .AddSingleton<INavigationStatusService, NavigationStatusService>().BuildServiceProvider();
        ServiceLocator.Current.SetServiceProvider(provider);
        world.Status = provider.GetService<INavigationStatusService>();
        // This needs user 1 in World's seed; the dictionary lookup throws if it is missing.
        world.Status.SetCurrentUser(world.Repository.U_Users[1], null);
        return world;
    }

    /// <summary>
    /// Wraps the completion callback of SaveChanges so Saved is set after the caller's own callback
    /// has run. A null callback is allowed.
    /// </summary>
    protected override object Invoke(MethodInfo method, object[] args)
    {
        if (method.Name == nameof(IDataService.SaveChanges))
        {
            // Reset before the call, so a wait cannot pass on the signal of an earlier save.
            Saved.Reset();
            var completed = (Action<bool>)args[0];
            args[0] = (Action<bool>)(result => { completed?.Invoke(result); Saved.Set(); });
        }
        return base.Invoke(method, args);
    }
}
